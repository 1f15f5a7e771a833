using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    using static GuardExpressions;

    // Call-reference rvelteria (dbv) and the closures CoreEngine.7-11 name that no file held under
    // any name.
    public static partial class CoreEngine
    {
        /// <summary>
        /// Resolves a call reference seen from callerSystem (and callerFlow) to one work: an API of
        /// the caller's or a qualified system (followed through its command/shortcut target, giving
        /// the API name and its observe reference as Item4/Item5), a Flow.Work path, or a bare work
        /// name. Every (system, coordinates, reference) already followed is kept in visited, so an
        /// alias chain that comes back is reported instead of looping.
        /// </summary>
        internal static FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
            dbv(SdfDocument sdf, FSharpRef<SdfSourceContext> ctx, string callerSystem, FSharpList<int> sysCoords, FSharpOption<string> callerFlow, bool apiCommand, string raw, FSharpMap<string, int> bindings, FSharpSet<Tuple<string, FSharpList<int>, string>> visited)
        {
            Tuple<string, FSharpList<int>, string> key = new Tuple<string, FSharpList<int>, string>(callerSystem, sysCoords, raw);
            if (SetModule.Contains(key, visited))
                return ResolveError("DS2-E010", string.Concat("Cyclic API alias declaration: ", raw), false);
            FSharpOption<SystemDecl> ownerOpt = ListModule.TryFind(new SystemHasName(callerSystem), sdf.Project.Systems);
            if (ownerOpt == null)
                return ResolveError("DS2-E005", string.Concat("Undefined caller system '", callerSystem, "'"), false);
            SystemDecl owner = ownerOpt.Value;
            FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>> partsResult = dbr(ctx, callerSystem, callerFlow, raw, bindings);
            if (partsResult.IsError)
                return ResolveError(partsResult.ErrorValue.Item1, partsResult.ErrorValue.Item2, partsResult.ErrorValue.Item3);
            FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>> parts = partsResult.ResultValue;
            if (parts.IsEmpty)
                return ResolveError("DS2-E005", string.Concat("Undefined call target '", raw, "'"), false);

            // A leading segment naming another system (with more segments after it) qualifies the
            // rest; dbu decides between it and a local flow of the same name.
            SystemDecl system = owner;
            FSharpList<int> coords = sysCoords;
            FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>> rest = parts;
            FSharpOption<SystemDecl> qualifier = parts.Tail.IsEmpty ? null : ListModule.TryFind(new SystemHasName(parts.Head.Item1), sdf.Project.Systems);
            if (qualifier != null)
            {
                bool localFlowMatch = ListModule.Exists(new FlowHasName(parts.Head.Item1), owner.Flows);
                var qualified = dbu(callerSystem, sysCoords, raw, parts, owner, localFlowMatch, qualifier.Value, null);
                if (qualified.IsError)
                    return ResolveError(qualified.ErrorValue.Item1, qualified.ErrorValue.Item2, qualified.ErrorValue.Item3);
                system = qualified.ResultValue.Item1;
                coords = qualified.ResultValue.Item2;
                rest = qualified.ResultValue.Item3;
            }
            else if (owner.Dimensions.IsEmpty == false && string.Equals(parts.Head.Item1, owner.Name) && !parts.Tail.IsEmpty)
            {
                rest = parts.Tail;
            }

            if (rest.IsEmpty)
                return ResolveError("DS2-E005", string.Concat("Undefined call target '", raw, "'"), false);
            bool ownScope = string.Equals(system.Name, owner.Name);
            if (rest.Tail.IsEmpty)
            {
                string name = rest.Head.Item1;
                FSharpOption<FSharpList<int>> selected = rest.Head.Item2;
                FSharpList<ApiDecl> apis = selected == null && apiCommand ? ListModule.Filter(new ApiNameEquals(name), system.Apis) : FSharpList<ApiDecl>.Empty;
                if (!apis.IsEmpty)
                {
                    if (!apis.Tail.IsEmpty)
                        return ResolveError("DS2-E010", string.Concat("Ambiguous API reference '", raw, "'"), false);
                    ApiDecl api = apis.Head;
                    FSharpOption<string> target = api.CommandRef != null ? api.CommandRef : api.ShortcutRef;
                    if (target == null)
                        return ResolveError("DS2-E010", string.Concat("API '", api.Name, "' names no target work"), false);
                    // The API target is read inside its own system with that system's coordinates.
                    var viaApi = dbv(sdf, ctx, system.Name, coords, null, true, target.Value, dbq(ctx, system.Name, coords), visited.Add(key));
                    if (viaApi.IsError)
                        return viaApi;
                    var found = viaApi.ResultValue;
                    return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
                        .NewOk(new(found.Item1, found.Item2, found.Item3, FSharpOption<string>.Some(api.Name), api.StatusExprOpt, found.Item6));
                }
                // A bare work name is looked up in the caller's flow when the scope is the caller's
                // own; otherwise in the system's works and every flow's works.
                FSharpList<Tuple<FSharpOption<FlowDecl>, WorkDecl>> candidates = FSharpList<Tuple<FSharpOption<FlowDecl>, WorkDecl>>.Empty;
                FSharpOption<FlowDecl> ownFlow = ownScope && callerFlow != null ? ListModule.TryFind(new FlowHasName(callerFlow.Value), system.Flows) : null;
                if (ownFlow != null)
                    candidates = WorksNamed(ownFlow, ownFlow.Value.Works, name);
                if (candidates.IsEmpty)
                {
                    candidates = WorksNamed(null, system.Works, name);
                    foreach (FlowDecl flow in system.Flows)
                        candidates = ListModule.Append(candidates, WorksNamed(FSharpOption<FlowDecl>.Some(flow), flow.Works, name));
                }
                return ResolvedWork(system, candidates, selected, raw);
            }
            if (rest.Tail.Tail.IsEmpty && rest.Head.Item2 == null)
            {
                FSharpOption<FlowDecl> flowOpt = ListModule.TryFind(new FlowHasName(rest.Head.Item1), system.Flows);
                if (flowOpt == null)
                    return ResolveError("DS2-E005", string.Concat("Undefined flow in call target '", raw, "'"), false);
                Tuple<string, FSharpOption<FSharpList<int>>> work = rest.Tail.Head;
                return ResolvedWork(system, WorksNamed(flowOpt, flowOpt.Value.Works, work.Item1), work.Item2, raw);
            }
            return ResolveError("DS2-E005", string.Concat("Undefined call target '", raw, "'"), false);
        }

        internal static FSharpList<Tuple<FSharpOption<FlowDecl>, WorkDecl>> WorksNamed(FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, string name)
        {
            return ListModule.Map(FuncConvert.FromFunc<WorkDecl, Tuple<FSharpOption<FlowDecl>, WorkDecl>>(w => new Tuple<FSharpOption<FlowDecl>, WorkDecl>(flow, w)), ListModule.Filter(new WorkNamed(name), works));
        }

        /// <summary>Exactly one candidate resolves; its selector is checked against its dimensions.</summary>
        internal static FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
            ResolvedWork(SystemDecl system, FSharpList<Tuple<FSharpOption<FlowDecl>, WorkDecl>> candidates, FSharpOption<FSharpList<int>> selected, string raw)
        {
            if (candidates.IsEmpty)
                return ResolveError("DS2-E005", string.Concat("Undefined call target '", raw, "'"), false);
            if (!candidates.Tail.IsEmpty)
                return ResolveError("DS2-E010", string.Concat("Ambiguous reference '", raw, "': matches more than one work; use an explicit Flow.Work path"), false);
            WorkDecl work = candidates.Head.Item2;
            FSharpResult<FSharpList<int>, Tuple<string, string, bool>> checkedCoords = dbs(work.Name, ListModule.Map(nv.eaa, work.Dimensions), selected, FSharpList<int>.Empty);
            if (checkedCoords.IsError)
                return ResolveError(checkedCoords.ErrorValue.Item1, checkedCoords.ErrorValue.Item2, checkedCoords.ErrorValue.Item3);
            return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
                .NewOk(new(system, candidates.Head.Item1, work, null, null, FSharpList<string>.Empty));
        }

        internal static FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
            ResolveError(string code, string message, bool unsupported)
        {
            return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
                .NewError(new Tuple<string, string, bool>(code, message, unsupported));
        }

        /// <summary>
        /// The token span [start, end) of the declaration that path names inside range: a
        /// declaration keyword followed by the path's first name, through its ';' or closing '}';
        /// further names are looked for inside its braces.
        /// </summary>
        internal static FSharpOption<Tuple<int, int>> dny(FSharpSet<string> declarationKeywords, Tok[] tokens, Tuple<int, int> range, FSharpList<string> path)
        {
            if (path.IsEmpty)
                return null;
            int end = Math.Min(range.Item2, tokens.Length);
            for (int i = Math.Max(range.Item1, 0); i + 1 < end; i++)
            {
                Tok nameTok = tokens[i + 1];
                string name = string.Equals(nameTok.Kind, "STR") ? nameTok.Val.Trim('"') : nameTok.Val;
                if (!SetModule.Contains(tokens[i].Val, declarationKeywords) || !string.Equals(name, path.Head))
                    continue;
                int depth = 0;
                int bodyStart = -1;
                int close = end - 1;
                for (int j = i + 2; j < end; j++)
                {
                    string v = tokens[j].Val;
                    if (string.Equals(v, "{"))
                    {
                        depth++;
                        if (depth == 1)
                            bodyStart = j + 1;
                    }
                    else if (string.Equals(v, "}") && --depth <= 0)
                    {
                        close = j;
                        break;
                    }
                    else if (string.Equals(v, ";") && depth == 0)
                    {
                        close = j;
                        break;
                    }
                }
                if (path.Tail.IsEmpty)
                    return FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(i, close + 1));
                if (bodyStart >= 0)
                {
                    FSharpOption<Tuple<int, int>> inner = dny(declarationKeywords, tokens, new Tuple<int, int>(bodyStart, close), path.Tail);
                    if (inner != null)
                        return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// The works an API of s named r stands for: its command (or shortcut) target, followed
        /// through further API aliases of s; a name met twice ends the chain with nothing.
        /// </summary>
        internal static FSharpList<Tuple<FSharpOption<string>, string>> resolveLocalApiWorks(SystemDecl s, string r, FSharpSet<string> seen)
        {
            FSharpList<ApiDecl> apis = ListModule.Filter(new ApiNameEquals(r), s.Apis);
            if (SetModule.Contains(r, seen) || apis.IsEmpty || !apis.Tail.IsEmpty)
                return FSharpList<Tuple<FSharpOption<string>, string>>.Empty;
            FSharpOption<string> target = apis.Head.CommandRef != null ? apis.Head.CommandRef : apis.Head.ShortcutRef;
            if (target == null)
                return FSharpList<Tuple<FSharpOption<string>, string>>.Empty;
            FSharpList<Tuple<FSharpOption<string>, string>> viaAlias = resolveLocalApiWorks(s, target.Value, seen.Add(r));
            return viaAlias.IsEmpty ? resolveWorkRefs(s, null, s.Works, target.Value) : viaAlias;
        }

        /// <summary>A reference no scope resolves: an Unresolved problem at its token.</summary>
        internal static FSharpResult<ScalarType, Problem> dcb(Reference reference, Unit unitVar)
        {
            return FSharpResult<ScalarType, Problem>.NewError(new Problem(ProblemKind.Unresolved, reference.Token, string.Concat("Undefined reference '", referenceText(reference), "'")));
        }

        /// <summary>
        /// The source tree of an expression: status OK with its nodes (see projectExpressionNode)
        /// and the root id, or PARSE_ERROR with the problem and no nodes.
        /// </summary>
        internal static JsonObject dcu(string languageVersion, string expression, bool supportedExpression, Unit unitVar)
        {
            FSharpResult<Parsed, Problem> parsed = GuardExpressions.parse(supportedExpression, expression);
            if (parsed.IsError)
            {
                Diagnostic d = expressionDiagnosticFor(languageVersion, "expression", parsed.ErrorValue);
                return jsonObject(ListModule.OfArray(new[] {
                    new Tuple<string, JsonNode>("status", JsonValue.Create("PARSE_ERROR")),
                    new Tuple<string, JsonNode>("code", JsonValue.Create(d.Code)),
                    new Tuple<string, JsonNode>("message", JsonValue.Create(d.Message)),
                    new Tuple<string, JsonNode>("nodes", new JsonArray()) }));
            }
            List<JsonNode> nodes = new List<JsonNode>();
            Tuple<string, Tuple<int, int, int, int>> root = projectExpressionNode(nodes, new FSharpRef<int>(0), parsed.ResultValue.Expression);
            return jsonObject(ListModule.OfArray(new[] {
                new Tuple<string, JsonNode>("status", JsonValue.Create("OK")),
                new Tuple<string, JsonNode>("rootId", JsonValue.Create(root.Item1)),
                new Tuple<string, JsonNode>("nodes", new JsonArray(nodes.ToArray())) }));
        }

        /// <summary>Reads one authored origin text as segments whose selectors are numbers or bound index names.</summary>
        [Serializable]
        internal sealed class oq : FSharpFunc<string, FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>>
        {
            public string raw;
            public FSharpMap<string, int> bindings;

            internal oq(string raw, FSharpMap<string, int> bindings)
            {
                this.raw = raw;
                this.bindings = bindings;
            }

            public override FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>> Invoke(string origin)
            {
                List<Tuple<string, FSharpOption<FSharpList<int>>>> segments = new List<Tuple<string, FSharpOption<FSharpList<int>>>>();
                foreach (Tuple<string, FSharpOption<FSharpList<string>>> part in authoredReferenceParts(origin))
                {
                    if (containsInvalidPlaceholder(part.Item1))
                        return FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>.NewError(new Tuple<string, string, bool>("DS2-E005", string.Concat("Invalid call reference '", raw, "'"), false));
                    if (part.Item2 == null)
                    {
                        segments.Add(new Tuple<string, FSharpOption<FSharpList<int>>>(part.Item1, null));
                        continue;
                    }
                    FSharpList<FSharpOption<int>> values = ListModule.Map(new bbk(bindings), part.Item2.Value);
                    if (!ListModule.ForAll(bbl.ehd, values))
                        return FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>.NewError(new Tuple<string, string, bool>("DS2-E013", string.Concat("Unbound selector in call reference '", raw, "'"), false));
                    segments.Add(new Tuple<string, FSharpOption<FSharpList<int>>>(part.Item1, FSharpOption<FSharpList<int>>.Some(ListModule.Choose(bbm.ehe, values))));
                }
                return FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>.NewOk(ListModule.OfSeq(segments));
            }
        }

        /// <summary>The expanded work instance whose uid is the owner's.</summary>
        [Serializable]
        internal sealed class ov : FSharpFunc<WorkInstanceOrigin, bool>
        {
            public string ownerWorkUid;

            internal ov(string ownerWorkUid)
            {
                this.ownerWorkUid = ownerWorkUid;
            }

            public override bool Invoke(WorkInstanceOrigin origin)
            {
                return string.Equals(origin.Work.Uid, ownerWorkUid);
            }
        }

        [Serializable]
        internal sealed class pt : FSharpFunc<Expr, FSharpOption<Problem>>
        {
            internal static readonly pt eal = new pt();

            public override FSharpOption<Problem> Invoke(Expr expr)
            {
                return literalBoundsProblem(expr);
            }
        }

        /// <summary>A product field initializer has no scope: every reference in it is unresolved.</summary>
        [Serializable]
        internal sealed class pu : FSharpFunc<Reference, FSharpResult<ScalarType, Problem>>
        {
            internal static readonly pu eam = new pu();

            public override FSharpResult<ScalarType, Problem> Invoke(Reference reference)
            {
                return dcb(reference, null);
            }
        }

        /// <summary>An index text is a bound name, or a one-based number within the size.</summary>
        [Serializable]
        internal sealed class qc : FSharpFunc<Tuple<string, int>, bool>
        {
            public FSharpList<string> boundNames;

            internal qc(FSharpList<string> boundNames)
            {
                this.boundNames = boundNames;
            }

            public override bool Invoke(Tuple<string, int> indexAndSize)
            {
                return containsName(indexAndSize.Item1, indexAndSize.Item1, boundNames) || isIndexInBounds(indexAndSize.Item2, indexAndSize.Item1);
            }
        }

        /// <summary>The qualified-hop marker that resolveSegmentsType adds to seen.</summary>
        [Serializable]
        internal sealed class qd : FSharpFunc<string, bool>
        {
            internal static readonly qd eat = new qd();

            public override bool Invoke(string marker)
            {
                return marker.EndsWith("\u001F@qualified", StringComparison.Ordinal);
            }
        }

        /// <summary>A work named by the segment whose indices fit the work's dimensions.</summary>
        [Serializable]
        internal sealed class qh : FSharpFunc<WorkDecl, bool>
        {
            public FSharpList<string> boundNames;
            public Segment segment;

            internal qh(FSharpList<string> boundNames, Segment segment)
            {
                this.boundNames = boundNames;
                this.segment = segment;
            }

            public override bool Invoke(WorkDecl w)
            {
                return string.Equals(w.Name, segment.Name) && segmentMatchesSizes(boundNames, segment, ListModule.Map(nv.eaa, w.Dimensions));
            }
        }

        /// <summary>A system named by the segment whose indices fit the system's dimensions.</summary>
        [Serializable]
        internal sealed class qm : FSharpFunc<SystemDecl, bool>
        {
            public FSharpList<string> boundNames;
            public Segment segment;

            internal qm(FSharpList<string> boundNames, Segment segment)
            {
                this.boundNames = boundNames;
                this.segment = segment;
            }

            public override bool Invoke(SystemDecl s)
            {
                return string.Equals(s.Name, segment.Name) && segmentMatchesSizes(boundNames, segment, s.Dimensions);
            }
        }

        /// <summary>The flow named by the first segment that holds a work named by the second.</summary>
        [Serializable]
        internal sealed class qx : FSharpFunc<FlowDecl, bool>
        {
            public Segment item;
            public Segment flow;

            internal qx(Segment item, Segment flow)
            {
                this.item = item;
                this.flow = flow;
            }

            public override bool Invoke(FlowDecl f)
            {
                return string.Equals(f.Name, flow.Name) && ListModule.Exists(new WorkNamed(item.Name), f.Works);
            }
        }

        [Serializable]
        internal sealed class ry : FSharpFunc<Tuple<string, Tuple<int, int, int, int>>, Tuple<int, int, int, int>>
        {
            internal static readonly ry eaz = new ry();

            public override Tuple<int, int, int, int> Invoke(Tuple<string, Tuple<int, int, int, int>> child)
            {
                return child.Item2;
            }
        }

        [Serializable]
        internal sealed class rz : FSharpFunc<Tuple<string, Tuple<int, int, int, int>>, JsonNode>
        {
            internal static readonly rz eba = new rz();

            public override JsonNode Invoke(Tuple<string, Tuple<int, int, int, int>> child)
            {
                return JsonValue.Create(child.Item1);
            }
        }

        [Serializable]
        internal sealed class sa : FSharpFunc<bool, bool>
        {
            internal static readonly sa ebb = new sa();

            public override bool Invoke(bool ok)
            {
                return ok;
            }
        }

        /// <summary>Even positions hold a name token, odd positions a '.'.</summary>
        [Serializable]
        internal sealed class sd : OptimizedClosures.FSharpFunc<int, Tok, bool>
        {
            internal static readonly sd ebc = new sd();

            public override bool Invoke(int index, Tok token)
            {
                return index % 2 == 0 ? isObserveNameToken(token) : string.Equals(token.dup, ".");
            }
        }

        /// <summary>
        /// The scope check of one guard reference (DS2-E019): 'skip when' reads only token fields,
        /// bound names and constants; 'while' and 'interlock' read no token field; and no guard reads
        /// the state of an Active work.
        /// </summary>
        [Serializable]
        internal sealed class ru : FSharpFunc<Reference, FSharpOption<Diagnostic>>
        {
            public string languageVersion;
            public ProjectDecl project;
            public FSharpOption<int> flowIndex;
            public FSharpSet<string> boundNames;
            public string kind;
            public FSharpOption<SystemDecl> currentSystem;

            internal ru(string languageVersion, ProjectDecl project, FSharpOption<int> flowIndex, FSharpSet<string> boundNames, string kind, FSharpOption<SystemDecl> currentSystem)
            {
                this.languageVersion = languageVersion;
                this.project = project;
                this.flowIndex = flowIndex;
                this.boundNames = boundNames;
                this.kind = kind;
                this.currentSystem = currentSystem;
            }

            public override FSharpOption<Diagnostic> Invoke(Reference reference)
            {
                FSharpList<Segment> segments = reference.Segments;
                if (segments.IsEmpty || (segments.Tail.IsEmpty && SetModule.Contains(segments.Head.Name, boundNames)))
                    return null;
                bool tokenField = string.Equals(segments.Head.RawName, "token") && !segments.Tail.IsEmpty;
                string text = referenceText(reference);
                string message;
                if (string.Equals(kind, "skip when") && !tokenField)
                    message = string.Concat("'skip when' may read only 'token.<field>' and constants; '", text, "' is out of scope");
                else if (tokenField && (string.Equals(kind, "while") || string.Equals(kind, "interlock")))
                    message = string.Concat("'", kind, "' cannot read token field '", text, "'");
                else if (!tokenField && referencesActiveSystemWorkOrFlow(project, flowIndex, currentSystem, reference))
                    message = string.Concat("'", kind, "' cannot read the state of Active work '", text, "'.", activeJobReadHint(languageVersion, project, currentSystem, reference, null));
                else
                    return null;
                Token last = ListModule.Last(segments).Token;
                return FSharpOption<Diagnostic>.Some(new Diagnostic("DS2-E019", defaultSpecCodeFor("DS2-E019"), "error", kind, reference.Token.Line, reference.Token.Column, last.EndLine, last.EndColumn, message, defaultFixHintFor("DS2-E019")));
            }
        }
    }
}
