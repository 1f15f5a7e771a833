/*
 * Turns a control project into a text bundle for an LS XGI controller: a single Structured Text
 * program, a tab-separated local-variable grid, a flat symbol CSV, a setup note and a JSON
 * profile. generateCompactBundleWithSpans lowers the project to PLC variables and rungs, declares
 * a fixed set of capacity and overflow diagnostics ahead of the lowered variables, and appends the
 * rungs followed by a capacity guard. It also returns, per rung index, the line range each rung
 * occupies in the combined program text. generateLsXg5000Bundle wraps that program in project XML
 * on a cyclic task and attaches a content hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Codegen.TypedPlcIr;

namespace Melronor.Export.PlcVendors.LsXgi
{
    /// <summary>
    /// Emission of LS ELECTRIC XG5000 XGI compact command bundles (local <c>VAR</c> only, S3.1 diagnostics).
    /// </summary>
    public static class LsXg5000BundleEmitter
    {
        /// <summary>
        /// Claim a flat PLC symbol name for owner <c>(workId, role)</c> in the shared symbol-owner table.
        /// Same owner claims idempotently; a different owner throws <c>XG5000_SYMBOL_COLLISION</c> (no silent merge).
        /// </summary>
        internal static string ResolveSymbolOwner(
            Dictionary<string, Tuple<string, string>> symbolOwners,
            string workId,
            string role,
            string symbol)
        {
            // The owner check compares work id and role with ordinal, case-sensitive string
            // equality, so owners differing only in letter case count as different and throw. How
            // symbols themselves are matched depends on the comparer of the dictionary passed in.
            if (symbolOwners.TryGetValue(symbol, out var existing))
            {
                var existingRole = existing.Item2;
                var existingWorkId = existing.Item1;
                if (!string.Equals(existingWorkId, workId) || !string.Equals(existingRole, role))
                {
                    var msg = string.Format(
                        "XG5000_SYMBOL_COLLISION: Work '{0}' ({1}) and Work '{2}' ({3}) map to PLC symbol '{4}'. Rename the conflicting Work; no bundle was produced.",
                        existingWorkId, existingRole, workId, role, symbol
                    );
                    throw new InvalidOperationException(msg);
                }
                // A repeat claim by the same owner leaves the table unchanged and returns the
                // symbol as given.
                return symbol;
            }
            symbolOwners.Add(symbol, Tuple.Create(workId, role));
            return symbol;
        }

        /// <summary>Walk an expression and, for every referenced name following the <c>W_&lt;id&gt;_.._OUTPUT_INTENT</c> convention, record the variable under that name. Each variable is recorded once per name.</summary>
        internal static void CollectOutputIntentVariables(
            Dictionary<string, List<string>> map,
            PlcVarSpec v,
            ScalarExpression expr)
        {
            // Walks the tree iteratively: a unary node continues into its operand, and a binary
            // node recurses into its left operand and then continues with the right, so only left
            // branches use the call stack.
            while (true)
            {
                string n;
                switch (expr.Tag)
                {
                    case ScalarExpression.Tags.ScalarReference:
                        n = ((ScalarExpression.ScalarReference)expr).Item;
                        break;
                    case ScalarExpression.Tags.ScalarBoundReference:
                        n = ((ScalarExpression.ScalarBoundReference)expr).Item1;
                        break;
                    case ScalarExpression.Tags.ScalarUnary:
                        expr = ((ScalarExpression.ScalarUnary)expr).Item2;
                        continue;
                    case ScalarExpression.Tags.ScalarBinary:
                        {
                            var b = (ScalarExpression.ScalarBinary)expr;
                            CollectOutputIntentVariables(map, v, b.Item2);
                            expr = b.Item3;
                            continue;
                        }
                    // Any other node kind, such as a literal, holds no name, and its subtree is
                    // not walked.
                    default:
                        return;
                }

                // Both checks are ordinal, so a name must start with "W_" and end with
                // "_OUTPUT_INTENT" in exact case, for example "W_7_OUTPUT_INTENT".
                if (n.StartsWith("W_", StringComparison.Ordinal) && n.EndsWith("_OUTPUT_INTENT", StringComparison.Ordinal))
                {
                    List<string> ls;
                    if (map.TryGetValue(n, out var existing))
                    {
                        ls = existing;
                    }
                    else
                    {
                        var created = new List<string>();
                        map[n] = created;
                        ls = created;
                    }

                    // The linear Contains check keeps each list free of duplicates, so a variable
                    // whose expression names the same intent twice is listed once.
                    if (!ls.Contains(v.Name)) ls.Add(v.Name);
                }
                return;
            }
        }

        /// <summary>Find a locally-realized variable name for owner <c>(workId, role)</c> in a lowered bundle. Returns the first declared variable whose <c>OwnerWorkId</c> and <c>Role</c> match the owner.</summary>
        internal static FSharpOption<string> FindVariableNameForOwner(
            LoweredPlcBundle lowered,
            string workId,
            string role)
        {
            // TryPick stops at the first variable that maps to Some, so declaration order decides
            // the winner when several variables share an owner. The lambda's null result is F#
            // None, and None is also returned when no variable matches.
            return ListModule.TryPick<PlcVarSpec, string>(
                FSharpFunc<PlcVarSpec, FSharpOption<string>>.FromConverter(v =>
                {
                    var ow = v.OwnerWorkId;
                    var r = v.Role;
                    return string.Equals(ow, workId) && string.Equals(r, role) ? FSharpOption<string>.Some(v.Name) : null;
                }),
                lowered.Variables);
        }

        /// <summary>Emit a declaration line (<c>name : datatype := initial;</c>, with no <c>:= initial</c> for an empty initial, and an optional <c>(* comment *)</c>) only when the variable name has not been seen before.</summary>
        internal static void AppendDeclarationLine(
            List<string> declLines,
            HashSet<string> seen,
            string name,
            string dt,
            string initVal,
            string cmt)
        {
            // HashSet.Add returns false for a name already present, so later duplicates are
            // dropped. With the case-insensitive set used below, "Motor" and "MOTOR" count as one
            // name.
            if (seen.Add(name))
            {
                // Turning "*)" into "* )" keeps comment text from closing the ST comment early.
                // Carriage returns and line feeds become spaces so each declaration stays on one
                // line.
                string cmtText = string.IsNullOrWhiteSpace(cmt)
                    ? ""
                    : string.Format(" (* {0} *)",
                        cmt.Replace("*)", "* )").Replace("\r", " ").Replace("\n", " ")
                    );

                // For example, name X, type BOOL, initial FALSE and comment "run" give "    X :
                // BOOL := FALSE; (* run *)", while an empty initial gives "    X : BOOL; (* run
                // *)".
                declLines.Add(
                    string.Format(
                        "    {0} : {1}{2};{3}",
                        name,
                        dt,
                        string.IsNullOrEmpty(initVal) ? "" : " := " + initVal,
                        cmtText
                    )
                );
            }
        }

        /// <summary>Append raw text lines into a list of body lines (split on <c>\r\n</c>, <c>\r</c>, <c>\n</c>); empty tokens preserved.</summary>
        internal static void AppendTextLines(
            List<string> bodyLines,
            string s)
        {
            // A null string adds one empty line. CRLF is collapsed before lone CR is converted, so
            // "a\r\nb" gives two lines rather than three. A trailing newline leaves a final empty
            // entry, which is kept.
            string text1 = s ?? "";
            string t1 = text1.Replace("\r\n", "\n").Replace("\r", "\n");
            var parts = t1.Split('\n');
            for (int i = 0; i < parts.Length; i++)
            {
                string line = parts[i];
                bodyLines.Add(line);
            }
        }

        /// <summary>Typed, PLC-shaped compact generation for LS XG5000 XGI.
        /// Lowers PLC vars, writes the Controller ST with network markers, and builds network→line spans.</summary>
        public static Tuple<LsXg5000CompactFiles, FSharpMap<int, Tuple<int, int>>> generateCompactBundleWithSpans(
            FSharpOption<SdfDocument> sdfOpt,
            ControlProjectIr ir)
        {
            // Codegen always works on the PLC-specific projection of the project, and a
            // synthesized SDF is built from that same projection.
            ControlProjectIr irPlc = CodegenEngine.projectForPlcCodegen(ir);
            // An F# None option arrives here as null, so a missing SDF document takes the
            // synthesis branch.
            SdfDocument sdf = sdfOpt != null
                ? sdfOpt.Value
                : VendorUserFbIr.synthesizeSdfFromIr(irPlc);
            LoweredPlcBundle lowered = TypedPlcIr.lowerProject(sdf, irPlc);

            var declLines = new List<string>();
            // These two header lines count toward declLines.Count, which offsets every rung span
            // computed below.
            declLines.Add("PROGRAM DS2_CONTROL");
            declLines.Add("VAR");

            // Records only the diagnostic declarations that were emitted, so the TSV and CSV rows
            // below repeat the same fixed set in the same order.
            var declFormals = new List<Tuple<string, string, string, string>>();

            {
                // Name matching here ignores case. Because the diagnostics are declared first, a
                // lowered variable whose name matches one of them case-insensitively gets no
                // second declaration in the ST.
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                FSharpList<Tuple<string, string, string, string>> overflowDecls =
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("INPUT_REJECTED", "BOOL", "FALSE", "Invalid/rejected runtime input diagnostic flag"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("EVENT_OVERFLOW", "BOOL", "FALSE", "Runtime event queue overflow diagnostic flag"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("LEDGER_OVERFLOW", "BOOL", "FALSE", "Execution ledger capacity overflow diagnostic flag"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("REQUEST_CAPACITY", "DINT", "64", "SPEC-02 §3.1 request queue capacity budget"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("MAILBOX_CAPACITY", "DINT", "16", "SPEC-02 §3.1 mailbox queue capacity budget"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("ACK_CAPACITY", "DINT", "16", "SPEC-02 §3.1 acknowledgement queue capacity budget"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("EVENT_CAPACITY", "DINT", "128", "SPEC-02 §3.1 diagnostic event queue capacity budget"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("MAX_DATA_BYTES", "DINT", "262144", "SPEC-02 §3.1 max payload data budget (256 KiB)"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("PENDING_REQUEST_COUNT", "DINT", "0", "Active unacknowledged ledger request count"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("MAILBOX_COUNT", "DINT", "0", "Active mailbox slot count"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("ACK_COUNT", "DINT", "0", "Active acknowledgement slot count"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("EVENT_QUEUE_COUNT", "DINT", "0", "Active event queue count"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("ACTIVE_DATA_BYTES", "DINT", "0", "Active payload byte footprint"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("REQUEST_SUBMITTED", "BOOL", "FALSE", "Incoming request enqueue strobe"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("EVENT_EMITTED", "BOOL", "FALSE", "Incoming event enqueue strobe"),
                    FSharpList<Tuple<string, string, string, string>>.Cons(Tuple.Create("UNACKNOWLEDGED_FULL", "BOOL", "FALSE", "Unacknowledged ledger slots saturated without silent eviction"),
                    FSharpList<Tuple<string, string, string, string>>.Empty))))))))))))))));

                // All sixteen names in the list are distinct and the set starts empty, so each one
                // is declared and recorded in declFormals.
                foreach (Tuple<string, string, string, string> tup in overflowDecls)
                {
                    var nm = tup.Item1;
                    var init = tup.Item3;
                    var dt = tup.Item2;
                    var cmt = tup.Item4;
                    if (!seen.Contains(nm))
                    {
                        AppendDeclarationLine(declLines, seen, nm, dt, init, cmt);
                        declFormals.Add(Tuple.Create(nm, dt, init, cmt));
                    }
                }

                // When Initial is blank a BOOL declaration falls back to FALSE and any other type
                // gets no initial value. The CSV export below writes the raw Initial value instead.
                foreach (PlcVarSpec v in lowered.Variables)
                {
                    // The variable's display label becomes the trailing ST comment, flattened and
                    // escaped by AppendDeclarationLine.
                    AppendDeclarationLine(declLines, seen, v.Name, v.DataType, String.IsNullOrWhiteSpace(v.Initial) ? (string.Equals(v.DataType, "BOOL", StringComparison.OrdinalIgnoreCase) ? "FALSE" : "") : v.Initial, v.DisplayLabel);
                }

                declLines.Add("END_VAR");
            }
            // Lines are joined with "\n" and a final "\n" is appended, so declText holds exactly
            // declLines.Count lines. The span arithmetic below relies on this.
            string declText = String.Concat(StringModule.Concat("\n", declLines), "\n");

            var bodyLines = new List<string>();

            var spansDict = new Dictionary<int, Tuple<int, int>>();

            foreach (PlcRungSpec rung in lowered.Rungs)
            {
                var lineStart = declLines.Count + bodyLines.Count + 1;
                AppendTextLines(bodyLines, string.Format("(* {0} / network {1} / {2} *)", rung.Stage, rung.Index, rung.Kind));
                FSharpOption<ScalarExpression> g = rung.Guard;
                // A guarded rung takes four lines: marker, IF, assignment and END_IF. An unguarded
                // rung takes two. With the start at 21, the span is (21, 24) or (21, 22).
                if (g != null)
                {
                    ScalarExpression ge = g.Value;
                    AppendTextLines(bodyLines, string.Format("IF {0} THEN", PlcProgram.expressionText(ge)));
                    AppendTextLines(bodyLines, string.Format("    {0} := {1};", rung.Target, PlcProgram.expressionText(rung.Expression)));
                    AppendTextLines(bodyLines, "END_IF;");
                }
                else
                {
                    AppendTextLines(bodyLines, string.Format("{0} := {1};", rung.Target, PlcProgram.expressionText(rung.Expression)));
                }
                // Measured after appending, so expression text that itself contains line breaks
                // still produces an accurate end line.
                var lineEnd = declLines.Count + bodyLines.Count;
                // Keyed by rung index, so a later rung with the same index overwrites the earlier
                // span.
                spansDict[rung.Index] = Tuple.Create(lineStart, lineEnd);
            }
            // The capacity guard runs after every rung in each scan. It has no span entry because
            // it is not a rung.
            AppendTextLines(bodyLines, "(* SPEC-02 S3.1 Finite Capacity Budget & Non-Eviction Diagnostic Guards *)");
            // The full flag is set as soon as any count reaches its capacity, or the data bytes
            // exceed their budget. For example, PENDING_REQUEST_COUNT = 64 with REQUEST_CAPACITY =
            // 64 counts as full.
            AppendTextLines(bodyLines, "UNACKNOWLEDGED_FULL := (PENDING_REQUEST_COUNT >= REQUEST_CAPACITY) OR (MAILBOX_COUNT >= MAILBOX_CAPACITY) OR (ACK_COUNT >= ACK_CAPACITY) OR (ACTIVE_DATA_BYTES > MAX_DATA_BYTES);");
            // The overflow branch covers a submission while full, and any count already strictly
            // above its capacity. In that branch the pending count is not incremented, so a
            // request that arrives while full is not counted.
            AppendTextLines(bodyLines, "IF (REQUEST_SUBMITTED AND UNACKNOWLEDGED_FULL) OR (PENDING_REQUEST_COUNT > REQUEST_CAPACITY) OR (MAILBOX_COUNT > MAILBOX_CAPACITY) OR (ACK_COUNT > ACK_CAPACITY) OR (ACTIVE_DATA_BYTES > MAX_DATA_BYTES) THEN");
            AppendTextLines(bodyLines, "    LEDGER_OVERFLOW := TRUE;");
            AppendTextLines(bodyLines, "    INPUT_REJECTED := TRUE;");
            AppendTextLines(bodyLines, "ELSE");
            AppendTextLines(bodyLines, "    LEDGER_OVERFLOW := FALSE;");
            AppendTextLines(bodyLines, "    INPUT_REJECTED := FALSE;");
            // The pending count is incremented only when no overflow was detected. For example, 63
            // pending plus one submission gives 64, and the next submission trips the overflow
            // branch.
            AppendTextLines(bodyLines, "    IF REQUEST_SUBMITTED THEN");
            AppendTextLines(bodyLines, "        PENDING_REQUEST_COUNT := PENDING_REQUEST_COUNT + 1;");
            AppendTextLines(bodyLines, "    END_IF;");
            AppendTextLines(bodyLines, "END_IF;");
            // The event queue follows the same rule: an emission at 128 of 128 sets EVENT_OVERFLOW
            // and is not counted, while below capacity the queue count is incremented.
            AppendTextLines(bodyLines, "IF (EVENT_EMITTED AND (EVENT_QUEUE_COUNT >= EVENT_CAPACITY)) OR (EVENT_QUEUE_COUNT > EVENT_CAPACITY) THEN");
            AppendTextLines(bodyLines, "    EVENT_OVERFLOW := TRUE;");
            AppendTextLines(bodyLines, "ELSE");
            AppendTextLines(bodyLines, "    EVENT_OVERFLOW := FALSE;");
            AppendTextLines(bodyLines, "    IF EVENT_EMITTED THEN");
            AppendTextLines(bodyLines, "        EVENT_QUEUE_COUNT := EVENT_QUEUE_COUNT + 1;");
            AppendTextLines(bodyLines, "    END_IF;");
            AppendTextLines(bodyLines, "END_IF;");

            // Added directly rather than through AppendTextLines, since it is a single fixed line.
            bodyLines.Add("END_PROGRAM");
            string bodyText = String.Concat(StringModule.Concat("\n", bodyLines), "\n");
            string text = String.Concat(declText, bodyText);

            var localVarsTsv = new StringBuilder();
            // The header's five tab-separated columns match the pasteGridColumns in the profile
            // JSON below.
            localVarsTsv.Append("Variable Kind\tVariable Name\tType\tMemory Allocation\tInitial Value\n");

            foreach (Tuple<string, string, string, string> tup in declFormals)
            {
                var nm = tup.Item1;
                var init = tup.Item3;
                var dt = tup.Item2;
                // Diagnostic rows leave the memory allocation column empty, which is why the
                // format has two adjacent tabs.
                localVarsTsv.Append(string.Format("VAR\t{0}\t{1}\t\t{2}\n", nm, dt, init));
            }

            foreach (PlcVarSpec v in lowered.Variables)
            {
                FSharpOption<string> aOpt = v.AddressOpt;

                string raw = aOpt != null ? aOpt.Value : "";
                // Tabs and line breaks inside the address or initial value would split a grid cell
                // or row, so they are replaced with spaces.
                var rawAddr = raw.Replace("\t", " ").Replace("\r", " ").Replace("\n", " ");
                // Uses the same blank-initial fallback as the ST declarations, so the grid shows
                // the same initial value the program declares.
                var initDisp = (string.IsNullOrWhiteSpace(v.Initial) ? (string.Equals(v.DataType, "BOOL", StringComparison.OrdinalIgnoreCase) ? "FALSE" : "") : v.Initial).Replace("\t", " ").Replace("\r", " ").Replace("\n", " ");

                localVarsTsv.Append(string.Format("VAR\t{0}\t{1}\t{2}\t{3}\n", v.Name, v.DataType, rawAddr, initDisp));
            }

            // Flat symbol CSV: one row per declaration with address/comment.
            var csv = new StringBuilder();
            // Append returns the same builder, so csvA and csv refer to one buffer, and
            // csv.ToString() below includes every row.
            var csvA = csv.Append("Symbol,DataType,Address,VariableKind,InitialValue,Comment\n");

            foreach (Tuple<string, string, string, string> tup in declFormals)
            {
                var nm = tup.Item1;
                var init = tup.Item3;
                var dt = tup.Item2;
                var cmt = tup.Item4;
                // Every field goes through csvEscape, so commas or quotes in comments do not shift
                // columns. The address field is left empty for diagnostics.
                csvA.Append(string.Format("{0},{1},,VAR,{2},{3}\n", CodegenEngine.csvEscape(nm), CodegenEngine.csvEscape(dt), CodegenEngine.csvEscape(init), CodegenEngine.csvEscape(cmt)));
            }

            foreach (PlcVarSpec v in lowered.Variables)
            {
                FSharpOption<string> aOpt = v.AddressOpt;

                string a = aOpt != null ? aOpt.Value : "";
                // Writes the raw Initial value with no BOOL fallback, so a blank initial shows
                // here as an empty cell.
                csvA.Append(string.Format("{0},{1},{2},VAR,{3},{4}\n", CodegenEngine.csvEscape(v.Name), CodegenEngine.csvEscape(v.DataType), CodegenEngine.csvEscape(a), CodegenEngine.csvEscape(v.Initial), CodegenEngine.csvEscape(v.DisplayLabel)));
            }

            // The capacity numbers in this text are literals. They must be changed by hand to stay
            // in step with the declaration list and the profile JSON.
            var setupMd = String.Concat(
                "# LS XG5000 Setup (`LS_XG5000_XGI_COMPACT/1`)\n\n",
                "- Program: `PROGRAM DS2_CONTROL`\n",
                "- Capacity Budgets: `requestCapacity=64`, `mailboxCapacity=16`, `ackCapacity=16`, `eventCapacity=128`, `maxDataBytes=262144`\n",
                "- Diagnostic Flags: `INPUT_REJECTED`, `EVENT_OVERFLOW`, `LEDGER_OVERFLOW` (`BOOL`, set `TRUE` on unacknowledged capacity overflow without eviction)\n",
                "- Local Variable Grid (`local-variables.tsv`): uses local `VAR` only (zero `VAR_INPUT`).\n",
                "- Files: `controller.st`, `controller-declarations.st`, `controller-body.st`, `local-variables.tsv`, `declarations.csv`, `ls-xg5000-profile.json`\n",
                "- Vendor IDE import/build: `NOT_RUN`\n");

            // Machine-checkable vendor bundle profile.
            var profileJson = String.Concat(
                "{\n",
                "  \"format\": \"ds2-ls-xg5000-profile/0.1\",\n",
                "  \"targetProfile\": \"LS_XG5000_XGI_COMPACT/1\",\n",
                "  \"vendor\": \"LS ELECTRIC\",\n",
                "  \"plcFamily\": \"XGI\",\n",
                "  \"engineeringTool\": \"XG5000 4.82.1.0\",\n",
                "  \"language\": \"IEC61131-3-ST\",\n",
                "  \"programName\": \"DS2_CONTROL\",\n",
                string.Format("  \"scanPeriodMs\": {0},\n", irPlc.ScanPeriodMs),
                "  \"usesLocalVarOnly\": true,\n",
                "  \"varInputCount\": 0,\n",
                "  \"requestCapacity\": 64,\n",
                "  \"mailboxCapacity\": 16,\n",
                "  \"ackCapacity\": 16,\n",
                "  \"eventCapacity\": 128,\n",
                "  \"maxDataBytes\": 262144,\n",
                "  \"pasteGridColumns\": [\n",
                "    \"Variable Kind\",\n",
                "    \"Variable Name\",\n",
                "    \"Type\",\n",
                "    \"Memory Allocation\",\n",
                "    \"Initial Value\"\n",
                "  ],\n",
                "  \"symbolCsvColumns\": [\n",
                "    \"Symbol\",\n",
                "    \"DataType\",\n",
                "    \"Address\",\n",
                "    \"VariableKind\",\n",
                "    \"InitialValue\",\n",
                "    \"Comment\"\n",
                "  ],\n",
                "  \"overflowDiagnostics\": [\n",
                "    \"INPUT_REJECTED\",\n",
                "    \"EVENT_OVERFLOW\",\n",
                "    \"LEDGER_OVERFLOW\"\n",
                "  ],\n",
                "  \"silentLedgerEvictionAllowed\": false,\n",
                "  \"vendorIdeImport\": \"NOT_RUN\",\n",
                "  \"physicalAcceptance\": \"NOT_RUN\",\n",
                "  \"packageArtifacts\": [\n",
                "    \"controller.st\",\n",
                "    \"controller-declarations.st\",\n",
                "    \"controller-body.st\",\n",
                "    \"local-variables.tsv\",\n",
                "    \"declarations.csv\",\n",
                "    \"XG5000_SETUP.md\",\n",
                "    \"ls-xg5000-profile.json\"\n",
                "  ]\n",
                "}\n");

            // Spans are turned into an immutable F# map keyed by rung index, with each value
            // holding a 1-based (start, end) line pair.
            return Tuple.Create(
                new LsXg5000CompactFiles(
                    "DS2_CONTROL",
                    text,
                    declText,
                    bodyText,
                    localVarsTsv.ToString(),
                    csv.ToString(),
                    setupMd,
                    profileJson
                ),
                MapModule.OfSeq(
                    spansDict.Select(kv => Tuple.Create(kv.Key, kv.Value))
                )
            );
        }

        /// <summary>Full XG5000 bundle: the compact controller ST wrapped in an XGI project XML on a
        /// cyclic task, the flat symbol CSV and the IR's I/O binding plan.</summary>
        public static LsXg5000Bundle generateLsXg5000Bundle(ControlProjectIr ir)
        {
            // Passing null selects SDF synthesis, and only the file set is used here, so the rung
            // spans are discarded.
            LsXg5000CompactFiles files = generateCompactBundleWithSpans(null, ir).Item1;
            // The interval is clamped to at least 1 ms. For example, a scan period of 0 gives
            // Interval 1 and task "SCAN_1MS", while 10 gives "SCAN_10MS".
            int period = Math.Max(1, ir.ScanPeriodMs);
            string taskName = string.Format("SCAN_{0}MS", period);
            // The program's Task attribute repeats taskName, so the program is bound to the cyclic
            // task declared just before it.
            var doc = new System.Xml.Linq.XElement("Project",
                new System.Xml.Linq.XAttribute("Version", "1.0"),
                new System.Xml.Linq.XAttribute("Name", ir.ProjectName ?? ""),
                new System.Xml.Linq.XElement("Comment", "LS_XG5000_XGI_COMPACT/1"),
                new System.Xml.Linq.XElement("Configurations",
                    new System.Xml.Linq.XElement("Configuration",
                        new System.Xml.Linq.XAttribute("Type", "XGI"),
                        new System.Xml.Linq.XAttribute("Name", "NewPLC"),
                        new System.Xml.Linq.XElement("POUs",
                            new System.Xml.Linq.XElement("Programs",
                                new System.Xml.Linq.XElement("Task",
                                    new System.Xml.Linq.XAttribute("Name", taskName),
                                    new System.Xml.Linq.XAttribute("Kind", "CYCLIC"),
                                    new System.Xml.Linq.XAttribute("Interval", period),
                                    new System.Xml.Linq.XAttribute("Priority", 1)),
                                new System.Xml.Linq.XElement("Program",
                                    new System.Xml.Linq.XAttribute("Name", files.ProgramName),
                                    new System.Xml.Linq.XAttribute("Task", taskName),
                                    new System.Xml.Linq.XAttribute("Language", "ST"),
                                    new System.Xml.Linq.XElement("Body", new System.Xml.Linq.XCData(files.ControllerSt))))))));
            // The XML declaration is prepended by hand because XElement.ToString omits it. CRLF is
            // normalized to "\n" so the text, and hence the hash, does not depend on the
            // platform's newline.
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + doc.ToString().Replace("\r\n", "\n") + "\n";
            // The "\n---\n" separators keep the three parts distinct, so moving text from one part
            // to another changes the hash input.
            string hashInput = string.Concat(xml, "\n---\n", files.ControllerSt, "\n---\n", files.DeclarationsCsv);
            // Convert.ToHexString yields uppercase hex, so the digest is lowercased and prefixed
            // with "sha256:". A change in the XML, the ST or the CSV changes it.
            string sha = "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(hashInput))).ToLowerInvariant();
            return new LsXg5000Bundle("LS_XG5000_XGI_COMPACT/1", "LS ELECTRIC", "XGI", "XG5000", files.ControllerSt, files.DeclarationsCsv, xml, ir.IoBindingPlan, sha);
        }
    }
}
