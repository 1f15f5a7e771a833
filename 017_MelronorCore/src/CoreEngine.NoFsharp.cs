/*
 * Estimates timing triples for works and their call bindings, and checks names against SMT
 * identifier rules. evalWork takes a work's own duration from its action, sensing and declared
 * duration and rounds it to scan periods with duf. It then walks the work's call bindings through
 * evalCallChain, which adds each binding's own triple to the largest triple among its
 * predecessors. A shared memo dictionary keyed by work uid and an immutable stack of uids stop
 * repeated and cyclic evaluation. validateIdent uses isValidSmtIdent and isSmtForbiddenKeyword to
 * append SMT-E001 to SMT-E003 diagnostics to a list the caller owns.
 */
namespace Melronor.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Walks predecessors depth first. visited holds only the current path, so a cycle back to an
    /// index contributes zeros, while sibling branches get separate copies and a shared predecessor
    /// is evaluated once per path. A missing binding yields zeros, and a missing target evaluation
    /// counts as a zero own triple.
    /// </summary>
    internal static Tuple<int, int, int> evalCallChain(FSharpMap<int, CallBindingDecl> cbByIdx, FSharpMap<int, Tuple<int, int, int>> targetEvals, FSharpSet<int> visited, int idx)
    {
        if (visited.Contains(idx)) return Tuple.Create(0, 0, 0);
        var kopt = cbByIdx.TryFind(idx);
        if (kopt == null)
        {
            return Tuple.Create(0, 0, 0);
        }
        var k = kopt.Value;

        var evOpt = targetEvals.TryFind(idx);
        var (kA, kAF, kW) = evOpt == null ? Tuple.Create(0, 0, 0) : evOpt.Value;
        int oA = kA, oAF = kAF, oW = kW;

        var visited2 = visited.Add(idx);
        // Drops idx itself and every index already on the path, so the recursion cannot loop.
        var depsVisited = ListModule.Filter(FSharpFunc<int, bool>.FromConverter(j => !visited2.Contains(j)), k.PredecessorCallIndices);
        
        int allDa = 0, allDAF = 0, allDW = 0;
        if (depsVisited.Length > 0)
        {
            // MaxBy compares the tuples element by element, so the predecessor with the largest
            // first value wins and later values only break ties; all three components come from
            // that one tuple, not from separate maxima.
            var childTuples = ListModule.Map(FSharpFunc<int, Tuple<int, int, int>>.FromConverter(j => evalCallChain(cbByIdx, targetEvals, visited2, j)), depsVisited);
            (allDa, allDAF, allDW) = childTuples.MaxBy(t => t)!;
        }

        // Each link adds 2 to the second component on top of its own value. Sums are done in long
        // and clamped to 0..int.MaxValue; for example, own (100, 0, 100) with best predecessor
        // (50, 2, 60) gives (150, 4, 160).
        int ownAF = (int)Math.Clamp(2L + oAF, 0L, int.MaxValue);
        return Tuple.Create(
            (int)Math.Clamp((long)allDa + (long)oA, 0L, int.MaxValue),
            (int)Math.Clamp((long)allDAF + (long)ownAF, 0L, int.MaxValue),
            (int)Math.Clamp((long)allDW + (long)oW, 0L, int.MaxValue));
    }

    internal static Tuple<int, int, int> evalWork(SdfDocument sdf, int dt, System.Collections.Generic.Dictionary<string, Tuple<int, int, int>> workMemo, FSharpSet<string> stack, string sysName, FSharpOption<string> flowOpt, WorkDecl w)
    {
        int wA = 0, wAF = 0, wW = 0;
        
        if (w.Action is ActionPolicy.ActionPulse ap)
        {
            wA = Math.Max(0, ap._durationMs);
        }
        
        if (w.Sensing is SensingPolicy.SensingVirtual sv)
        {
            int svDur = sv._durationMsOpt != null ? sv._durationMsOpt.Value : 0;
            wAF = Math.Max(0, svDur);
        }
        
        // The own duration is the largest of the declared, pulse and virtual-sensing durations,
        // and never below 0.
        wW = Math.Max(0, Math.Max(w.DurationMs, Math.Max(wA, wAF)));
        int wScaled = duf(dt, wW);

        // A uid already on the stack means the work was reached again through its own bindings. It
        // returns its own duration with a zero second component and is not memoized, so the outer
        // call still computes and stores the full result.
        if (stack.Contains(w.Uid))
        {
            return Tuple.Create(wW, 0, wScaled);
        }

        // The memo is read only after the stack test, and the final result is stored under w.Uid.
        if (workMemo.TryGetValue(w.Uid, out var memoVal))
        {
            return memoVal;
        }

        var newStack = stack.Add(w.Uid);
        
        // Both maps are built from the same binding list and handed to BindingRootEval for every
        // binding; target evaluation receives newStack, so nested works see this uid.
        var cbByIdx = MapModule.OfList(ListModule.Map(BindingIndexPairFunc.Instance, w.CallBindings));
        var cbTargetMemos = MapModule.OfList(ListModule.Map(new BindingTargetEval(sdf, dt, workMemo, sysName, flowOpt, w, newStack), w.CallBindings));

        int maxA = 0, maxAF = 0, maxW = 0;
        if (!w.CallBindings.IsEmpty)
        {
            var calBindingsT = ListModule.Map(new BindingRootEval(cbByIdx, cbTargetMemos), w.CallBindings);
            (maxA, maxAF, maxW) = calBindingsT.MaxBy(t => t)!;
        }

        int outA = 0, outAF = 0, outW = 0;

        // The chain result replaces the own duration when its first value is larger, or equal with
        // a nonzero second value. With wW 300 and dt 0, a best chain of (250, 2, 260) gives (300,
        // 2, 300), and (300, 2, 310) gives (300, 2, 310).
        if (maxA > wW || (maxA == wW && maxAF > 0))
        {
            outA = maxA;
            outAF = maxAF;
            outW = maxW;
        }
        else
        {
            outA = wW;
            outAF = maxAF;
            outW = wScaled;
        }

        var res = Tuple.Create(outA, outAF, outW);
        workMemo[w.Uid] = res;

        return res;
    }

    /// <summary>
    /// A wait in milliseconds rounded up to whole scan periods of dt ms (saturating); a period of
    /// zero or less leaves the wait as it is.
    /// </summary>
    internal static int duf(int dt, int waitMs)
    {
        // With dt 10 and a wait of 25, (25 + 9) / 10 is 3, and 3 × 10 is 30. The sum is done in
        // long, so large waits cap at int.MaxValue instead of wrapping.
        if (dt <= 0) return waitMs;
        return (int)Math.Min(((long)waitMs + dt - 1) / dt * dt, int.MaxValue);
    }

    internal static string stripSystemPrefix(string sysName, string r)
    {
        // Ordinal match that removes only one leading "sysName.": with sysName "Plant",
        // "Plant.Motor" becomes "Motor" and "Other.Motor" stays as it is.
        var prefix = sysName + ".";
        if (r.StartsWith(prefix, StringComparison.Ordinal))
        {
            return r.Substring(prefix.Length);
        }
        return r;
    }

    internal static FSharpOption<int> resolveCallRef(string sysName, Dictionary<string, int> byName, string r)
    {
        // The reference as written is tried before its stripped form, so an entry stored under the
        // full prefixed name wins.
        if (byName.TryGetValue(r, out int val))
        {
            return (FSharpOption<int>)FSharpOption<int>.Some(val);
        }
        var stripped = stripSystemPrefix(sysName, r);
        if (byName.TryGetValue(stripped, out int val2))
        {
            return (FSharpOption<int>)FSharpOption<int>.Some(val2);
        }
        return (FSharpOption<int>)null!; // Use null as None for Option<int> typed as FSharpOption<int>
    }

    /// <summary>
    /// Curried: apply a string, then a document, then an int to get the metadata.
    /// </summary>
    public static FSharpFunc<string, FSharpFunc<SdfDocument, FSharpFunc<int, EnrichedSdfMetadata>>> buildEnrichedSealedSdf =>
        ceu.emm;

    /// <summary>
    /// Matched case-insensitively, so "and", "And" and "AND" all count as forbidden.
    /// </summary>
    private static readonly HashSet<string> smtForbiddenKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "Coil", "token", "variable", "let", "observe", "const", "TRUE", "FALSE", "run", "exit",
        "type", "array", "function", "exists", "forall", "null", "SOFT", "AND", "OR", "NOT", "NEZ",
        "MOD", "XOR", "int", "float", "bool", "enum", "fun", "self", "max_retries", "alarm",
        "assert", "assume", "depends-on", "after", "if", "else", "match", "case", "default",
        "loop", "end", "for", "while", "return", "break", "continue", "pass", "out", "in",
        "mut", "abstract", "interface", "class", "record", "actor", "system", "send", "receive"
    };

    public static HashSet<string> SmtForbiddenKeywords => smtForbiddenKeywords;

    public static bool isValidSmtIdent(string rawName)
    {
        // Empty names and names over 128 characters are rejected before the character-level check
        // in GuardExpressions.
        if (string.IsNullOrEmpty(rawName) || rawName.Length > 128) return false;
        return GuardExpressions.isValidUnquotedIdent(rawName);
    }

    public static bool isSmtForbiddenKeyword(string rawName)
    {
        if (string.IsNullOrEmpty(rawName)) return false;
        if (SmtForbiddenKeywords.Contains(rawName)) return true;
        // These prefix tests are also case-insensitive; "exclude " needs its trailing space, so
        // "excluded" is allowed.
        if (rawName.StartsWith("__api_boundary__", StringComparison.OrdinalIgnoreCase)) return true;
        return rawName.StartsWith("exclude ", StringComparison.OrdinalIgnoreCase);
    }

    internal static void validateIdent(System.Collections.Generic.List<Diagnostic> diags, string kindLabel, string scopePath, HashSet<string> seen, string rawName, bool checkUnique)
    {
        // The rule checks run on r, the result of dul, but the uniqueness check uses rawName, and
        // the seen set's own comparer decides whether casing counts. The checks are independent,
        // so one name can add up to three diagnostics, each reported at position 1,1,1,1 under
        // scopePath plus r.
        var r = dul(rawName);
        var path = scopePath + "." + r;

        if (!isValidSmtIdent(r))
        {
            var msg = string.Format("{0} name '{1}' violates SMT identifier rule (must start with a letter or '_', use only letters/Hangul/digits/'_', <= 128 chars, NFC, no dots, hyphens, spaces, or quotes)", kindLabel, r);
            diags.Add(new Diagnostic("SMT-E001", "SMT-IDENT-1", "error", path, 1, 1, 1, 1, msg, "Use an unquoted identifier starting with a letter (ASCII/Hangul) or '_', containing only letters, digits, and '_'."));
        }

        if (isSmtForbiddenKeyword(r))
        {
            var msg = string.Format("{0} name '{1}' collides case-insensitively with a forbidden structural prefix or IEC ST keyword in SMT", kindLabel, r);
            diags.Add(new Diagnostic("SMT-E002", "SMT-IDENT-1", "error", path, 1, 1, 1, 1, msg, "Rename the identifier to avoid 'variable', 'token', 'observe', 'exit', ST operators/literals/types (AND, OR, NOT, MOD, XOR, TRUE, FALSE, ...), and internal sentinels."));
        }

        if (checkUnique)
        {
            // HashSet.Add returns false for a name already present, so the first occurrence passes
            // and each later duplicate is reported.
            if (!seen.Add(rawName))
            {
                var msg = string.Format("Duplicate {0} name '{1}' (case-insensitive uniqueness required in SMT scope '{2}')", kindLabel, rawName, scopePath);
                diags.Add(new Diagnostic("SMT-E003", "SMT-IDENT-1", "error", path, 1, 1, 1, 1, msg, "Rename one of the colliding elements so all siblings in the same scope differ beyond ASCII casing."));
            }
        }
    }

    /// <summary>
    /// Runs ordered ordinal prefix tests on the trimmed text, so "int32[4]" yields int32 and
    /// anything unrecognised falls back to bool.
    /// </summary>
    internal static string inferValueType(string enc)
    {
        var trimmed = enc.Trim();
        if (trimmed.StartsWith("bool", StringComparison.Ordinal)) return "bool";
        if (trimmed.StartsWith("int32", StringComparison.Ordinal)) return "int32";
        if (trimmed.StartsWith("float32", StringComparison.Ordinal)) return "float32";
        if (trimmed.StartsWith("string", StringComparison.Ordinal)) return "string";
        // A leading '=' marks a literal. Exact lowercase true or false gives bool, a leading quote
        // gives string, any dot gives float32, and anything else gives int32; "= 3.5" gives
        // float32 and "= True" gives int32.
        if (trimmed.StartsWith("=", StringComparison.Ordinal))
        {
            var rest = trimmed.Substring(1).Trim();
            if (rest.Equals("true") || rest.Equals("false")) return "bool";
            if (rest.StartsWith("\"", StringComparison.Ordinal)) return "string";
            if (rest.Contains(".")) return "float32";
            return "int32";
        }
        return "bool";
    }
}
