/*
 * Support routines for turning DS2 source into a migration report while keeping identifiers, text
 * positions and UIDs consistent. migrationIdentity parses a document and renders it twice to check
 * that rendering is stable. parseStrictWithLocatedDiagnostics runs a second parse only when a
 * filter leaves no diagnostics from the first pass. dtf and dto append token-deletion edits to a
 * list the caller owns, and dtg maps a position in edited text back through one such edit. dtn
 * rewrites legacy references inside expressions and relies on dtm to insist on a unique match,
 * while dtp fills a caller-owned list of element UID entries whose UIDs pass through
 * ensureValidUid128.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Walks the list and returns true at the first element equal to value, or false once the list
    /// runs out; an empty list gives false. The e argument is carried unchanged through each pass
    /// and never read.
    /// </summary>
    internal static bool dtd<a>(string value, a e, FSharpList<string> xs1)
    {

        // The loop replaces recursion: each miss rebinds xs1 to its tail and goes round again, so
        // a long list doesn't grow the stack.
        while (true)
        {
            bool condition_2 = xs1.TailOrNull is not null;
            if (condition_2 is true)
            {
                FSharpList<string> x = xs1!;
                FSharpList<string> xs = x.TailOrNull;
                string y = x.HeadOrDefault;
                // string.Equals here is ordinal and case-sensitive, and a null value matches a
                // null element.
                bool condition_0 = string.Equals(value, y);
                if (condition_0 is true)
                {
                    return true;
                }
                else
                {
                    string value_0 = value;
                    a e_0 = e;
                    xs1 = xs;
                    e = e_0;
                    value = value_0;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Cuts r down only when the system has at least one dimension and r begins with the system
    /// name followed by '['. Everything up to and including the first "]." is dropped; every other
    /// input comes back unchanged. For a system named Pump, "Pump[2].speed" gives IndexOf 6, so the
    /// substring starts at 8 and yields "speed"; "Pump[2]" has no "]." and is returned whole.
    /// </summary>
    internal static string dte(SystemDecl s, string r)
    {
        if (s.Dimensions.TailOrNull is not null)
        {
            bool condition_0 = r.StartsWith($@"{s.Name}[");
            if (condition_0 is true)
            {
                int idx = r.IndexOf("].");
                if (idx >= 0)
                {
                    return r.Substring(idx + 2);
                }
                else
                {
                    return r;
                }
            }
            else
            {
                return r;
            }
        }
        else
        {
            return r;
        }
    }

    /// <summary>
    /// Returns name bare only when all four checks pass: the pattern, the shared
    /// unquoted-identifier check, absence from reservedNameKeywords, and inequality with "origin".
    /// Any failure wraps name in double quotes. For example, speed stays bare, while 2speed and
    /// origin both come back with quote characters added.
    /// </summary>
    internal static string formatMigrationIdent(string name)
    {
        // [^\W\d] accepts a letter or underscore but not a digit as the first character. An empty
        // name fails here and is quoted, and a null name makes Regex.IsMatch throw
        // ArgumentNullException.
        bool condition_0 = Regex.IsMatch(name, @"^[^\W\d][\w]*$");
        if (condition_0 is true)
        {
            bool condition_1 = GuardExpressions.isValidUnquotedIdent(name);
            if (condition_1 is true)
            {
                bool condition_2 = !SetModule.Contains<string>(name, reservedNameKeywords);
                if (condition_2 is true)
                {
                    bool condition_3 = name != "origin";
                    if (condition_3 is true)
                    {
                        return name;
                    }
                    else
                    {
                        return $@"""{name}""";
                    }
                }
                else
                {
                    return $@"""{name}""";
                }
            }
            else
            {
                return $@"""{name}""";
            }
        }
        else
        {
            return $@"""{name}""";
        }
    }

    /// <summary>
    /// Parses twice. The first pass, with the first flag set, only collects diagnostics. When the
    /// bxv.ekv filter keeps none of them, a second pass with both flags cleared produces the
    /// returned document and diagnostics. When any diagnostic survives the filter, the exception
    /// carries the full unfiltered list from the first pass, not only the filtered ones.
    /// </summary>
    internal static Tuple<SdfDocument, FSharpList<Diagnostic>> parseStrictWithLocatedDiagnostics(string source)
    {
        Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = parseDs2ToSdfInternal(source, true, false);
        FSharpList<Diagnostic> activeBlockingIssues = parsed.Item2;
        FSharpList<Diagnostic> blockingIssues = ListModule.Filter<Diagnostic>(bxv.ekv, activeBlockingIssues);
        bool condition_0 = blockingIssues.TailOrNull is null;
        if (condition_0 is true)
        {
            return parseDs2ToSdfInternal(source, false, false);
        }
        else
        {
            throw new Ds2StaticValidationException(activeBlockingIssues);
        }
    }

    internal static Tuple<MigrationReport, SdfDocument> migrationIdentity(string rawSource)
    {
        SdfDocument doc = parseDs2ToSdf(rawSource);
        string rawMigrated = sdfToDs2Text(doc);
        string migrated = sdfToDs2Text(parseDs2ToSdf(rawMigrated));
        bool isV2 = string.Equals(doc.LanguageVersion, "ds2/v2");
        string pragma = isV2 ? "ds2 v2;" : "ds2 v1;";
        string spec = isV2 ? "DS2-SPEC-V2.0" : "DS2-SPEC-V1.1";
        // The count comes from Minted4IdRegistry of the first parse, and that first document, not
        // the reparsed one, is what the tuple returns.
        var report = new MigrationReport("MELRONOR-MIGRATE-1", pragma, pragma, spec, spec, doc.Project.Name, doc.Project.Uid, FSharpList<MigrationRuleHit>.Empty, rawMigrated, string.Equals(rawMigrated, migrated) ? true : false, doc.Minted4IdRegistry.Length, "UID_PRESERVED_100PCT");
        return Tuple.Create<MigrationReport, SdfDocument>(report, doc);
    }

    /// <summary>
    /// Adds an edit that deletes one token from normalizedInput with an empty replacement.
    /// lineStarts holds each line's starting offset, and duq/dur and dus/dut are used as 1-based
    /// line and column for the start and stop. With lineStarts[0] = 0, duq = 1, dur = 5, dus = 1
    /// and dut = 9, the span runs from 4 to 8.
    /// </summary>
    internal static void dtf(string normalizedInput, int[] lineStarts, List<Tuple<int, int, string>> edits, Tok tok)
    {
        int start = lineStarts[tok.duq - 1] + tok.dur - 1;
        int stop = lineStarts[tok.dus - 1] + tok.dut - 1;
        // If the character at stop is a space, the edit grows by one so that a single following
        // space goes with the token. The length check keeps the index in range at the end of the
        // input.
        int stop_ = stop < normalizedInput.Length && normalizedInput[stop] == ' ' ? stop + 1 : stop;
        edits.Add(Tuple.Create<int, int, string>(start, stop_, ""));
    }

    /// <summary>
    /// Maps a line and column in migrated text back to a line and column in normalizedInput. It
    /// assumes one edit that replaced oldLength characters at editStart with newLength characters.
    /// The FSharpRef cells are only read here.
    /// </summary>
    internal static Tuple<int, int> dtg(string normalizedInput, int[] originalStarts, int[] migratedStarts, FSharpRef<int> editStart, FSharpRef<int> oldLength, FSharpRef<int> newLength, int line, int column)
    {
        // line is clamped to the range of migratedStarts and a column below 1 counts as 1, so
        // out-of-range positions still map somewhere.
        int migratedOffset = migratedStarts[System.Math.Clamp(line - 1, 0, migratedStarts.Length - 1)] + System.Math.Max(0, column - 1);
        int originalOffset;
        // There are three zones. After the edit, the offset shifts by the length change; inside
        // it, the distance from editStart is kept but capped at oldLength; before it, the offset
        // is unchanged. With editStart 10, oldLength 5 and newLength 2, migrated 15 maps to 18,
        // migrated 11 maps to 11, and migrated 4 stays 4.
        if (migratedOffset >= editStart.contents + newLength.contents)
        {
            originalOffset = migratedOffset + oldLength.contents - newLength.contents;
        }
        else if (migratedOffset >= editStart.contents)
        {
            originalOffset = editStart.contents + System.Math.Min(oldLength.contents, migratedOffset - editStart.contents);
        }
        else
        {
            originalOffset = migratedOffset;
        }
        // Clamping to 0..normalizedInput.Length keeps offsetToLineCol inside the text even when
        // the shift overshoots.
        return offsetToLineCol(originalStarts, System.Math.Clamp(originalOffset, 0, normalizedInput.Length));
    }

    /// <summary>
    /// Returns seven counts in this order: products, Fields summed over products, systems, then
    /// Variables, Observes and Apis each summed over systems, and finally the Minted4IdRegistry
    /// length.
    /// </summary>
    internal static Tuple<int, int, int, int, int, int, int> dti(SdfDocument doc)
    {
        FSharpList<ProductDecl> products_0 = doc.Project.Products;
        // Each total is wrapped in a lambda that yields 0 for an empty list or a zero sum and
        // otherwise walks the list a second time. The result therefore always equals the plain
        // sum, and a non-zero sum is computed twice. Checked addition throws OverflowException if
        // a total passes int.MaxValue.
        int partCount = ((Func<bool>)(() => { bool condition_0 = products_0.TailOrNull is null; if (condition_0 is true) { return true; } else { return checked(((Func<int>)(() => { FSharpList<ProductDecl> ps = products_0; int acc = 0; while (ps.TailOrNull is not null) { ProductDecl p_0 = ps.HeadOrDefault; acc = checked(acc + p_0.Fields.Length); ps = ps.TailOrNull; } return acc; }))()) == 0; } }))() is true ? 0 : ((Func<int>)(() => { FSharpList<ProductDecl> ps = products_0; int acc = 0; while (ps.TailOrNull is not null) { ProductDecl p_0 = ps.HeadOrDefault; acc = checked(acc + p_0.Fields.Length); ps = ps.TailOrNull; } return acc; }))();
        FSharpList<SystemDecl> systems_0 = doc.Project.Systems;
        int caseCount = ((Func<bool>)(() => { bool condition_0 = systems_0.TailOrNull is null; if (condition_0 is true) { return true; } else { return checked(((Func<int>)(() => { FSharpList<SystemDecl> ss = systems_0; int acc = 0; while (ss.TailOrNull is not null) { SystemDecl s_0 = ss.HeadOrDefault; acc = checked(acc + s_0.Variables.Length); ss = ss.TailOrNull; } return acc; }))()) == 0; } }))() is true ? 0 : ((Func<int>)(() => { FSharpList<SystemDecl> ss = systems_0; int acc = 0; while (ss.TailOrNull is not null) { SystemDecl s_0 = ss.HeadOrDefault; acc = checked(acc + s_0.Variables.Length); ss = ss.TailOrNull; } return acc; }))();
        FSharpList<SystemDecl> systems_1 = doc.Project.Systems;
        int eventCount = ((Func<bool>)(() => { bool condition_0 = systems_1.TailOrNull is null; if (condition_0 is true) { return true; } else { return checked(((Func<int>)(() => { FSharpList<SystemDecl> ss = systems_1; int acc = 0; while (ss.TailOrNull is not null) { SystemDecl s_0 = ss.HeadOrDefault; acc = checked(acc + s_0.Observes.Length); ss = ss.TailOrNull; } return acc; }))()) == 0; } }))() is true ? 0 : ((Func<int>)(() => { FSharpList<SystemDecl> ss = systems_1; int acc = 0; while (ss.TailOrNull is not null) { SystemDecl s_0 = ss.HeadOrDefault; acc = checked(acc + s_0.Observes.Length); ss = ss.TailOrNull; } return acc; }))();
        FSharpList<SystemDecl> systems_2 = doc.Project.Systems;
        int actionCount = ((Func<bool>)(() => { bool condition_0 = systems_2.TailOrNull is null; if (condition_0 is true) { return true; } else { return checked(((Func<int>)(() => { FSharpList<SystemDecl> ss = systems_2; int acc = 0; while (ss.TailOrNull is not null) { SystemDecl s_0 = ss.HeadOrDefault; acc = checked(acc + s_0.Apis.Length); ss = ss.TailOrNull; } return acc; }))()) == 0; } }))() is true ? 0 : ((Func<int>)(() => { FSharpList<SystemDecl> ss = systems_2; int acc = 0; while (ss.TailOrNull is not null) { SystemDecl s_0 = ss.HeadOrDefault; acc = checked(acc + s_0.Apis.Length); ss = ss.TailOrNull; } return acc; }))();
        return Tuple.Create<int, int, int, int, int, int, int>(doc.Project.Products.Length, partCount, doc.Project.Systems.Length, caseCount, eventCount, actionCount, doc.Minted4IdRegistry.Length);
    }

    /// <summary>
    /// Returns Some only for a list of exactly one element, and null (the F# None) for an empty
    /// list or one with two or more elements. dtn uses it both to extract a unique match and to
    /// test that one exists.
    /// </summary>
    internal static FSharpOption<T> dtm<T>(FSharpList<T> list)
    {
        bool condition_0 = list.TailOrNull is not null;
        if (condition_0 is true)
        {
            bool condition_1 = list.TailOrNull.TailOrNull is null;
            if (condition_1 is true)
            {
                T x = list.HeadOrDefault;
                return FSharpOption<T>.Some(x);
            }
        }
        return null;
    }

    /// <summary>
    /// Rewrites an expression tree so that a reference rejected by resolve but accepted by
    /// resolveLegacy gains an explicit "variable" segment. Only references of one or two segments
    /// change, and only when every lookup they depend on finds exactly one match. Unary, Binary,
    /// Edge, Range and Set expressions are rebuilt with their operands rewritten recursively, and
    /// trySingle is only passed down.
    /// </summary>
    internal static Expr dtn(FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolveLegacy, FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve, FSharpTypeFunc trySingle, FSharpOption<SystemDecl> currentSysOpt, FSharpRef<SdfSourceContext> context, Expr expr)
    {
        // rewrite is used only to map the item list of a Set; every other case calls dtn directly.
        FSharpFunc<Expr, Expr> rewrite = new bzk(resolveLegacy, resolve, trySingle, currentSysOpt, context);
        switch (expr)
        {
            case Expr.Ref refExpr:
                {
                    Reference reference = refExpr.item;
                    FSharpResult<ScalarType, Problem> result = resolve.Invoke(reference);
                    // A reference that resolve accepts is left alone, and so is one that neither
                    // resolver accepts.
                    if (result.IsError)
                    {
                        FSharpResult<ScalarType, Problem> result_0 = resolveLegacy.Invoke(reference);
                        if (!result_0.IsError)
                        {
                            FSharpList<Segment> segments = reference.Segments;
                            if (segments.TailOrNull is not null)
                            {
                                FSharpList<Segment> rest = segments.TailOrNull;
                                // With one segment x, an indexed x is kept as is. Otherwise, if
                                // the enclosing system has exactly one variable passing the bzl
                                // filter for x, the result is [variable, x]. The new segment
                                // reuses x's token.
                                if (rest.TailOrNull is null)
                                {
                                    Segment seg = segments.HeadOrDefault;
                                    if (seg.Indices.TailOrNull is not null)
                                    {
                                        return expr;
                                    }
                                    // Without an enclosing system the single-segment lookup can't
                                    // be scoped, so the reference stays as it was.
                                    if (currentSysOpt is not null)
                                    {
                                        SystemDecl ownerSys = currentSysOpt.Value;
                                        FSharpList<VariableDecl> scopedVariables = ListModule.Filter<VariableDecl>(new bzl(seg), ownerSys.Variables);
                                        if (dtm<VariableDecl>(scopedVariables) is not null)
                                        {
                                            return Expr.NewRef(new Reference(FSharpList<Segment>.Cons(new Segment("variable", "variable", FSharpList<string>.Empty, seg.Token), FSharpList<Segment>.Cons(seg, FSharpList<Segment>.Empty)), reference.Token));
                                        }
                                    }
                                    return expr;
                                }

                                // References of three or more segments are never rewritten.
                                if (rest.TailOrNull.TailOrNull is not null)
                                {
                                    return expr;
                                }

                                Segment stateSeg = rest.HeadOrDefault;
                                if (stateSeg.Indices.TailOrNull is not null)
                                {
                                    return expr;
                                }

                                Segment nestedSource = segments.HeadOrDefault;
                                // For two segments a.b, the bzm filter must pick exactly one
                                // system of the declared project for a. That system must then have
                                // exactly one variable passing the bzn filter for b, and b must
                                // carry no indices.
                                FSharpList<SystemDecl> scopedNestedSystems = ListModule.Filter<SystemDecl>(new bzm(nestedSource), context.contents.DeclaredProject.Systems);
                                FSharpOption<SystemDecl> nestedSysOpt = dtm<SystemDecl>(scopedNestedSystems);
                                if (nestedSysOpt is not null)
                                {
                                    SystemDecl nestedSys = nestedSysOpt.Value;
                                    FSharpList<VariableDecl> scopedNestedVariables = ListModule.Filter<VariableDecl>(new bzn(stateSeg), nestedSys.Variables);
                                    if (dtm<VariableDecl>(scopedNestedVariables) is not null)
                                    {
                                        // When a has no indices and the matched system has the
                                        // same name as the enclosing one, the prefix is dropped
                                        // and the result is [variable, b]. Otherwise it becomes
                                        // [a, variable, b].
                                        bool condition_5 = nestedSource.Indices.TailOrNull is null;
                                        if (condition_5 is true)
                                        {
                                            bool condition_6;
                                            if (currentSysOpt is not null)
                                            {
                                                SystemDecl sys = currentSysOpt.Value;
                                                condition_6 = string.Equals(sys.Name, nestedSys.Name);
                                            }
                                            else
                                            {
                                                condition_6 = false;
                                            }

                                            if (condition_6 is true)
                                            {
                                                return Expr.NewRef(new Reference(FSharpList<Segment>.Cons(new Segment("variable", "variable", FSharpList<string>.Empty, stateSeg.Token), FSharpList<Segment>.Cons(stateSeg, FSharpList<Segment>.Empty)), reference.Token));
                                            }
                                        }
                                        return Expr.NewRef(new Reference(FSharpList<Segment>.Cons(nestedSource, FSharpList<Segment>.Cons(new Segment("variable", "variable", FSharpList<string>.Empty, stateSeg.Token), FSharpList<Segment>.Cons(stateSeg, FSharpList<Segment>.Empty))), reference.Token));
                                    }
                                }
                                return expr;
                            }
                        }
                    }
                    return expr;
                }
            case Expr.Unary unaryExpr:
                {
                    Token op_0 = unaryExpr.item1;
                    string normalized_0 = unaryExpr.item2;
                    Expr inner = unaryExpr.item3;
                    return Expr.NewUnary(op_0, normalized_0, CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, inner));
                }
            case Expr.Binary binaryExpr:
                {
                    Token op_1 = binaryExpr.item1;
                    string normalized_1 = binaryExpr.item2;
                    Expr right = binaryExpr.item4;
                    Expr left = binaryExpr.item3;
                    return Expr.NewBinary(op_1, normalized_1, CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, left), CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, right));
                }
            case Expr.Edge edgeExpr:
                {
                    Token op_2 = edgeExpr.item1;
                    string normalized_2 = edgeExpr.item2;
                    Expr inner = edgeExpr.item3;
                    return Expr.NewEdge(op_2, normalized_2, CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, inner));
                }
            // Range keeps its operand order: item2, item3 and item4 are each rewritten and passed
            // back in the same positions.
            case Expr.Range rangeExpr:
                {
                    Token op_3 = rangeExpr.item1;
                    Expr high = rangeExpr.item3;
                    Expr low = rangeExpr.item4;
                    Expr subject = rangeExpr.item2;
                    return Expr.NewRange(op_3, CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, subject), CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, high), CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, low));
                }
            case Expr.Set setExpr:
                {
                    FSharpList<Expr> items = setExpr.item3;
                    Token op_4 = setExpr.item1;
                    Expr inner = setExpr.item2;
                    return Expr.NewSet(op_4, CoreEngine.dtn(resolveLegacy, resolve, trySingle, currentSysOpt, context, inner), ListModule.Map<Expr, Expr>(rewrite, items));
                }
            default:
                {
                    return expr;
                }
        }
    }

    /// <summary>
    /// Builds the same deletion edit as dtf, but the offsets and the trailing-space check use
    /// rawSource and originalStarts, so the span refers to the unnormalized input.
    /// </summary>
    internal static void dto(string rawSource, int[] originalStarts, List<Tuple<int, int, string>> edits, Tok tok)
    {
        int start = originalStarts[tok.duq - 1] + tok.dur - 1;
        int stop = originalStarts[tok.dus - 1] + tok.dut - 1;
        int stop_ = stop < rawSource.Length && rawSource[stop] == ' ' ? stop + 1 : stop;
        edits.Add(Tuple.Create<int, int, string>(start, stop_, ""));
    }

    /// <summary>
    /// Keeps uid when it is non-empty and is exactly 32 lowercase hex digits, with or without a
    /// leading uid_. Anything else, such as null, uppercase hex or only 31 digits, is replaced by
    /// computeUid over kind and qualifiedName.
    /// </summary>
    internal static string ensureValidUid128(string kind, string qualifiedName, string uid)
    {
        bool condition_0;
        if (string.IsNullOrEmpty(uid) is false)
        {
            condition_0 = Regex.IsMatch(uid, @"^(?:uid_)?[0-9a-f]{32}$") is true;
        }
        else
        {
            condition_0 = false;
        }

        if (condition_0 is true)
        {
            return uid;
        }
        else
        {
            return computeUid(kind, qualifiedName);
        }
    }

    /// <summary>
    /// Appends one work entry for each WorkDecl, followed by one call entry for each of its call
    /// bindings, in list order. Entries already in items aren't checked against the new ones.
    /// </summary>
    internal static void dtp(List<ElementUidEntry> items, string scopeQn, FSharpList<WorkDecl> wList)
    {
        FSharpList<WorkDecl> ws = wList;
        while (ws.TailOrNull is not null)
        {
            WorkDecl w = ws.HeadOrDefault;
            // A minted qualified name is used when present. Otherwise the work name is qualified
            // by the scope, so scope Line1 and work Press give Line1.Press.
            string _qnw = string.IsNullOrEmpty(w.MintedIds.QualifiedName) ? $@"{scopeQn}.{w.Name}" : w.MintedIds.QualifiedName;
            string workUid = ensureValidUid128("work", _qnw, w.Uid);
            // The fingerprint holds the scope, duration, initial-finished flag, calls and IO
            // specs, but not the work's own name. Two works in one scope that agree on all of
            // these therefore get the same arbitration value.
            string workFingerprint = $@"work:{scopeQn}|dur={w.DurationMs}|fin={(w.InitialFinished ? "true" : "false")}|calls={string.Join(",", w.Calls)}|io={string.Join("|", w.IoSpecs)}";
            items.Add(new ElementUidEntry("work", _qnw, workUid, computeUid("arbitration", workFingerprint)));
            FSharpList<CallBindingDecl> calls_0_3 = w.CallBindings;
            while (calls_0_3.TailOrNull is not null)
            {
                CallBindingDecl c = calls_0_3.HeadOrDefault;
                string _qn = $@"{_qnw}.{c.TargetRef}";
                // The call uid is derived from the work name and the binding's CallIndex, not from
                // its target. Retargeting a binding therefore keeps its uid, while its qualified
                // name and fingerprint change.
                string callUid = computeUid("call", $@"{_qnw}#{c.CallIndex}");
                string callFingerprint = $@"call:{_qnw}|idx={c.CallIndex}|target={c.TargetRef}";
                items.Add(new ElementUidEntry("call", _qn, callUid, computeUid("arbitration", callFingerprint)));
                calls_0_3 = calls_0_3.TailOrNull;
            }

            ws = ws.TailOrNull;
        }
    }
}
