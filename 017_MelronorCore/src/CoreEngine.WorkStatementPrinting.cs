/*
 * Renders a work declaration back to text and supplies three typed helpers that read list-valued
 * data through one shared routine. `dsy` first builds the work's header parts: the name from
 * `dsm`, an optional dimension list and an optional ` finished` flag. It then collects one body
 * line per present clause in a fixed order: guards, interlocks, duration, action, sensing, I/O
 * specs, token assignments, calls, capability and candidate pool. Only after all clauses are
 * gathered does it decide between a one-line `work ...;` form and a braced block, so the header
 * can never be written before its body is known. `dta`, `dtb` and `dtc` each forward their
 * arguments to `dsz`, and they differ only in result type and in the fixed selector they pass.
 */
namespace Melronor.Core
{
    using Melronor.Core;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Linq;
    using Microsoft.FSharp.Quotations;
    using Microsoft.FSharp.Reflection;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Serialization;
    using static System.Math;

    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class CoreEngine
    {
        /// <summary>
        /// Appends exactly one rendered work to `sb`, either as a single line or as a header,
        /// indented body lines and a closing brace. `indent` prefixes every line it writes, and
        /// each body line adds four more spaces. `formatSystemScopedRef` is applied to `sys` and an
        /// empty set, and the resulting function is used to print each entry of `w.Calls` and
        /// `w.CandidatePool`.
        /// </summary>
        internal static void dsy(SdfDocument sdf, FSharpFunc<SystemDecl, FSharpFunc<FSharpSet<string>, FSharpFunc<string, string>>> formatSystemScopedRef, StringBuilder sb, SystemDecl sys, string indent, WorkDecl w)
        {
            string args;
            // An empty `cjv` yields no brackets at all rather than "[]". Two entries give "[x, y]"
            // after mapping through `DimensionFormatter.Instance`.
            if (ListModule.IsEmpty(w.Dimensions))
            {
                args = "";
            }
            else
                args = "[" + String.Join(", ", ListModule.Map<DimensionDecl, string>(DimensionFormatter.Instance, w.Dimensions)) + "]";
            var args2 = args;
            string flag;
            // When the work starts finished, the flag is placed after the dimension brackets. For
            // example, the header reads `work Pick[x, y] finished`.
            if (w.InitialFinished)
            {
                flag = " finished";
            }
            else
                flag = "";
            var doneSuffix = flag;
            // The name printed in the header comes from `dsm` rather than straight from `w.Name`.
            // The same call is used for token field names further down.
            var machineName = dsm(sdf, w.Name);
            // Holds the finished body lines in output order. Whether this list ends up empty
            // decides between the inline form and the block form at the end.
            List<string> lines = new List<string>();
            {
                FSharpOption<string> missingHeaderSourceLit;
                // An F# option of `None` is represented as null, so a null check here means the
                // clause is absent and no line is written for it.
                missingHeaderSourceLit = w.WhenExpr;
                if (missingHeaderSourceLit != null)
                {
                    string src;
                    src = missingHeaderSourceLit.Value;
                    // Every guard is passed through `normalizeWorkGuard` before printing, and the
                    // same call is used for skip, while and interlock expressions. With indent `"
                    // "` and a guard `src`, the output is two spaces, four more spaces, then `when
                    // <normalized src>;`.
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    when %s;")), indent, normalizeWorkGuard(sdf, w, src)));
                }

            }

            {
                FSharpOption<string> skipSourceLit;
                skipSourceLit = w.SkipWhenExpr;
                if (skipSourceLit != null)
                {
                    string src;
                    src = skipSourceLit.Value;
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    skip when %s;")), indent, normalizeWorkGuard(sdf, w, src)));
                }

            }

            {
                FSharpOption<string> whileSourceLit;
                whileSourceLit = w.WhileExpr;
                if (whileSourceLit != null)
                {
                    string src;
                    src = whileSourceLit.Value;
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    while %s;")), indent, normalizeWorkGuard(sdf, w, src)));
                }

            }

            // Each interlock becomes its own line, in list order. An empty list adds nothing.
            foreach (var il in w.Interlocks)
            {
                // An interlock's reason is optional. When it is present, it is encoded by
                // `encodeDs2StringLiteral` and joined to the expression with one space. When it is
                // absent, the line ends directly with `;`, for example `interlock <expr>;`.
                FSharpOption<string> argsOpt = il.ReasonOpt;
                string ilArgs;
                if (argsOpt == null)
                {
                    ilArgs = "";
                }
                else
                    ilArgs = " " + encodeDs2StringLiteral(argsOpt.Value);
                lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s    interlock %s%s;")), indent, normalizeWorkGuard(sdf, w, il.Expr), ilArgs));
            }

            // The check uses the numeric `DurationMs`, but the line prints `DurationRaw`, so the
            // duration text is written as stored rather than reformatted. A value of zero or below
            // writes no duration line.
            if (w.DurationMs > 0)
            {
                lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    duration %s;")), indent, w.DurationRaw));
            }

            {
                // Action and sensing durations are printed through `formatDurationMs`, unlike the
                // work duration above, which prints its raw text.
                var pat = w.Action;
                if (pat is ActionPolicy.ActionPulse pulse)
                {
                    int durMs = pulse._durationMs;
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    action pulse %s;")), indent, formatDurationMs(durMs)));
                }
                else if (pat is ActionPolicy.ActionLatch)
                {
                    lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s    action latch;")).Invoke(indent));
                }
                else
                {
                    // Any action that is neither pulse nor latch is cast to `ActionNormal`. A
                    // normal action with no duration adds no line at all.
                    var normal = (ActionPolicy.ActionNormal)pat;
                    FSharpOption<int> actDurOpt = normal._durationMsOpt;
                    if (actDurOpt != null)
                    {
                        int actDurMs;
                        actDurMs = actDurOpt.Value;
                        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    action normal %s;")), indent, formatDurationMs(actDurMs)));
                    }
                }
            }

            {
                // Sensing output depends on the case. Normal sensing prints only when it has a
                // duration, latch sensing always prints its duration, and virtual sensing prints
                // with or without one. Any other sensing case matches no branch and adds nothing.
                var pat_1 = w.Sensing;
                if (pat_1 is SensingPolicy.SensingNormal sensingNormal)
                {
                    FSharpOption<int> sensDurOpt = sensingNormal._durationMsOpt;
                    if (sensDurOpt != null)
                    {
                        int durMs = sensDurOpt.Value;
                        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    sensing normal %s;")), indent, formatDurationMs(durMs)));
                    }
                }
                else if (pat_1 is SensingPolicy.SensingLatch sensingLatch)
                {
                    int dur = sensingLatch._durationMs;
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    sensing latch %s;")), indent, formatDurationMs(dur)));
                }
                else if (pat_1 is SensingPolicy.SensingVirtual sensingVirtual)
                {
                    FSharpOption<int> virtDurOpt = sensingVirtual._durationMsOpt;
                    if (virtDurOpt == null)
                    {
                        lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s    sensing virtual;")).Invoke(indent));
                    }
                    else
                    {
                        int durMs_1 = virtDurOpt.Value;
                        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    sensing virtual %s;")), indent, formatDurationMs(durMs_1)));
                    }
                }
            }

            // Each I/O spec string is written as it is. The format adds only the indent and
            // appends no `;`, unlike the other clauses.
            foreach (var s in w.IoSpecs)
            {
                lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    %s")), indent, s));
            }

            // Each token assignment prints as `token.<field> = <expr>;`. The field goes through
            // `dsm`, and the expression text is copied unchanged.
            var tokenAssignments = w.TokenOps;
            foreach (var x in tokenAssignments)
            {
                lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s    token.%s = %s;")), indent, dsm(sdf, x.Field), x.ExprText));
            }

            // When `CallSpecs` is non-empty, those strings are written verbatim, one per line, and
            // `Calls` is ignored entirely. `Calls` is printed only when `CallSpecs` is empty.
            if (!ListModule.IsEmpty(w.CallSpecs))
            {
                FSharpList<string> lst1 = w.CallSpecs;
                foreach (var x1 in lst1)
                {
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    %s")), indent, x1));
                }
            }
            else if (!ListModule.IsEmpty(w.Calls))
            {
                // All calls share one line. Each call is formatted in the scope of `sys` and the
                // results are joined with ` > `, so two calls `a` and `b` produce `<a'> > <b'>;`.
                lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    %s;")), indent, String.Join(" > ", ListModule.Map<string, string>(FSharpFunc<SystemDecl, FSharpSet<string>>.InvokeFast<FSharpFunc<string, string>>(formatSystemScopedRef, sys, SetModule.Empty<string>()), w.Calls))));
            }

            {
                // The capability value is printed as is, with no encoding or reference formatting.
                FSharpOption<string> capabilityOpt = w.RequiredCapability;
                if (capabilityOpt != null)
                {
                    lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    RequiredCapability = %s;")), indent, capabilityOpt.Value));
                }
            }

            // Pool entries use the same scoped-reference formatting as calls, but they are joined
            // with `", "` inside brackets, for example `CandidatePool = [p1, p2];`.
            if (!ListModule.IsEmpty(w.CandidatePool))
            {
                FSharpList<string> xs1 = w.CandidatePool;
                lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    CandidatePool = [%s];")), indent, String.Join(", ", ListModule.Map<string, string>(FSharpFunc<SystemDecl, FSharpSet<string>>.InvokeFast<FSharpFunc<string, string>>(formatSystemScopedRef, sys, SetModule.Empty<string>()), xs1))));
            }

            // When no clause produced a line, the work is written on one line ending in `;` and no
            // braces are emitted.
            if (lines.Count == 0)
            {
                sb.AppendLine(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%swork %s%s%s;")), indent, machineName, args2, doneSuffix));
            }
            else
            {
                // The block header carries the same name, dimensions and flag as the inline form,
                // ending in ` {` instead of `;`.
                sb.AppendLine(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%swork %s%s%s {")), indent, machineName, args2, doneSuffix));
                foreach (var l_4 in lines)
                {
                    sb.AppendLine(l_4);
                }

                // The closing brace uses the outer `indent`, without the extra four spaces given
                // to body lines, so it lines up with `work`.
                sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s}")).Invoke(indent));
            }

        }

        /// <summary>
        /// Forwards every argument unchanged to `dsz` and adds `bvh.ekn` as the third argument,
        /// fixing the result type to a list of `CausalLink`. `fallback` is passed through, so what
        /// is returned when there is no source context depends on `dsz`.
        /// </summary>
        internal static FSharpList<CausalLink> dta(bool hasSourceContext, SystemDecl s, FSharpRef<SdfSourceContext> sourceContext, Tuple<string, FSharpOption<string>> scopePath, FSharpList<CausalLink> fallback)
        {
            return dsz<FSharpList<CausalLink>>(hasSourceContext, s, sourceContext, bvh.ekn, scopePath, fallback);
        }

        /// <summary>
        /// Follows the same forwarding pattern as `dta`, but passes `bvi.eko` and yields a list of
        /// `MutexPair`.
        /// </summary>
        internal static FSharpList<MutexPair> dtb(bool hasSourceContext, SystemDecl s, FSharpRef<SdfSourceContext> sourceContext, Tuple<string, FSharpOption<string>> scopePath, FSharpList<MutexPair> fallback)
        {
            return dsz<FSharpList<MutexPair>>(hasSourceContext, s, sourceContext, bvi.eko, scopePath, fallback);
        }

        /// <summary>
        /// Follows the same forwarding pattern again, passing `bvj.ekp` and yielding a list of
        /// `ZoneMutexDecl`.
        /// </summary>
        internal static FSharpList<ZoneMutexDecl> dtc(bool hasSourceContext, SystemDecl s, FSharpRef<SdfSourceContext> sourceContext, Tuple<string, FSharpOption<string>> scopePath, FSharpList<ZoneMutexDecl> fallback)
        {
            return dsz<FSharpList<ZoneMutexDecl>>(hasSourceContext, s, sourceContext, bvj.ekp, scopePath, fallback);
        }
    }
}
