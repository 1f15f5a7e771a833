/*
 * Follows API alias chains to find cycles or unresolvable names, and builds error diagnostics for
 * bad API references and variable initializers, with source spans, fix hints and, where possible,
 * a concrete repair sentence. It also resolves endpoint items and work references within a system
 * and an optional flow, trying alias expansions before plain names. The remaining helpers are
 * small and independent: a three-colour depth-first cycle check, one augmenting step for a
 * matching, brace-block stripping, and formatting of scalar type names and index suffixes. The
 * diagnostic helpers append to a caller-owned List<Diagnostic>. When no source span is found,
 * reportApiReferenceError passes the message to addDiag, and addVariableDiagnostic uses position
 * 1,1,1,1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Core {

  public static partial class CoreEngine {

    /// <summary>
    /// Walks the alias chain one name at a time and returns Some(code, message) at the first cycle
    /// or unresolvable name, or None when the chain ends cleanly. The seen set grows by one name
    /// per step. For example, with A → B → A: A is added and name becomes B, B is added and name
    /// becomes A, and A is then found in seen, which gives the cyclic error.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> checkApiAliasChain(CoreEngine.SdfSourceContext ctx, SystemDecl system, FSharpSet<string> seen, string name) {
      while (true) {
        // The cycle test runs before the lookup, so a name reached a second time is reported as
        // cyclic even if it resolves.
        if (SetModule.Contains<string>(name, seen)) {
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E010", string.Concat("Cyclic API alias declaration: ", name)));
        }
        FSharpList<ApiDecl> matches = ListModule.Filter<ApiDecl>(new CoreEngine.ApiNameEquals(name), system.Apis);
        // An API must match exactly once; both zero matches and two or more matches are reported
        // with the "Ambiguous" message.
        if (matches.TailOrNull == null || matches.TailOrNull.TailOrNull != null) {
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E010", string.Concat("Ambiguous API alias declaration: ", name)));
        }
        ApiDecl api = matches.HeadOrDefault;
        // An explicit command target takes precedence over the shorthand form.
        FSharpOption<string> target = api.CommandRef != null ? api.CommandRef : api.ShortcutRef;
        FSharpOption<string> next = target != null ? CoreEngine.dpl(ctx, system, target.Value) : null;
        // The chain ends without error when the API has neither a command nor a shortcut target,
        // or when dpl yields None.
        if (next == null) {
          return null;
        }
        // FSharpSet is immutable, so Add returns a new set and the caller's set is left unchanged.
        seen = seen.Add(name);
        name = next.Value;
      }
    }

    internal static void reportApiReferenceError(List<Diagnostic> diags, bool hasRecoverySyntaxError, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string[] rawLines, SystemDecl system, ApiDecl api, string path, FSharpOption<CoreEngine.ApiDeclarationOrigin> apiOriginOpt, FSharpRef<FSharpOption<CoreEngine.SdfSourceContext>> ctxOpt, CoreEngine.ApiReferenceRole role, string code, string reference, string message) {
      // After a recovery syntax error, E005/E010 reports that mention an invalid placeholder are
      // dropped, since they stem from the earlier parse failure.
      if (hasRecoverySyntaxError && (string.Equals(code, "DS2-E005") || string.Equals(code, "DS2-E010")) && (containsInvalidPlaceholder(reference) || containsInvalidPlaceholder(message))) {
        return;
      }
      FSharpOption<CoreEngine.ApiReferenceOrigin> origin;
      if (apiOriginOpt != null) {
        // The reference origin is matched by role and reference text among the tokens recorded for
        // this API's declaration.
        origin = ListModule.TryFind<CoreEngine.ApiReferenceOrigin>(new CoreEngine.ReferenceOriginMatches(role, reference), apiOriginOpt.Value.References);
      } else {
        origin = null;
      }
      FSharpOption<Tuple<int, int, int, int>> span;
      if (origin != null) {
        CoreEngine.ApiReferenceOrigin found = origin.Value;
        CoreEngine.Tok first = found.Tokens[0], last = found.Tokens[found.Tokens.Length - 1];
        // The span runs from the start of the first token to the end of the last token of the
        // matched reference.
        span = FSharpOption<Tuple<int, int, int, int>>.Some(new Tuple<int, int, int, int>(first.Line, first.Column, last.EndLine, last.EndColumn));
      } else {
        span = null;
      }
      string hint;
      FSharpFunc<string, FSharpFunc<string, string>> twoArgFormat;
      // The hint is chosen in order: ambiguous-reference E010, then cyclic-alias E010 or a
      // reference prefixed with the system's own name, then the default hint for the code.
      if (string.Equals(code, "DS2-E010") && message.StartsWith("Ambiguous reference", StringComparison.Ordinal)) {
        twoArgFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Rename the colliding local Flow or System '%s' so '%s' resolves unambiguously to a single target."));
        hint = FSharpFunc<string, string>.InvokeFast<string>(twoArgFormat, system.Name, reference);
      } else if (string.Equals(code, "DS2-E010") && (message.StartsWith("Cyclic API alias", StringComparison.Ordinal) || reference.StartsWith(string.Concat(system.Name, "."), StringComparison.Ordinal))) {
        FSharpList<FlowDecl> flows = system.Flows;
        string flowName;
        // A non-empty flow list gives its first flow's name for the example; otherwise the literal
        // "FlowName" placeholder is used.
        if (flows.TailOrNull != null) {
          flowName = flows.HeadOrDefault.Name;
        } else {
          flowName = "FlowName";
        }
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> fiveArgFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>>("Inside 'system %s', an API target must reference '<FlowName>.<WorkName>' (e.g. 'api %s = %s.%s;'), never '<SystemName>.<ApiName>' ('%s' creates a cyclic self-alias)."));
        hint = FSharpFunc<string, string>.InvokeFast<string, string, string, string>(fiveArgFormat, system.Name, api.Name, flowName, api.Name, reference);
      } else {
        hint = defaultFixHintFor(code);
      }
      string rewritten = message;
      // The message is rewritten only when a span exists and the E010 reference starts with
      // "SystemName.", which is the self-alias form that can be corrected to "Flow.Work".
      if (span != null && string.Equals(code, "DS2-E010") && !message.StartsWith("Ambiguous reference", StringComparison.Ordinal) && reference.StartsWith(string.Concat(system.Name, "."), StringComparison.Ordinal)) {
        int startLine = span.Value.Item1;
        int startColumn = span.Value.Item2;
        int endLine = span.Value.Item3;
        int endColumn = span.Value.Item4;
        // Bracketed index segments are removed before taking the last dotted segment, so
        // "Sys[1].F.Run[2]" becomes "Sys.F.Run" and then gives "Run".
        string workName = ArrayModule.Last<string>(Regex.Replace(reference, "\\[[^\\]]*\\]", "").Split('.', StringSplitOptions.None));
        FSharpList<FlowDecl> owners = ListModule.Filter<FlowDecl>(new CoreEngine.FlowContainsWork(workName), system.Flows);
        // A repair is offered only when exactly one flow contains the work; with none or several,
        // the target flow cannot be chosen and the message stays as it is.
        if (owners.TailOrNull != null && owners.TailOrNull.TailOrNull == null) {
          FlowDecl owner = owners.HeadOrDefault;
          string actual = CoreEngine.sourceTextAt(rawLines, startLine, startColumn, endLine, endColumn, reference);
          // The source text under the span is swapped for "Owner.Work" to produce the before and
          // after lines quoted in the repair sentence.
          Tuple<string, string> repair = CoreEngine.repairForToken(CoreEngine.sourceLineAt(rawLines, startLine), startColumn, actual, string.Concat(owner.Name, ".", workName));
          string after = repair.Item2;
          string before = repair.Item1;
          twoArgFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s — api 단축형의 우변은 같은 시스템 안의 '<흐름>.<작업>' 이다. %s"));
          rewritten = FSharpFunc<string, string>.InvokeFast<string>(twoArgFormat, message, CoreEngine.repairSentence(startLine, before, after));
        }
      }
      message = rewritten;
      // With a span the diagnostic is built directly; without one, addDiag receives the reference
      // text, presumably to locate it in the source itself.
      if (span != null) {
        diags.Add(new Diagnostic(code, CoreEngine.defaultSpecCodeFor(code), "error", path, span.Value.Item1, span.Value.Item2, span.Value.Item3, span.Value.Item4, message, hint));
      } else {
        CoreEngine.addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, code, null, "error", path, reference, message, hint);
      }
    }

    internal static void addVariableDiagnostic(List<Diagnostic> diags, int systemIndex, SystemDecl s, int variableIndex, string vPath, FSharpRef<FSharpOption<CoreEngine.SdfSourceContext>> ctxOpt, string message, string hint) {
      FSharpOption<Tuple<int, int, int, int>> span = null;
      FSharpOption<CoreEngine.SdfSourceContext> ctx = ctxOpt.contents;
      if (ctx != null) {
        FSharpOption<SystemDecl> parsed = ListModule.TryItem<SystemDecl>(systemIndex, ctx.Value.DeclaredProject.Systems);
        // The stored span is used only if the parsed system at the same index has the same name
        // and equal variables, so a shifted index cannot point at another system's initializer.
        if (parsed != null && string.Equals(parsed.Value.Name, s.Name) && parsed.Value.Variables.Equals(s.Variables, LanguagePrimitives.GenericEqualityComparer)) {
          span = MapModule.TryFind<Tuple<int, int>, Tuple<int, int, int, int>>(new Tuple<int, int>(systemIndex, variableIndex), ctx.Value.VariableInitializerSpans);
        }
      }
      Tuple<int, int, int, int> fallback = new Tuple<int, int, int, int>(1, 1, 1, 1);
      Tuple<int, int, int, int> location = span != null ? span.Value : fallback;
      diags.Add(new Diagnostic("DS2-E009", CoreEngine.defaultSpecCodeFor("DS2-E009"), "error", vPath, location.Item1, location.Item2, location.Item3, location.Item4, message, hint));
    }

    /// <summary>
    /// This is a linear scan with ordinal string equality. An empty list gives false, and context
    /// is never read.
    /// </summary>
    internal static bool containsRef<T>(string prodRef, T context, FSharpList<string> refs) {
      for (FSharpList<string> rest = refs; rest.TailOrNull != null; rest = rest.TailOrNull) {
        if (string.Equals(prodRef, rest.HeadOrDefault)) {
          return true;
        }
      }
      return false;
    }

    internal static string systemInstanceName(SystemDecl s, WorkDecl w) {
      // Only for systems with dimensions: a work named "Sys[2].Run" gives "Sys[2]". Any other
      // case, including a name with no dot after the prefix, gives the plain system name.
      if (s.Dimensions.TailOrNull != null && w.Name.StartsWith(string.Concat(s.Name, "["), StringComparison.Ordinal)) {
        int dot = w.Name.IndexOf('.');
        if (dot > 0) {
          return w.Name.Substring(0, dot);
        }
      }
      return s.Name;
    }

    internal static string stripInstancePrefix(SystemDecl s, string r) {
      // This is the reverse of systemInstanceName: "Sys[2].F.Run" gives "F.Run" for a dimensioned
      // system, and other references are returned unchanged.
      if (s.Dimensions.TailOrNull != null && r.StartsWith(string.Concat(s.Name, "["), StringComparison.Ordinal)) {
        int dot = r.IndexOf('.');
        if (dot > 0) {
          return r.Substring(dot + 1);
        }
      }
      return r;
    }

    /// <summary>
    /// Removes {...} blocks, including nested ones, and puts a single space where each outermost
    /// block was. Double-quoted strings outside blocks are copied verbatim, and braces inside
    /// strings do not count. For example, a{b{c}}d gives "a d", and "x{y}" is kept whole.
    /// </summary>
    internal static string stripBraceBlocks(string rawCallSpec) {
      StringBuilder result = new StringBuilder(rawCallSpec.Length);
      int depth = 0;
      bool inString = false;
      for (int i = 0; i < rawCallSpec.Length; i = i + 1) {
        char ch = rawCallSpec[i];
        if (inString) {
          if (depth == 0) {
            result.Append(ch);
          }
          // A backslash consumes the next character as well, so an escaped quote does not end the
          // string; both characters are copied only at depth 0.
          if (ch == '\\' && i + 1 < rawCallSpec.Length) {
            i = i + 1;
            if (depth == 0) {
              result.Append(rawCallSpec[i]);
            }
          } else if (ch == '"') {
            inString = false;
          }
        } else if (ch == '"') {
          inString = true;
          if (depth == 0) {
            result.Append(ch);
          }
        } else if (ch == '{') {
          if (depth == 0) {
            result.Append(' ');
          }
          depth = depth + 1;
        } else if (ch == '}') {
          // A closing brace with no open block is dropped and does not drive the depth negative.
          if (depth > 0) {
            depth = depth - 1;
          }
        } else if (depth == 0) {
          result.Append(ch);
        }
      }
      return result.ToString();
    }

    internal static string scalarTypeName(ScalarType scalarType) {
      switch (scalarType.Tag) {
        case ScalarType.Tags.Int32: {
          return "int32";
        }
        case ScalarType.Tags.Float32: {
          return "float32";
        }
        case ScalarType.Tags.String: {
          return "string";
        }
        // Every tag other than Int32, Float32 and String maps to "bool".
        default: {
          return "bool";
        }
      }
    }

    internal static string formatIndexSuffix(FSharpList<string> values) {
      // An empty list gives ""; ["1","2"] gives "[1,2]".
      if (values.TailOrNull == null) {
        return "";
      } else {
        return string.Concat("[", StringModule.Concat(",", values), "]");
      }
    }

    internal static FSharpOption<string> resolveEndpointItemName(SystemDecl s, FSharpOption<string> flowName, CoreEngine.SdfSourceContext ctx, FSharpList<Tuple<FSharpOption<string>, WorkDecl>> declarations, FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels, FSharpList<int> currentCoords, EndpointItem item) {
      string name = item.Ref;
      string resolved = null;
      FSharpList<string> candidates;
      // A cached rvelteria wins. A quoted name is taken literally. Otherwise the alias expansions
      // for this system and flow are tried, falling back to the bare name.
      if (ctx.EndpointOrigins.TryGetValue(item, out resolved)) {
        candidates = FSharpList<string>.Cons(resolved, FSharpList<string>.Empty);
      } else if (name.StartsWith("\"") && name.EndsWith("\"")) {
        candidates = FSharpList<string>.Cons(name, FSharpList<string>.Empty);
      } else {
        // Alias expansions are keyed by ((system name, flow name), item ref), so the same ref can
        // expand differently in each flow.
        FSharpOption<FSharpList<string>> expansions = MapModule.TryFind<Tuple<Tuple<string, FSharpOption<string>>, string>, FSharpList<string>>(new Tuple<Tuple<string, FSharpOption<string>>, string>(new Tuple<string, FSharpOption<string>>(s.Name, flowName), name), ctx.ReferenceOrigins);
        FSharpList<string> expanded = expansions != null ? expansions.Value : FSharpList<string>.Cons(name, FSharpList<string>.Empty);
        candidates = ListModule.Filter<string>(CoreEngine.bbj.ehc, expanded);
      }
      FSharpFunc<string, FSharpOption<string>> resolve = new CoreEngine.bbr(s, flowName, ctx, declarations, labels, currentCoords);
      // Each candidate goes through bbr. Results that bbr drops are discarded, and duplicates are
      // collapsed before counting.
      FSharpList<string> matches = ListModule.Distinct<string>(ListModule.Choose<string, string>(resolve, candidates));
      // Only a single distinct resolution is returned; no match and more than one match both give
      // None.
      if (matches.TailOrNull != null && matches.TailOrNull.TailOrNull == null) {
        return FSharpOption<string>.Some(matches.HeadOrDefault);
      }
      return null;
    }

    internal static FSharpOption<Endpoint> resolveEndpoint(SystemDecl s, FSharpOption<string> flowName, CoreEngine.SdfSourceContext ctx, FSharpList<Tuple<FSharpOption<string>, WorkDecl>> declarations, FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels, FSharpList<int> coords, Endpoint endpoint) {
      // Exit endpoints have no items and are returned as they are.
      if (endpoint.IsExitEndpoint) {
        return FSharpOption<Endpoint>.Some(Endpoint.ExitEndpoint);
      }
      FSharpList<FSharpOption<EndpointItem>> items = ListModule.Map<EndpointItem, FSharpOption<EndpointItem>>(new CoreEngine.bbs(s, flowName, ctx, declarations, labels, coords), endpoint.Items);
      // An endpoint is rebuilt only when every mapped item satisfies bbt; otherwise the whole
      // endpoint fails with None rather than returning a partial result.
      if (ListModule.ForAll<FSharpOption<EndpointItem>>(CoreEngine.bbt.Instance, items)) {
        if (endpoint.IsSingleEndpoint) {
          // A single endpoint uses its first mapped item directly.
          return FSharpOption<Endpoint>.Some(Endpoint.NewSingleEndpoint(items.Head.Value));
        } else {
          return FSharpOption<Endpoint>.Some(Endpoint.NewGroupEndpoint(ListModule.Choose<FSharpOption<EndpointItem>, EndpointItem>(CoreEngine.bbu.Instance, items)));
        }
      } else {
        return null;
      }
    }

    /// <summary>
    /// Colour 0 means unvisited, 1 means on the current path, and 2 means finished. An edge into a
    /// colour-1 node closes a cycle. The caller must start with all zeros and call this for each
    /// node still at 0. The loop keeps going after a cycle is found so that every reachable node
    /// ends at colour 2. Recursion depth equals the longest path explored.
    /// </summary>
    internal static bool hasCycleFrom(List<int>[] adj, int[] color, int u) {
      color[u] = 1;
      bool cycle = false;
      foreach (int next in adj[u]) {
        if (color[next] == 1) {
          cycle = true;
        } else if (color[next] == 0 && CoreEngine.hasCycleFrom(adj, color, next)) {
          cycle = true;
        }
      }
      color[u] = 2;
      return cycle;
    }

    internal static FSharpList<string> resolveWorkReferences(SystemDecl s, FSharpOption<string> flowName, FSharpList<WorkDecl> works, string r) {
      // Works reached through local API aliases and filtered by bdn(flowName) take priority; any
      // result from them stops the lookup.
      FSharpList<string> apiWorks = ListModule.Map<Tuple<FSharpOption<string>, string>, string>(CoreEngine.bdm.eif, ListModule.Filter<Tuple<FSharpOption<string>, string>>(new CoreEngine.bdn(flowName), CoreEngine.resolveLocalApiWorks(s, r, SetModule.Empty<string>())));
      if (apiWorks.TailOrNull != null) {
        return apiWorks;
      }
      if (flowName != null) {
        string flow = flowName.Value;
        // In a flow, "Flow.Run[3]" with flow "Flow" gives the local name "Run" after index
        // brackets are stripped.
        if (r.StartsWith(string.Concat(flow, "."), StringComparison.Ordinal)) {
          string localName = Regex.Replace(r.Substring(flow.Length + 1), "\\[[^\\]]*\\]", "");
          return ListModule.Map<WorkDecl, string>(CoreEngine.bdo.eig, ListModule.Filter<WorkDecl>(new CoreEngine.bdp(localName), works));
        }
      }
      string[] parts = r.Split('.', StringSplitOptions.None);
      string workName = Regex.Replace(ArrayModule.Last<string>(parts), "\\[[^\\]]*\\]", "");
      // Without a flow, only a bare single-part name is looked up; dotted references give an empty
      // list.
      if (flowName == null) {
        if (parts.Length == 1) {
          return ListModule.Map<WorkDecl, string>(CoreEngine.bdq.eih, ListModule.Filter<WorkDecl>(new CoreEngine.bdr(workName), works));
        }
      } else if (parts.Length == 2 && string.Equals(parts[0], flowName.Value)) {
        return ListModule.Map<WorkDecl, string>(CoreEngine.bds.eii, ListModule.Filter<WorkDecl>(new CoreEngine.bdt(workName), works));
      }
      // An empty list means no work matched.
      return FSharpList<string>.Empty;
    }

    internal static bool tryAugment(FSharpList<int>[] adj, int[] matchR, int bIdx, bool[] seenR) {
      // Exists stops at the first neighbour of bIdx for which AugmentFromRight returns true. The
      // arrays are shared by reference, so whatever AugmentFromRight changes in matchR and seenR
      // persists across calls.
      return ListModule.Exists<int>(new CoreEngine.AugmentFromRight(adj, matchR, bIdx, seenR), adj[bIdx]);
    }

    internal static bool isWorkLinked(FSharpList<MutexPair> mutexes, FSharpList<CausalLink> links, bool isOriginFlow, WorkDecl w) {
      // The checks short-circuit in order: origin flow, then mutex pairs, then causal links.
      if (isOriginFlow || ListModule.Exists<MutexPair>(new CoreEngine.MutexInvolvesWork(w), mutexes)) {
        return true;
      } else {
        return ListModule.Exists<CausalLink>(new CoreEngine.LinkInvolvesWork(w), links);
      }
    }

    internal static bool isStaticOnlyIndexedCallMessage(string listElement) {
      // Exact ordinal comparison with the fixed message text; a different wording or extra text
      // does not match.
      return string.Equals("Indexed Call binding is static-only; instance execution ownership/arbitration is not accepted", listElement);
    }

    internal static bool containsStaticOnlyIndexedCallMessage<T>(T context, FSharpList<string> messages) {
      // Returns true at the first matching message; an empty list gives false, and context is
      // never read.
      for (FSharpList<string> rest = messages; rest.TailOrNull != null; rest = rest.TailOrNull) {
        if (CoreEngine.isStaticOnlyIndexedCallMessage(rest.HeadOrDefault)) {
          return true;
        }
      }
      return false;
    }
  }
}
