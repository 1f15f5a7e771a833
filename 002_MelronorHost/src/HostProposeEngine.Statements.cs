using System;
using System.Text.RegularExpressions;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProposeEngine
{
    internal sealed partial class LowerHolder
    {
        /// <summary>The same case-sensitive containment test as ContainsGoalKeyword.</summary>
        public override bool Invoke(string kw) => LowerCase.Contains(kw);
    }

    /// <summary>Splits "System.Work" into (Some system, work); a bare name gives (None, name).</summary>
    static Tuple<FSharpOption<string>, string> SplitWorkRef(string raw)
    {
        int dot = raw.IndexOf('.');
        return dot < 0 ? Tuple.Create((FSharpOption<string>)null, raw) : Tuple.Create(FSharpOption<string>.Some(raw.Substring(0, dot)), raw.Substring(raw.LastIndexOf('.') + 1));
    }

    /// <summary>
    /// The interlock guard statement ("W에 interlock expr ["reason"] 추가|삭제"): the guard is
    /// appended to (or every equal guard removed from) the interlocks of each work named W, then
    /// the document is re-validated by ApplyInterlockEdit. No work of that name is an error.
    /// </summary>
    internal static FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>> proposeGuardStatement(SdfDocument sdf, Match m, Unit unitVar)
    {
        string target = m.Groups[1].Value;
        string rawExpr = m.Groups[2].Value.Trim();
        FSharpOption<string> reason = m.Groups[3].Success ? FSharpOption<string>.Some(m.Groups[3].Value) : null;
        bool remove = m.Groups[4].Value == "삭제";
        Tuple<FSharpOption<string>, string> name = SplitWorkRef(target);
        bool found = false;
        FSharpFunc<WorkDecl, WorkDecl> edit = FuncConvert.FromFunc<WorkDecl, WorkDecl>(w =>
        {
            if (!string.Equals(w.Name, name.Item2)) return w;
            found = true;
            FSharpList<InterlockDecl> kept = ListModule.Filter(FuncConvert.FromFunc<InterlockDecl, bool>(i => !string.Equals(i.Expr, rawExpr)), w.Interlocks);
            FSharpList<InterlockDecl> next = remove ? kept : Operators.op_Append(kept, FSharpList<InterlockDecl>.Cons(new InterlockDecl(rawExpr, reason), FSharpList<InterlockDecl>.Empty));
            return new WorkDecl(w.Uid, w.Name, w.DeclarationOrder, w.Dimensions, w.InitialFinished, w.DurationMs, w.DurationRaw, w.Action, w.Sensing, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr, next, w.TokenOps, w.Calls, w.IoSpecs, w.CallSpecs, w.CallBindings, w.RequiredCapability, w.CandidatePool, w.MintedIds);
        });
        FSharpList<SystemDecl> systems = ListModule.Map(FuncConvert.FromFunc<SystemDecl, SystemDecl>(s =>
            name.Item1 != null && !string.Equals(s.Name, name.Item1.Value) ? s : new SystemDurationScaler(edit).Invoke(s)), sdf.Project.Systems);
        if (!found)
            return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_INVALID_RELATION_EDIT", "No Work named '" + target + "' for the interlock statement."));
        return ApplyInterlockEdit(sdf, target, rawExpr, remove, systems, null);
    }

    /// <summary>
    /// The relation statement ("A op B 추가|삭제" with op one of &gt;, =&gt;, |&gt;, =|&gt;, &lt;|&gt;,
    /// or "A와 B 상호배타 추가|삭제" for a mutex): the causal link A→B (or the mutex pair) is added
    /// to or removed from the flow (or system) that declares A, through SystemLinkUpdater; the
    /// edited document is rendered and re-validated. An unknown A is an error.
    /// </summary>
    internal static FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>> proposeRelationStatement(SdfDocument sdf, Match mRel, Match mMutex, Unit unitVar)
    {
        string first, second, op;
        bool remove;
        if (mRel.Success)
        {
            first = mRel.Groups[1].Value; op = mRel.Groups[2].Value; second = mRel.Groups[3].Value; remove = mRel.Groups[4].Value == "삭제";
        }
        else
        {
            first = mMutex.Groups[1].Value; second = mMutex.Groups[2].Value; op = "<|>"; remove = mMutex.Groups[3].Value == "삭제";
        }
        Tuple<FSharpOption<string>, string> a = SplitWorkRef(first);
        Tuple<FSharpOption<string>, string> b = SplitWorkRef(second);
        string sys = null;
        FSharpOption<string> flow = null;
        foreach (SystemDecl s in sdf.Project.Systems)
        {
            if (sys != null || (a.Item1 != null && !string.Equals(s.Name, a.Item1.Value))) continue;
            if (ListModule.Exists(FuncConvert.FromFunc<WorkDecl, bool>(w => string.Equals(w.Name, a.Item2)), s.Works))
                sys = s.Name;
            else
                foreach (FlowDecl f in s.Flows)
                    if (sys == null && ListModule.Exists(FuncConvert.FromFunc<WorkDecl, bool>(w => string.Equals(w.Name, a.Item2)), f.Works))
                    {
                        sys = s.Name;
                        flow = FSharpOption<string>.Some(f.Name);
                    }
        }
        if (sys == null)
            return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_INVALID_RELATION_EDIT", "No Work named '" + first + "' for the relation statement."));
        var existed = new FSharpRef<bool>(false);
        FSharpList<SystemDecl> systems = ListModule.Map<SystemDecl, SystemDecl>(new SystemLinkUpdater(new FSharpRef<string>(op), new FSharpRef<bool>(remove), sys, flow, b.Item2, a.Item2, existed), sdf.Project.Systems);
        var nextSdf = new SdfDocument(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion, new ProjectDecl(sdf.Project.Uid, sdf.Project.Name, sdf.Project.ActiveSystems, sdf.Project.Products, systems), sdf.Minted4IdRegistry);
        try
        {
            Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = CoreEngine.parseAndAnalyzeDs2(CoreEngine.sdfToDs2Text(nextSdf));
            FSharpList<Diagnostic> invalid = ListModule.Filter<Diagnostic>(DiagnosticFilter.Instance, parsed.Item2);
            if (invalid.TailOrNull != null)
                return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_INVALID_RELATION_EDIT", StringModule.Concat("; ", ListModule.Map<Diagnostic, string>(DiagnosticCodeMessageFormatter.Instance, invalid))));
            return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewOk(FSharpOption<Tuple<SdfDocument, string>>.Some(Tuple.Create(parsed.Item1, first + " " + op + " " + second + " " + (remove ? "삭제" : "추가"))));
        }
        catch (Ds2StaticValidationException ds)
        {
            return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_INVALID_RELATION_EDIT", StringModule.Concat("; ", ListModule.Map<Diagnostic, string>(DiagnosticTextFormatter.Instance, ds.diagnostics))));
        }
        catch (Ds2SyntaxException se)
        {
            return FSharpResult<FSharpOption<Tuple<SdfDocument, string>>, Tuple<string, string>>.NewError(Tuple.Create(se.code, se.message));
        }
    }
}
