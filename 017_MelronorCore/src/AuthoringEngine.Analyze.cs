using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class AuthoringEngine
    {
        /// <summary>
        /// The authoring view of a DS2 source: the recovering core parse and its semantic
        /// diagnostics, then the systems, flows, works, their Calls (read from the tokens and bound
        /// to the core's Call bindings), the causal edges and the product fields. A source that does
        /// not parse gives its diagnostics and empty tables, never a throw.
        /// </summary>
        public static AuthoringResult analyze(string source)
        {
            source = source ?? "";
            string sourceHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
            string verification = "NOT_RUN";
            string[] validationScope = new[] { "syntax", "semantic", "call-binding", "call-cycle" };
            var diags = new List<AuthoringDiagnostic>();
            var unsupported = new HashSet<string>();
            Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = CoreEngine.parseAndAnalyzeDs2(source);
            foreach (Diagnostic d in parsed.Item2)
            {
                addPrefixedDiagnostic(diags, "", d);
            }
            SdfDocument sdf = parsed.Item1;
            if (sdf == null)
            {
                return new AuthoringResult("", sourceHash, diags.ToArray(), Array.Empty<AuthoringSystem>(), Array.Empty<AuthoringWork>(), Array.Empty<AuthoringEdge>(), Array.Empty<AuthoringTokenField>(), Array.Empty<AuthoringProduct>(), verification, validationScope, Array.Empty<string>());
            }
            bool hasCoreCallCycleError = SeqModule.Exists<AuthoringDiagnostic>(IsUnresolvedCallError.Instance, diags);
            CoreEngine.SourceToken[] tokens = CoreEngine.tokenizeForAuthoring(source);
            Dictionary<int, int> brackets = bracketPairs(tokens);
            Declaration[] allDecls = declarations(tokens, brackets);
            Declaration[] workDecls = ArrayModule.Filter<Declaration>(IsWork.Instance, allDecls);

            // Declared work ids, as the edges and Call targets name them: "S.F.W" or "S.W".
            var ids = new List<string>();
            foreach (SystemDecl sys in sdf.Project.Systems)
            {
                foreach (WorkDecl w in sys.Works)
                    ids.Add(workPath(sys.Name, "", w.Name));
                foreach (FlowDecl f in sys.Flows)
                    foreach (WorkDecl w in f.Works)
                        ids.Add(workPath(sys.Name, f.Name, w.Name));
            }
            FSharpSet<string> declaredWorkIds = SetModule.OfSeq<string>(ids);

            var systems = new List<AuthoringSystem>();
            var works = new List<AuthoringWork>();
            var edges = new List<AuthoringEdge>();
            foreach (SystemDecl sys in sdf.Project.Systems)
            {
                var flows = new List<AuthoringFlow>();
                foreach (WorkDecl w in sys.Works)
                    works.Add(toWork(source, diags, unsupported, tokens, sdf, brackets, allDecls, workDecls, sys, null, w));
                projectScopeEdges(declaredWorkIds, edges, sys, "", sys.Name, sys.Links, sys.Mutexes);
                foreach (FlowDecl f in sys.Flows)
                {
                    string flowId = sys.Name + "." + f.Name;
                    var workIds = new List<string>();
                    foreach (WorkDecl w in f.Works)
                    {
                        AuthoringWork work = toWork(source, diags, unsupported, tokens, sdf, brackets, allDecls, workDecls, sys, f, w);
                        works.Add(work);
                        workIds.Add(work.id);
                    }
                    flows.Add(new AuthoringFlow(flowId, f.Name, f.IsOrigin, workIds.ToArray()));
                    projectScopeEdges(declaredWorkIds, edges, sys, f.Name, flowId, f.Links, f.Mutexes);
                }
                string kind = sys.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer) ? "active" : "passive";
                systems.Add(new AuthoringSystem(sys.Name, sys.Name, kind, flows.ToArray(), ListModule.ToArray<int>(sys.Dimensions)));
            }

            var byId = MapModule.Empty<string, AuthoringWork>();
            foreach (AuthoringWork work in works)
                byId = byId.Add(work.id, work);
            var visiting = new HashSet<string>();
            var visited = new HashSet<string>();
            foreach (AuthoringWork work in works)
                checkCallCycles(source, diags, tokens, allDecls, workDecls, hasCoreCallCycleError, byId, visiting, visited, work.id);

            FSharpList<CoreEngine.ProductSummary> products = productSummaries(sdf.Project.Products);
            return new AuthoringResult(sdf.Project.Name, sourceHash, diags.ToArray(), systems.ToArray(), works.ToArray(), edges.ToArray(),
                ListModule.ToArray<AuthoringTokenField>(ListModule.Map<CoreEngine.TokenFieldSummary, AuthoringTokenField>(ToTokenField.Instance, tokenFieldSummaries(products))),
                ListModule.ToArray<AuthoringProduct>(ListModule.Map<CoreEngine.ProductSummary, AuthoringProduct>(ToProduct.Instance, products)),
                verification, validationScope, SeqModule.ToArray<string>(unsupported));
        }

        /// <summary>
        /// One work as the authoring view shows it. Its Calls are read from the work's body tokens
        /// and, when the core recorded a Call projection for the work, taken in that order; a
        /// projection that does not cover the work's Calls marks the model as not executable.
        /// </summary>
        internal static AuthoringWork toWork(string source, List<AuthoringDiagnostic> diags, HashSet<string> unsupported, CoreEngine.SourceToken[] tokens, SdfDocument sdf, Dictionary<int, int> brackets, Declaration[] allDecls, Declaration[] workDecls, SystemDecl sys, FlowDecl flow, WorkDecl w)
        {
            string flowName = flow == null ? "" : flow.Name;
            string flowId = flow == null ? "" : sys.Name + "." + flow.Name;
            string id = workPath(sys.Name, flowName, w.Name);
            FSharpOption<Declaration> decl = ArrayModule.TryFind<Declaration>(new MatchesWork(allDecls, sys, flowName, w), workDecls);
            CallSource[] callSources = decl == null ? Array.Empty<CallSource>() : readCallSources(source, diags, tokens, sdf, brackets, decl.Value);
            FSharpOption<FSharpList<int>> projection = CoreEngine.tryCallProjectionOrigins(sdf, sys.Name, flow == null ? null : FSharpOption<string>.Some(flow.Name), w.Name);
            CallSource[] projectedCallSources = projection == null
                ? callSources
                : ListModule.ToArray<CallSource>(ListModule.Choose<int, CallSource>(new CallSourceAt(callSources), projection.Value));
            FSharpList<string> targets = ArrayModule.ToList<string>(Array.ConvertAll(projectedCallSources, c => c.target));
            if (targets.Length != w.Calls.Length || !ListModule.ForAll2<string, string>(StringEquals.Instance, targets, w.Calls))
            {
                unsupported.Add("컴파일러의 Call 투영이 불완전한 모델의 실행");
            }
            AuthoringCall[] calls = ArrayModule.MapIndexed<CallSource, AuthoringCall>(new ToAuthoringCall(source, diags, unsupported, tokens, sdf, sys, flowName, w, id, projectedCallSources), projectedCallSources);
            AuthoringRange sourceRange = decl == null ? new AuthoringRange(0, 0, 0, 0) : range(source, tokens, decl.Value.start, decl.Value.finish);
            return new AuthoringWork(id, w.Name, sys.Name, sys.Name, flowId, flowName, w.DurationMs, w.InitialFinished,
                w.WhenExpr == null ? "" : w.WhenExpr.Value, w.WhileExpr == null ? "" : w.WhileExpr.Value, w.SkipWhenExpr == null ? "" : w.SkipWhenExpr.Value,
                ListModule.ToArray<AuthoringInterlock>(ListModule.Map<InterlockDecl, AuthoringInterlock>(DeclInterlock.Instance, w.Interlocks)),
                calls, sourceRange,
                ListModule.ToArray<int>(ListModule.Map<DimensionDecl, int>(DimensionIndex.Instance, w.Dimensions)),
                ListModule.ToArray<AuthoringTokenWrite>(ListModule.Map<TokenAssignOp, AuthoringTokenWrite>(ToTokenWrite.Instance, w.TokenOps)),
                Array.Empty<string>(), Array.Empty<AuthoringDroppedInput>());
        }

        /// <summary>
        /// The edges of one scope: one per causal link (sources and targets of a group fan out), and
        /// one "&lt;|&gt;" edge per mutex pair.
        /// </summary>
        internal static void projectScopeEdges(FSharpSet<string> declaredWorkIds, List<AuthoringEdge> edges, SystemDecl sys, string flowName, string flowId, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes)
        {
            int index = 0;
            foreach (CausalLink link in links)
            {
                FSharpList<EndpointItem> sources = link.Source.Items;
                FSharpList<EndpointItem> targets = link.Target.Items;
                projectEdges<int>(declaredWorkIds, edges, sys, flowName, flowId, index, link.Op.Symbol,
                    ListModule.Map<EndpointItem, Tuple<string, bool>>(EndpointLabelAndDrop.Instance, sources),
                    ListModule.Map<EndpointItem, string>(EndpointLabel.Instance, targets));
                index++;
            }
            int m = 0;
            foreach (MutexPair pair in mutexes)
            {
                projectEdges<string>(declaredWorkIds, edges, sys, flowName, flowId, "mutex" + m.ToString(CultureInfo.InvariantCulture), "<|>",
                    FSharpList<Tuple<string, bool>>.Cons(new Tuple<string, bool>(pair.Left, false), FSharpList<Tuple<string, bool>>.Empty),
                    FSharpList<string>.Cons(pair.Right, FSharpList<string>.Empty));
                m++;
            }
        }

        /// <summary>
        /// Products and their fields. A field stored as "exclude x" with type "int32 = 3" is field x
        /// of type int32, excluded from matching, with initializer "3".
        /// </summary>
        internal static FSharpList<CoreEngine.ProductSummary> productSummaries(FSharpList<ProductDecl> products)
        {
            var result = new List<CoreEngine.ProductSummary>();
            foreach (ProductDecl p in products)
            {
                var fields = new List<CoreEngine.ProductFieldSummary>();
                foreach (ProductField f in p.Fields)
                {
                    bool exclude = f.Name.StartsWith("exclude ", StringComparison.Ordinal);
                    string name = exclude ? f.Name.Substring(8).Trim() : f.Name;
                    string typeText = f.TypeName ?? "";
                    int eq = typeText.IndexOf('=');
                    string scalarType = (eq < 0 ? typeText : typeText.Substring(0, eq)).Trim();
                    FSharpOption<string> initializer = eq < 0 ? null : FSharpOption<string>.Some(typeText.Substring(eq + 1).Trim());
                    fields.Add(new CoreEngine.ProductFieldSummary(name, scalarType, exclude, initializer));
                }
                result.Add(new CoreEngine.ProductSummary(p.Name, ListModule.OfSeq(fields)));
            }
            return ListModule.OfSeq(result);
        }

        /// <summary>
        /// Token fields across all products, in first-declared order: the field's type (the first
        /// declaring product's), the products that declare it and those that exclude it.
        /// </summary>
        internal static FSharpList<CoreEngine.TokenFieldSummary> tokenFieldSummaries(FSharpList<CoreEngine.ProductSummary> products)
        {
            var order = new List<string>();
            var types = new Dictionary<string, string>();
            var declaredIn = new Dictionary<string, List<string>>();
            var excludedIn = new Dictionary<string, List<string>>();
            foreach (CoreEngine.ProductSummary p in products)
            {
                foreach (CoreEngine.ProductFieldSummary f in p.fields)
                {
                    if (!types.ContainsKey(f.name))
                    {
                        order.Add(f.name);
                        types[f.name] = f.typeName;
                        declaredIn[f.name] = new List<string>();
                        excludedIn[f.name] = new List<string>();
                    }
                    declaredIn[f.name].Add(p.name);
                    if (f.repeated)
                        excludedIn[f.name].Add(p.name);
                }
            }
            var result = new List<CoreEngine.TokenFieldSummary>();
            foreach (string name in order)
                result.Add(new CoreEngine.TokenFieldSummary(name, types[name], ListModule.OfSeq(declaredIn[name]), ListModule.OfSeq(excludedIn[name])));
            return ListModule.OfSeq(result);
        }

        /// <summary>Matching bracket pairs ({}, [], ()) by token index; string tokens never count.</summary>
        internal static Dictionary<int, int> bracketPairs(CoreEngine.SourceToken[] tokens)
        {
            var pairs = new Dictionary<int, int>();
            var stack = new Stack<int>();
            for (int i = 0; i < tokens.Length; i++)
            {
                if (string.Equals(tokens[i].kind, "STR"))
                    continue;
                string v = tokens[i].Val;
                if (v == "{" || v == "[" || v == "(")
                {
                    stack.Push(i);
                }
                else if (v == "}" || v == "]" || v == ")")
                {
                    string open = v == "}" ? "{" : v == "]" ? "[" : "(";
                    if (stack.Count > 0 && string.Equals(tokens[stack.Peek()].Val, open))
                        pairs[stack.Pop()] = i;
                }
            }
            return pairs;
        }

        /// <summary>
        /// The system, flow and work declarations of the source: keyword token, the '{' (or ';' of a
        /// body-less work) and the token that closes the declaration.
        /// </summary>
        internal static Declaration[] declarations(CoreEngine.SourceToken[] tokens, Dictionary<int, int> brackets)
        {
            var result = new List<Declaration>();
            for (int i = 0; i + 1 < tokens.Length; i++)
            {
                string v = tokens[i].Val;
                if (!string.Equals(tokens[i].kind, "IDENT") || (v != "system" && v != "flow" && v != "work"))
                    continue;
                string prev = i == 0 ? ";" : tokens[i - 1].Val;
                if (prev != "{" && prev != "}" && prev != ";" && prev != "active" && prev != "passive" && prev != "origin")
                    continue;
                if (!string.Equals(tokens[i + 1].kind, "IDENT") && !string.Equals(tokens[i + 1].kind, "STR"))
                    continue;
                int j = i + 2;
                while (j < tokens.Length && tokens[j].Val != "{" && tokens[j].Val != ";")
                {
                    j = tokens[j].Val == "[" ? cuv(brackets, j) + 1 : j + 1;
                }
                if (j >= tokens.Length)
                    break;
                int finish = tokens[j].Val == "{" ? cuv(brackets, j) : j;
                result.Add(new Declaration(v, name(tokens[i + 1]), i, j, finish));
            }
            return result.ToArray();
        }
    }
}
