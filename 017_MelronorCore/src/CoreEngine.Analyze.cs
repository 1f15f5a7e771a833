using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    // The semantic analysis pass of the DS2 compile job: it sets up the state the check pieces
    // share (diags, msgIsDuplicate, declarationKeywords, ctxOpt) and runs them over the parsed
    // document in declaration order: project 'active' systems, then per system its APIs, its
    // scopes (system level, then each flow: link/mutex/zone references, one-shot hint) and the
    // I/O specs of its works. parseAndAnalyzeDs2 appends the result to the syntax diagnostics.
    public static partial class CoreEngine
    {
        /// The keywords that stand before a declared name; addDiag places a diagnostic on the name
        /// token after one of them first.
        internal static readonly FSharpSet<string> analysisDeclarationKeywords = SetModule.OfArray(new[]
        {
            "project", "system", "flow", "work", "api", "variable", "observe", "product", "active",
            "bool", "int32", "float32", "string",
        });

        internal static FSharpList<Diagnostic> analyzeSdf(SdfDocument sdf, FSharpOption<SdfSourceContext> sourceContext)
        {
            var diags = new List<Diagnostic>();
            var msgIsDuplicate = new FSharpRef<bool>(false);
            FSharpSet<string> declarationKeywords = analysisDeclarationKeywords;
            var ctxOpt = new FSharpRef<FSharpOption<SdfSourceContext>>(sourceContext);
            SdfSourceContext ctx = sourceContext?.Value;
            ProjectDecl project = sdf.Project;
            string pName = project.Name;
            bool isV2 = string.Equals(sdf.LanguageVersion, "ds2/v2");
            // After a recovered syntax error, reports on invalid placeholder text are dropped.
            bool hasRecoverySyntaxError = ctx != null && ListModule.Exists(IsErrorDiagnostic.Instance, ctx.SyntaxDiagnostics);
            string[] rawLines = (ctx?.RawSource ?? "").Replace("\r\n", "\n").Split('\n');
            FSharpSet<string> allSystemNames = SetModule.OfSeq(project.Systems.Select(s => s.Name));
            var channelBindings = new Dictionary<string, Tuple<string, string, string>>();
            var reportedUnparamArrayAddrs = new HashSet<string>();

            if (isV2)
            {
                if (ctx != null)
                    checkSystemHeaderModifiers(diags, pName, hasRecoverySyntaxError, rawLines, allSystemNames, sourceContext, null);
                else
                    checkProjectActiveSystems(sdf, diags, pName, hasRecoverySyntaxError, msgIsDuplicate, declarationKeywords, allSystemNames, ctxOpt, null);
            }

            foreach (var (system, systemIndex) in project.Systems.Select((s, i) => (s, i)))
            {
                string sysPath = pName + "." + system.Name;
                foreach (var (variable, variableIndex) in system.Variables.Select((v, i) => (v, i)))
                {
                    addUnparameterizedFixedAddressArrayDiagIfNeeded(diags, msgIsDuplicate, declarationKeywords, reportedUnparamArrayAddrs, ctxOpt, system, sysPath + "." + variable.Name, variable.AddressOpt);
                    // ds2/v2 binds a passive device system's I/O in the active system's call block (DS2-E026).
                    if (isV2 && system.Kind.Equals(SystemKind.PassiveSystem) && variable.AddressOpt != null)
                        dol(diags, msgIsDuplicate, declarationKeywords, null, ctxOpt, dof(null, ctxOpt, system.Name, variable.Name), "address", 0, sysPath + "." + variable.Name, variable.AddressOpt.Value, $"Passive system '{system.Name}' declares the hardware address '{variable.AddressOpt.Value}' in variable '{variable.Name}'");
                    // The initial value within its declared bounds, an int32 within the int32 range.
                    var init = variable.InitialValueOpt == null ? null : decodeVariableInitializer(variable.InitialValueOpt.Value);
                    if (init == null)
                        continue;
                    var int32Range = string.Equals(variable.TypeName, "int32") ? new[] { Tuple.Create("min", "-2147483648"), Tuple.Create("max", "2147483647") } : new Tuple<string, string>[0];
                    Tuple<string, string> bound = init.Value.Item3.Concat(int32Range).FirstOrDefault(violatesBound(init.Value.Item2));
                    if (bound != null)
                        addVariableDiagnostic(diags, systemIndex, system, variableIndex, sysPath + "." + variable.Name, ctxOpt,
                            int32Range.Contains(bound) ? $"Variable '{variable.Name}' initial value '{init.Value.Item2}' is outside the int32 range -2147483648..2147483647" : $"Variable '{variable.Name}' initial value '{init.Value.Item2}' violates '{bound.Item1} {bound.Item2}'",
                            defaultFixHintFor("DS2-E009"));
                }
                analyzeApis(diags, hasRecoverySyntaxError, msgIsDuplicate, declarationKeywords, rawLines, ctxOpt, project, system, sysPath);

                // The system level first, then each flow in declaration order.
                var scopes = new List<Tuple<FSharpOption<FlowDecl>, FSharpOption<int>, FSharpList<WorkDecl>, FSharpList<CausalLink>, FSharpList<MutexPair>, FSharpList<ZoneMutexDecl>>>
                {
                    Tuple.Create((FSharpOption<FlowDecl>)null, (FSharpOption<int>)null, system.Works, system.Links, system.Mutexes, system.ZoneMutexes),
                };
                foreach (var (flow, flowIndex) in system.Flows.Select((f, i) => (f, i)))
                    scopes.Add(Tuple.Create(FSharpOption<FlowDecl>.Some(flow), FSharpOption<int>.Some(flowIndex), flow.Works, flow.Links, flow.Mutexes, flow.ZoneMutexes));

                foreach (var scope in scopes)
                {
                    FSharpOption<FlowDecl> flow = scope.Item1;
                    string scopePath = flow != null ? sysPath + "." + flow.Value.Name : sysPath;
                    if (ctx != null)
                        dpk(sdf, diags, msgIsDuplicate, declarationKeywords, ctx, system, sysPath, ctxOpt, flow, scope.Item3, scope.Item4, scope.Item5, scope.Item6);
                    if (flow != null)
                        drx(diags, msgIsDuplicate, declarationKeywords, system, ctxOpt, scopePath, flow.Value.Name, FSharpOption<string>.Some(flow.Value.Name), scope.Item3, scope.Item4);
                    foreach (WorkDecl work in scope.Item3)
                        analyzeWorkIo(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, channelBindings, reportedUnparamArrayAddrs, system, systemIndex, scope.Item2, scopePath + "." + work.Name, work);
                    // The calls of the works as lowered (array works by their instances) resolve
                    // as the IR lowering resolves them; a refused call is a diagnostic here, e.g.
                    // 'Cyl.Push' on a 'system Cyl[2]' (CALL-E422_UNSUPPORTED from dbs).
                    FSharpList<WorkDecl> unrolled = flow != null ? flow.Value.UnrolledWorks : system.UnrolledWorks;
                    foreach (WorkDecl work in ctx == null || hasRecoverySyntaxError ? FSharpList<WorkDecl>.Empty : unrolled.IsEmpty ? scope.Item3 : unrolled)
                        foreach (CallBindingDecl cb in work.CallBindings)
                        {
                            var resolved = resolveWorkCallReference(sdf, system.Name, flow == null ? null : FSharpOption<string>.Some(flow.Value.Name), work.Uid, cb.CallIndex, cb.TargetRef);
                            if (resolved.IsError)
                                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, resolved.ErrorValue.Item1, null, "error", scopePath + "." + work.Name, cb.TargetRef, resolved.ErrorValue.Item2, defaultFixHintFor(resolved.ErrorValue.Item1));
                        }
                }
            }
            if (ctx != null)
                foreach (StandaloneReference reference in ctx.StandaloneReferences)
                    diags.AddRange(dbo(project, reference, null));
            return SeqModule.ToList(diags);
        }

        /// The API declarations of one system: an alias target must end in a work without a
        /// cycle (DS2-E010), and a work target must resolve in this system (DS2-E005/E008).
        internal static void analyzeApis(List<Diagnostic> diags, bool hasRecoverySyntaxError, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string[] rawLines, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, ProjectDecl project, SystemDecl system, string sysPath)
        {
            SdfSourceContext ctx = ctxOpt.contents?.Value;
            foreach (ApiDecl api in system.Apis)
            {
                string path = sysPath + "." + api.Name;
                FSharpOption<ApiDeclarationOrigin> apiOrigin = ctx == null ? null
                    : ListModule.TryFind(FSharpFunc<ApiDeclarationOrigin, bool>.FromConverter(o => string.Equals(o.Owner.Item1, system.Name) && ReferenceEquals(o.Declaration, api)), ctx.ApiDeclarationOrigins)
                      ?? ListModule.TryFind(FSharpFunc<ApiDeclarationOrigin, bool>.FromConverter(o => string.Equals(o.Owner.Item1, system.Name) && o.Declaration.Equals(api)), ctx.ApiDeclarationOrigins);
                var references = new List<Tuple<ApiReferenceRole, string>>();
                if (api.ShortcutRef != null)
                    references.Add(Tuple.Create(ApiReferenceRole.ApiShortcutRole, api.ShortcutRef.Value));
                if (api.CommandRef != null)
                    references.Add(Tuple.Create(ApiReferenceRole.ApiCommandRole, api.CommandRef.Value));
                foreach (var reference in references)
                {
                    FSharpOption<Tuple<string, string>> error;
                    if (ctx != null && dpl(ctx, system, reference.Item2) != null)
                        error = checkApiAliasChain(ctx, system, SetModule.Singleton(api.Name), dpl(ctx, system, reference.Item2).Value);
                    else
                        error = tryAuthoredWorkReferenceError(project, system, null, "API", false, SetModule.Empty<string>(), reference.Item2, reference.Item2);
                    if (error != null)
                        reportApiReferenceError(diags, hasRecoverySyntaxError, msgIsDuplicate, declarationKeywords, rawLines, system, api, path, apiOrigin, ctxOpt, reference.Item1, error.Value.Item1, reference.Item2, error.Value.Item2);
                }
            }
        }

        /// The I/O specs of one work: outputs (type and literals of active/release/safe values),
        /// inputs (ordering, literal types, duplicate set members, literal collections).
        internal static void analyzeWorkIo(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, Dictionary<string, Tuple<string, string, string>> channelBindings, HashSet<string> reportedUnparamArrayAddrs, SystemDecl system, int systemIndex, FSharpOption<int> flowIndex, string workPath, WorkDecl work)
        {
            var owner = FSharpOption<IoAddressOwner>.Some(IoAddressOwner.NewWorkIoAddress(systemIndex, flowIndex, work.DeclarationOrder));
            FSharpList<string> boundNames = ListModule.Map(FSharpFunc<DimensionDecl, string>.FromConverter(d => d.VarName), work.Dimensions);
            int outputOrdinal = 0;
            var inputs = new List<AstInputSpec>();
            // ds2/v2 binds a passive device system's I/O in the active system's call block (DS2-E026).
            bool passiveV2 = string.Equals(sdf.LanguageVersion, "ds2/v2") && system.Kind.Equals(SystemKind.PassiveSystem);
            void refuseAddress(string dir, int ordinal, FSharpOption<string> channelOpt)
            {
                if (passiveV2 && channelOpt != null)
                    dol(diags, msgIsDuplicate, declarationKeywords, null, ctxOpt, owner, dir, ordinal, workPath, channelOpt.Value, $"Passive system '{system.Name}' declares the hardware address '{channelOpt.Value}' in work '{work.Name}'");
            }
            foreach (string spec in work.IoSpecs)
            {
                FSharpOption<AstOutputSpec> outp = StructuredIoSpec.tryParseOutput(spec);
                if (outp != null)
                {
                    registerWorkChannel(diags, msgIsDuplicate, declarationKeywords, ctxOpt, channelBindings, reportedUnparamArrayAddrs, system, workPath, "output", outp.Value.DataType, outp.Value.ChannelOpt);
                    refuseAddress("output", outputOrdinal, outp.Value.ChannelOpt);
                    drr(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, workPath, work.Name, systemIndex, flowIndex, boundNames, owner, outputOrdinal, outp.Value);
                    outputOrdinal++;
                    continue;
                }
                FSharpOption<AstInputSpec> inp = StructuredIoSpec.tryParseInput(spec);
                if (inp != null)
                {
                    registerWorkChannel(diags, msgIsDuplicate, declarationKeywords, ctxOpt, channelBindings, reportedUnparamArrayAddrs, system, workPath, "input", inp.Value.DataType, inp.Value.ChannelOpt);
                    refuseAddress("input", inputs.Count, inp.Value.ChannelOpt);
                    requireInputAllowsOrdering(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, workPath, inp.Value);
                    inputs.Add(inp.Value);
                }
            }
            addDuplicateLiteralDiagIfNeeded(diags, msgIsDuplicate, declarationKeywords, ctxOpt, workPath, SeqModule.ToList(inputs));
            checkInputCollectionLiterals(diags, null, ctxOpt, owner, workPath, work.IoSpecs);
        }

        /// An I/O line's channel: its direction and scalar type against the project's other
        /// declarations of it (DS2-E020), no fixed address in an arrayed system (DS2-E013).
        internal static void registerWorkChannel(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, Dictionary<string, Tuple<string, string, string>> channelBindings, HashSet<string> reportedUnparamArrayAddrs, SystemDecl system, string workPath, string dir, string dataType, FSharpOption<string> channelOpt)
        {
            if (channelOpt == null)
                return;
            channelKeyAndRegister(diags, msgIsDuplicate, declarationKeywords, channelBindings, ctxOpt, "", workPath, dir, dataType, channelOpt.Value);
            addUnparameterizedFixedAddressArrayDiagIfNeeded(diags, msgIsDuplicate, declarationKeywords, reportedUnparamArrayAddrs, ctxOpt, system, workPath, channelOpt);
        }

        /// The works a clause's names resolve to (dpe), each with the selectors written on it.
        internal static FSharpList<Tuple<WorkDecl, FSharpOption<FSharpList<string>>>> resolveClauseWorks(FSharpOption<ProjectDecl> projectOpt, SystemDecl system, FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, FSharpList<string> names)
        {
            return ListModule.Choose(FSharpFunc<string, FSharpOption<Tuple<WorkDecl, FSharpOption<FSharpList<string>>>>>.FromConverter(name =>
            {
                FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> parts = authoredReferenceParts(name);
                return parts.IsEmpty || ListModule.Exists(nt.dzz, parts) ? null : dpe(projectOpt, system, flow, works, parts, null);
            }), names);
        }

        /// The index names a clause binds: the dimension names of the works its names resolve
        /// to, so 'A[i] => B[i]' may use the 'i' that A or B declares.
        internal static FSharpSet<string> dpg(FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, FSharpOption<ProjectDecl> projectOpt, SystemDecl system, FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, FSharpList<string> localNames)
        {
            return SetModule.OfSeq(resolveClauseWorks(projectOpt, system, flow, works, localNames)
                .SelectMany(r => r.Item1.Dimensions.Select(d => d.VarName))
                .Where(n => !string.IsNullOrEmpty(n)));
        }

        /// A clause as a whole: one index name written at axes of different sizes cannot bind
        /// the members together (DS2-E013).
        internal static void dpi(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string path, FSharpOption<ProjectDecl> projectOpt, SystemDecl system, FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, string kind, FSharpList<string> names)
        {
            var sizes = new Dictionary<string, SortedSet<int>>(StringComparer.Ordinal);
            foreach (var resolved in resolveClauseWorks(projectOpt, system, flow, works, names))
            {
                if (resolved.Item2 == null || resolved.Item2.Value.Length != resolved.Item1.Dimensions.Length)
                    continue;
                foreach (var (selector, dim) in resolved.Item2.Value.Zip(resolved.Item1.Dimensions))
                {
                    if (!GuardExpressions.isValidUnquotedIdent(selector))
                        continue;
                    if (!sizes.TryGetValue(selector, out SortedSet<int> seen))
                        sizes[selector] = seen = new SortedSet<int>();
                    seen.Add(dim.Size);
                }
            }
            foreach (var entry in sizes.Where(e => e.Value.Count > 1))
            {
                string message = $"Index '{entry.Key}' binds axes of different sizes ({string.Join(", ", entry.Value)}) in {kind}";
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E013", null, "error", path, entry.Key, message, defaultFixHintFor("DS2-E013"));
            }
        }

        /// The source text under a one-line span (1-based columns, end exclusive); the fallback
        /// when the span crosses lines or leaves the line.
        internal static string sourceTextAt(string[] rawLines, int line, int column, int endLine, int endColumn, string fallback)
        {
            string text = sourceLineAt(rawLines, line);
            if (line != endLine || column < 1 || endColumn < column || endColumn - 1 > text.Length)
                return fallback;
            return text.Substring(column - 1, endColumn - column);
        }

        /// A channel binding is keyed by its address domain and channel text.
        internal static string channelBindingKey(string addrDomain, string ch) => addrDomain + "|" + ch;

        /// The type of a guard reference in a system, optional flow and bound index names.
        internal static FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> expressionResolve(ProjectDecl project, int systemIndex, FSharpOption<int> flowIndex, FSharpList<string> boundNames, GuardExpressions.Reference reference)
        {
            return expressionResolveWithOptions(false, false, project, systemIndex, flowIndex, boundNames, reference);
        }

        /// As expressionResolve, with observes typed by their observed values.
        internal static FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> expressionResolveWithObserveTypes(bool allowBareLocalVariable, ProjectDecl project, int systemIndex, FSharpOption<int> flowIndex, FSharpList<string> boundNames, GuardExpressions.Reference reference)
        {
            return expressionResolveWithOptions(allowBareLocalVariable, true, project, systemIndex, flowIndex, boundNames, reference);
        }

        /// A duration as the DurationLit the parser reads back (milliseconds).
        internal static string formatDurationMs(int ms) => ms.ToString(System.Globalization.CultureInfo.InvariantCulture) + "ms";

        /// The declared (source) value of a scope from the source context; the fallback when the
        /// document has no source context or the scope is not recorded there.
        internal static T dsz<T>(bool hasSourceContext, SystemDecl s, FSharpRef<SdfSourceContext> sourceContext, FSharpFunc<SdfSourceContext, FSharpMap<Tuple<string, FSharpOption<string>>, T>> select, Tuple<string, FSharpOption<string>> scopePath, T fallback)
        {
            if (!hasSourceContext || sourceContext.contents == null)
                return fallback;
            FSharpOption<T> found = MapModule.TryFind(scopePath, select.Invoke(sourceContext.contents));
            return found != null ? found.Value : fallback;
        }

        /// The literal 'text' on a source line nearest to a 1-based column: (0-based column, text).
        internal static FSharpOption<Tuple<int, string>> initializerNear(string lineText, int column, string text)
        {
            if (string.IsNullOrEmpty(lineText) || string.IsNullOrEmpty(text))
                return null;
            int best = -1;
            for (int at = lineText.IndexOf(text, StringComparison.Ordinal); at >= 0; at = lineText.IndexOf(text, at + 1, StringComparison.Ordinal))
                if (best < 0 || Math.Abs(at - (column - 1)) < Math.Abs(best - (column - 1)))
                    best = at;
            return best < 0 ? null : FSharpOption<Tuple<int, string>>.Some(Tuple.Create(best, text));
        }

        /// An API whose command (or shortcut) target names a work of this flow.
        [Serializable]
        internal sealed class ApiTargetsFlow : FSharpFunc<ApiDecl, bool>
        {
            public FSharpOption<string> flowNameOpt;
            public FSharpList<WorkDecl> works;

            internal ApiTargetsFlow(FSharpOption<string> flowNameOpt, FSharpList<WorkDecl> works)
            {
                this.flowNameOpt = flowNameOpt;
                this.works = works;
            }

            public override bool Invoke(ApiDecl api)
            {
                FSharpOption<string> target = api.CommandRef ?? api.ShortcutRef;
                if (target == null)
                    return false;
                var parts = authoredReferenceParts(target.Value).Select(p => p.Item1).ToArray();
                string work = parts[parts.Length - 1];
                bool inFlow = flowNameOpt == null || parts.Length < 2 || string.Equals(parts[parts.Length - 2], flowNameOpt.Value);
                return inFlow && works.Any(w => string.Equals(w.Name, work));
            }
        }

        /// The mutex pair of two works, in either order.
        [Serializable]
        internal sealed class MutexPairOf : FSharpFunc<MutexPair, bool>
        {
            public string wA;
            public string wB;

            internal MutexPairOf(string wA, string wB)
            {
                this.wA = wA;
                this.wB = wB;
            }

            public override bool Invoke(MutexPair p) =>
                (string.Equals(p.Left, wA) && string.Equals(p.Right, wB)) || (string.Equals(p.Left, wB) && string.Equals(p.Right, wA));
        }

        /// Types an unsigned number token: digits give int32, digits.digits give float32.
        internal static FSharpOption<Tuple<string, string>> dow(Tok tok)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(tok.dup, "^[0-9]+$"))
                return FSharpOption<Tuple<string, string>>.Some(Tuple.Create("int32", tok.dup));
            if (System.Text.RegularExpressions.Regex.IsMatch(tok.dup, "^[0-9]+\\.[0-9]+$"))
                return FSharpOption<Tuple<string, string>>.Some(Tuple.Create("float32", tok.dup));
            return null;
        }

        /// Types an output literal as written (true/false, "text", [+-]number): (type, text).
        internal static FSharpOption<Tuple<string, string>> doz(string rawLit)
        {
            return doy(tokenizeInternal((rawLit ?? "").Trim(), true, new List<Diagnostic>()), null);
        }

        /// The segments of an authored reference with their selectors, e.g. 'S.F[1, i].W' gives
        /// [S; F [1; i]; W]; a quoted name is one segment. Text that is no segment chain gives the
        /// single segment "_invalid_".
        internal static FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> authoredReferenceParts(string origin)
        {
            Tok[] toks = tokenizeInternal(origin ?? "", true, new List<Diagnostic>());
            FSharpOption<FSharpList<Tuple<Tok, FSharpList<Tok>>>> segments = toks.Length == 0 ? null : parseIndexedSegments(toks, null);
            if (segments == null)
                return FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>>.Cons(Tuple.Create("_invalid_", (FSharpOption<FSharpList<string>>)null), FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>>.Empty);
            return ListModule.Map(FSharpFunc<Tuple<Tok, FSharpList<Tok>>, Tuple<string, FSharpOption<FSharpList<string>>>>.FromConverter(seg =>
                Tuple.Create(observeSegmentName(seg.Item1), seg.Item2.IsEmpty ? null : FSharpOption<FSharpList<string>>.Some(ListModule.Map(FSharpFunc<Tok, string>.FromConverter(t => t.dup), seg.Item2)))), segments.Value);
        }

        /// Finds the recorded source of an API reference by its role and text.
        [Serializable]
        internal sealed class ReferenceOriginMatches : FSharpFunc<ApiReferenceOrigin, bool>
        {
            public ApiReferenceRole role;
            public string reference;

            internal ReferenceOriginMatches(ApiReferenceRole role, string reference)
            {
                this.role = role;
                this.reference = reference;
            }

            public override bool Invoke(ApiReferenceOrigin origin) => origin.Role.Equals(role) && string.Equals(origin.Reference, reference);
        }
    }
}
