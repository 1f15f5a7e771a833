/*
 * Validates authored references and literal values in a core model and appends error diagnostics
 * to a caller-owned list. dpk walks the causal links, mutex pairs and zone mutex groups of one
 * system or flow, and sends each referenced name to dph. dph may expand a name into several origin
 * names from the source context before it checks each one. dpk then repeats the walk through dpj,
 * which hands whole name groups to dpi. The other helpers classify literal text or tokens into a
 * type name, resolve dotted work paths, or turn a reference back into a single API name.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{

  /// <summary>
  /// Classifies trimmed literal text into "bool", "string", "float32" or "int32", or returns None.
  /// For example, " -3.5 " gives "float32" and "42" gives "int32". Text such as "1.", ".5" or "1e5"
  /// matches neither numeric pattern and gives None.
  /// </summary>
  internal static FSharpOption<string> dov(string expr) {
    string trimmed = expr.Trim();
    // The comparison is exact and case-sensitive, so "True" is not taken as a bool.
    if (string.Equals(trimmed, "true") || string.Equals(trimmed, "false")) {
      return FSharpOption<string>.Some("bool");
    }
    else if (trimmed.StartsWith("\"") && trimmed.EndsWith("\"")) {
      return FSharpOption<string>.Some("string");
    }
    else if (global::System.Text.RegularExpressions.Regex.IsMatch(trimmed, "^-?[0-9]+\\.[0-9]+$")) {
      return FSharpOption<string>.Some("float32");
    }
    else if (global::System.Text.RegularExpressions.Regex.IsMatch(trimmed, "^-?[0-9]+$")) {
      return FSharpOption<string>.Some("int32");
    }
    else {
      return null;
    }
  }

  /// <summary>
  /// Ordinal membership test over an F# list that walks the list node by node. It returns false for
  /// the empty list.
  /// </summary>
  internal static bool dox<T>(string value, T e, FSharpList<string> xs1) {
    while (true) {
      // An F# list ends in an empty node whose TailOrNull is null, so a null tail means every
      // element has been checked.
      var tailOpt = xs1.TailOrNull;
      if (tailOpt is not null) {
        FSharpList<string> xs = xs1;
        FSharpList<string> tail = xs.TailOrNull;
        string head = xs.HeadOrDefault;
        if (string.Equals(value, head)) {
          return true;
        }
        else {
          xs1 = tail;
        }
      }
      else {
        return false;
      }
    }
  }

  /// <summary>
  /// Turns a one- or two-token literal into a pair of (type name, literal text), or returns None. A
  /// single STR token gives "string". An IDENT token spelled true or false gives "bool". Any other
  /// single token goes to dow. Two tokens are read as a sign followed by a number.
  /// </summary>
  internal static FSharpOption<Tuple<string, string>> doy(Tok[] tokens, Unit unitVar) {
    if (tokens is not null && tokens.Length == 1) {
      Tok t = tokens[0];
      if (string.Equals(t.duo, "STR")) {
        return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("string", t.dup));
      }
      bool isBoolLiteral;
      // Only IDENT tokens are checked against the boolean keywords. A STR token holding true has
      // already returned "string".
      if (string.Equals(t.duo, "IDENT")) {
        FSharpList<string> source = FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty));
        string value = t.dup;
        isBoolLiteral = dox(value, value, source);
      }
      else {
        isBoolLiteral = false;
      }
      if (isBoolLiteral) {
        return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("bool", t.dup));
      }
      else {
        // Any other single token, numeric or not, is classified by dow, which may return None.
        return dow(tokens[0]);
      }
    }
    else if (tokens is not null && tokens.Length == 2) {
      Tok sign = tokens[0];
      Tok num = tokens[1];
      bool isSign;
      if (string.Equals(sign.dup, "+")) {
        isSign = true;
      }
      else {
        isSign = string.Equals(sign.dup, "-");
      }
      if (isSign) {
        FSharpOption<Tuple<string, string>> matchValue = dow(num);
        if (matchValue is null) {
          return null;
        }
        Tuple<string, string> other = matchValue.Value;
        return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(other.Item1, sign.dup + other.Item2));
      }
    }
    // This is reached for null or empty input, for three or more tokens, and for a two-token pair
    // whose first token is not "+" or "-".
    return null;
  }

  /// <summary>
  /// Records an error diagnostic for one product field, with the subject "prodPath.cleanName". The
  /// source span is looked up by the pair (productIndex, fieldIndex) in ProductInitializerSpans.
  /// This happens only when sourceProductMatches is true and a source context is present.
  /// </summary>
  internal static void dpa(List<Diagnostic> diags, int productIndex, string prodPath, bool sourceProductMatches, int fieldIndex, string cleanName, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string code, string message, string hint) {
    FSharpOption<Tuple<int, int, int, int>> span;
    if (sourceProductMatches) {
      FSharpOption<SdfSourceContext> opt = ctxOpt.contents;
      FSharpOption<SdfSourceContext> opt_ = opt;
      span = ((opt_ is not null) ? opt_.Value : null) switch
      {
        SdfSourceContext ctx => MapModule.TryFind(new Tuple<int, int>(productIndex, fieldIndex), ctx.ProductInitializerSpans),
        _ => null,
      };
    }
    else {
      span = null;
    }
    FSharpOption<Tuple<int, int, int, int>> spanOpt_ = span;
    FSharpOption<Tuple<int, int, int, int>> matchValue_ = spanOpt_;
    Tuple<int, int, int, int> span_;
    if (matchValue_ is not null) {
      span_ = matchValue_.Value;
    }
    else {
      span_ = new Tuple<int, int, int, int>(1, 1, 1, 1);
    }
    Tuple<int, int, int, int> span_1 = span_;
    int line = span_1.Item1;
    int column = span_1.Item2;
    int endLine = span_1.Item3;
    int endColumn = span_1.Item4;
    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
    // The spec code is derived from the diagnostic code through defaultSpecCodeFor, and the
    // severity is always "error".
    diags.Add(new Diagnostic(code, defaultSpecCodeFor(code), "error", FSharpFunc<string, string>.InvokeFast(format, prodPath, cleanName), line, column, endLine, endColumn, message, hint));
  }

  /// <summary>
  /// Same ordinal list-membership walk as dox, applied to a declared type name. It returns false on
  /// an empty list.
  /// </summary>
  internal static bool dpb<T>(string declaredType, T e, FSharpList<string> xs1) {
    while (true) {
      var tailOpt = xs1.TailOrNull;
      if (tailOpt is not null) {
        FSharpList<string> xs = xs1;
        FSharpList<string> tail = xs.TailOrNull;
        string head = xs.HeadOrDefault;
        if (string.Equals(declaredType, head)) {
          return true;
        }
        else {
          xs1 = tail;
        }
      }
      else {
        return false;
      }
    }
  }

  /// <summary>
  /// Same ordinal list-membership walk as dox, applied to a declared type name against a second
  /// list supplied by the caller.
  /// </summary>
  internal static bool dpc<T>(string declaredType, T e, FSharpList<string> xs1) {
    while (true) {
      var tailOpt = xs1.TailOrNull;
      if (tailOpt is not null) {
        FSharpList<string> xs = xs1;
        FSharpList<string> tail = xs.TailOrNull;
        string head = xs.HeadOrDefault;
        if (string.Equals(declaredType, head)) {
          return true;
        }
        else {
          xs1 = tail;
        }
      }
      else {
        return false;
      }
    }
  }

  /// <summary>
  /// Same ordinal list-membership walk as dox, applied to a literal type name.
  /// </summary>
  internal static bool dpd<T>(string literalType, T e, FSharpList<string> xs1) {
    while (true) {
      var tailOpt = xs1.TailOrNull;
      if (tailOpt is not null) {
        FSharpList<string> xs = xs1;
        FSharpList<string> tail = xs.TailOrNull;
        string head = xs.HeadOrDefault;
        if (string.Equals(literalType, head)) {
          return true;
        }
        else {
          xs1 = tail;
        }
      }
      else {
        return false;
      }
    }
  }

  /// <summary>
  /// Resolves a dotted work path to its WorkDecl and returns it with the optional parameter list
  /// taken from the last segment. One segment searches works. Two segments treat the first as a
  /// flow or system name. Three or more segments read the first as a system and the second as a
  /// flow within the project.
  /// </summary>
  internal static FSharpOption<Tuple<WorkDecl, FSharpOption<FSharpList<string>>>> dpe(FSharpOption<ProjectDecl> projectOpt, SystemDecl system, FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> parts, Unit unitVar) {
    // The last segment always supplies the work name and its parameters, whatever the number of
    // segments.
    Tuple<string, FSharpOption<FSharpList<string>>> matchValue = ListModule.Last(parts);
    Tuple<string, FSharpOption<FSharpList<string>>> matchValue_1 = matchValue;
    string name = matchValue_1.Item1;
    FSharpOption<FSharpList<string>> initialParams = matchValue_1.Item2;
    FSharpOption<WorkDecl> found;
    if (parts.TailOrNull is not null) {
      FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> ws = parts;
      // A single segment, such as "Drill", is looked up only in the works list passed in, not in
      // the system or flow.
      if (ws.TailOrNull.TailOrNull is null) {
        found = ListModule.TryFind(new CoreEngine.WorkNamed(name), works);
      }
      else {
        FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> ws_ = ws.TailOrNull;
        if (ws_.TailOrNull.TailOrNull is null) {
          string left = ws.HeadOrDefault.Item1;
          FSharpOption<FlowDecl> flowOpt;
          if (flow is not null) {
            FSharpOption<FlowDecl> flowOpt_ = flow;
            FlowDecl flow_ = flowOpt_.Value;
            // For two segments, the current flow is tried first when its name equals the
            // qualifier. After that come the system's flows, then the current system by name, and
            // then any project system with that name.
            flowOpt = (string.Equals(flow_.Name, left) ? FSharpOption<FlowDecl>.Some(flow_) : null);
          }
          else {
            flowOpt = null;
          }
          if (flowOpt is not null) {
            FSharpOption<FlowDecl> matchValue_2 = flowOpt;
            FlowDecl flow_ = matchValue_2.Value;
            found = ListModule.TryFind(new CoreEngine.WorkNamed(name), flow_.Works);
          }
          else {
            FSharpOption<FlowDecl> matchValue_3 = ListModule.TryFind(new CoreEngine.FlowNamed(left), system.Flows);
            if (matchValue_3 is not null) {
              FSharpOption<FlowDecl> opt_ = matchValue_3;
              FlowDecl flow_ = opt_.Value;
              found = ListModule.TryFind(new CoreEngine.WorkNamed(name), flow_.Works);
            }
            else if (string.Equals(system.Name, left)) {
              found = ListModule.TryFind(new CoreEngine.WorkNamed(name), system.Works);
            }
            else {
              // Without a project there are no other systems to search, so an unknown qualifier
              // yields None.
              FSharpOption<SystemDecl> matchValue_4 = (projectOpt is not null) ? ListModule.TryFind(new CoreEngine.SystemNamed(left), projectOpt.Value.Systems) : null;
              if (matchValue_4 is not null) {
                FSharpOption<SystemDecl> opt_ = matchValue_4;
                SystemDecl system_ = opt_.Value;
                found = ListModule.TryFind(new CoreEngine.WorkNamed(name), system_.Works);
              }
              else {
                found = null;
              }
            }
          }
        }
        else {
          // With three or more segments, only the first, second and last segments are consulted.
          // For "S.F.W", the system S is found in the project, F among its flows, and W among that
          // flow's works.
          string sysName = ws.HeadOrDefault.Item1;
          string flowName = ws_.HeadOrDefault.Item1;
          FSharpOption<SystemDecl> matchValue_5 = (projectOpt is not null) ? ListModule.TryFind(new CoreEngine.SystemNamed(sysName), projectOpt.Value.Systems) : null;
          if (matchValue_5 is not null) {
            FSharpOption<SystemDecl> opt_ = matchValue_5;
            SystemDecl system_ = opt_.Value;
            FSharpOption<FlowDecl> matchValue_6 = ListModule.TryFind(new CoreEngine.FlowNamed(flowName), system_.Flows);
            if (matchValue_6 is not null) {
              FSharpOption<FlowDecl> opt_1 = matchValue_6;
              FlowDecl flow_ = opt_1.Value;
              found = ListModule.TryFind(new CoreEngine.WorkNamed(name), flow_.Works);
            }
            else {
              found = null;
            }
          }
          else {
            found = null;
          }
        }
      }
    }
    else {
      found = null;
    }
    if (found is not null) {
      FSharpOption<WorkDecl> matchValue_7 = found;
      WorkDecl w = matchValue_7.Value;
      return FSharpOption<Tuple<WorkDecl, FSharpOption<FSharpList<string>>>>.Some(new Tuple<WorkDecl, FSharpOption<FSharpList<string>>>(w, initialParams));
    }
    else {
      return null;
    }
  }

  /// <summary>
  /// Checks one authored reference and adds a diagnostic for each origin name that
  /// tryAuthoredWorkReferenceError rejects. Every such diagnostic is reported against the reference
  /// as written, not against the expanded element.
  /// </summary>
  internal static void dph(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, SystemDecl system, FSharpOption<FlowDecl> flow, Tuple<string, FSharpOption<string>> owner, string path, string kind, bool allowObserve, FSharpSet<string> extraBoundNames, string reference) {
    FSharpList<string> elems;
    FSharpOption<SdfSourceContext> ctxOpt_ = ctxOpt.contents;
    // Quoted references, and any reference when there is no source context, are checked as
    // written. Other references may first be expanded through ReferenceOrigins, keyed by the owner
    // (system, optional flow) and the reference text.
    if (ctxOpt_ is not null && !(reference.StartsWith("\"") && reference.EndsWith("\""))) {
      SdfSourceContext ctx = ctxOpt_.Value;
      FSharpOption<FSharpList<string>> expanded = MapModule.TryFind(new Tuple<Tuple<string, FSharpOption<string>>, string>(owner, reference), ctx.ReferenceOrigins);
      if (expanded is not null) {
        FSharpOption<FSharpList<string>> opt_ = expanded;
        FSharpList<string> elems_ = opt_.Value;
        elems = elems_;
      }
      else {
        elems = FSharpList<string>.Cons(reference, FSharpList<string>.Empty);
      }
    }
    else {
      elems = FSharpList<string>.Cons(reference, FSharpList<string>.Empty);
    }
    FSharpList<string> elems_1 = elems;
    FSharpList<string> xs = elems_1;
    FSharpList<string> tail = xs.TailOrNull;
    // Standard F# list iteration. The loop stops at the empty terminal node, whose tail is null.
    while (tail is not null) {
      string elem = xs.HeadOrDefault;
      // The full reference is passed along with each element, so the error check can relate the
      // expansion back to what was written.
      FSharpOption<Tuple<string, string>> referenceError = tryAuthoredWorkReferenceError(sdf.Project, system, flow, kind, allowObserve, extraBoundNames, reference, elem);
      if (referenceError is not null) {
        FSharpOption<Tuple<string, string>> opt_ = referenceError;
        Tuple<string, string> error = opt_.Value;
        string message = error.Item2;
        string code = error.Item1;
        addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, code, null, "error", path, reference, message, defaultFixHintFor(code));
      }
      xs = tail;
      tail = xs.TailOrNull;
    }
  }

  /// <summary>
  /// Second pass over the same constructs. Each causal link, mutex pair and zone mutex group is
  /// passed to dpi as one group of names, labelled with its kind, in the order links, mutexes,
  /// zones.
  /// </summary>
  internal static void dpj(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string path, FSharpOption<ProjectDecl> projectOpt, SystemDecl system, FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zones) {
    FSharpList<CausalLink> matchValue = links;
    FSharpList<CausalLink> clauses = matchValue;
    while (clauses.TailOrNull is not null) {
      CausalLink link = clauses.HeadOrDefault;
      // Unlike dpk, the names here include every source and target item, exit-role endpoints among
      // them.
      dpi(diags, msgIsDuplicate, declarationKeywords, ctxOpt, path, projectOpt, system, flow, works, "causal link", ListModule.Map(CoreEngine.ItemNameA.Instance, Operators.op_Append(link.Source.Items, link.Target.Items)));
      clauses = clauses.TailOrNull;
    }
    FSharpList<MutexPair> matchValue_1 = mutexes;
    FSharpList<MutexPair> pairs = matchValue_1;
    while (pairs.TailOrNull is not null) {
      MutexPair pair = pairs.HeadOrDefault;
      dpi(diags, msgIsDuplicate, declarationKeywords, ctxOpt, path, projectOpt, system, flow, works, "mutex", FSharpList<string>.Cons(pair.Left, FSharpList<string>.Cons(pair.Right, FSharpList<string>.Empty)));
      pairs = pairs.TailOrNull;
    }
    FSharpList<ZoneMutexDecl> matchValue_2 = zones;
    FSharpList<ZoneMutexDecl> zoneDecls = matchValue_2;
    while (zoneDecls.TailOrNull is not null) {
      ZoneMutexDecl zone = zoneDecls.HeadOrDefault;
      dpi(diags, msgIsDuplicate, declarationKeywords, ctxOpt, path, projectOpt, system, flow, works, "zone_mutex", zone.Members);
      zoneDecls = zoneDecls.TailOrNull;
    }
  }

  /// <summary>
  /// Validates every reference in one system, or in one of its flows when flow is Some. It first
  /// checks each name through dph, with observation not allowed. It then runs the group checks in
  /// dpj. All diagnostics go into the shared diags list in that order.
  /// </summary>
  internal static void dpk(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, SdfSourceContext ctx, SystemDecl system, string sysPath, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, FSharpOption<FlowDecl> flow, FSharpList<WorkDecl> works, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zones) {
    string sysName = system.Name;
    FSharpOption<string> flowNameOpt = (flow is not null) ? FSharpOption<string>.Some(flow.Value.Name) : null;
    // The owner key must match the way ReferenceOrigins was keyed. The flow name is None for
    // references at system level.
    Tuple<string, FSharpOption<string>> owner = new Tuple<string, FSharpOption<string>>(sysName, flowNameOpt);
    string flowPath;
    // Diagnostic paths are "sysPath.flowName" inside a flow and just sysPath otherwise.
    if (flow is not null) {
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
      flowPath = FSharpFunc<string, string>.InvokeFast(format, sysPath, flow.Value.Name);
    }
    else {
      flowPath = sysPath;
    }
    FSharpList<CausalLink> matchValue = links;
    FSharpList<CausalLink> clauses = matchValue;
    while (clauses.TailOrNull is not null) {
      CausalLink link = clauses.HeadOrDefault;
      // Exit-role endpoints are left out both of the names passed to dpg and of the per-reference
      // checks below.
      FSharpList<string> localNames = ListModule.Map(CoreEngine.ItemNameA.Instance, ListModule.Filter(CoreEngine.IsNotExitRole.Instance, Operators.op_Append(link.Source.Items, link.Target.Items)));
      // dpg computes, for each link, mutex or zone, a set of extra bound names from that
      // construct's own names. dph then accepts these names without treating them as errors.
      FSharpSet<string> extraBound = CoreEngine.dpg(ctxOpt, new FSharpOption<ProjectDecl>(ctx.DeclaredProject), system, flow, works, localNames);
      FSharpList<EndpointItem> endpoints = Operators.op_Append(link.Source.Items, link.Target.Items);
      while (endpoints.TailOrNull is not null) {
        EndpointItem item = endpoints.HeadOrDefault;
        if (!(item.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))) {
          dph(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, system, flow, owner, flowPath, "causal link", false, extraBound, item.Ref);
        }
        endpoints = endpoints.TailOrNull;
      }
      clauses = clauses.TailOrNull;
    }
    FSharpList<MutexPair> matchValue_3 = mutexes;
    FSharpList<MutexPair> pairs = matchValue_3;
    while (pairs.TailOrNull is not null) {
      MutexPair pair = pairs.HeadOrDefault;
      // Both sides of a mutex share one bound-name set, which is built from the pair itself.
      FSharpSet<string> extraBound = CoreEngine.dpg(ctxOpt, new FSharpOption<ProjectDecl>(ctx.DeclaredProject), system, flow, works, FSharpList<string>.Cons(pair.Left, FSharpList<string>.Cons(pair.Right, FSharpList<string>.Empty)));
      dph(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, system, flow, owner, flowPath, "mutex", false, extraBound, pair.Left);
      dph(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, system, flow, owner, flowPath, "mutex", false, extraBound, pair.Right);
      pairs = pairs.TailOrNull;
    }
    FSharpList<ZoneMutexDecl> matchValue_4 = zones;
    FSharpList<ZoneMutexDecl> zoneDecls = matchValue_4;
    while (zoneDecls.TailOrNull is not null) {
      ZoneMutexDecl zone = zoneDecls.HeadOrDefault;
      FSharpSet<string> extraBound = CoreEngine.dpg(ctxOpt, new FSharpOption<ProjectDecl>(ctx.DeclaredProject), system, flow, works, zone.Members);
      FSharpList<string> members = zone.Members;
      while (members.TailOrNull is not null) {
        string item = members.HeadOrDefault;
        dph(sdf, diags, msgIsDuplicate, declarationKeywords, ctxOpt, system, flow, owner, flowPath, "zone_mutex", false, extraBound, item);
        members = members.TailOrNull;
      }
      zoneDecls = zoneDecls.TailOrNull;
    }
    // The group pass runs after all per-reference checks and is given the same flowPath and the
    // declared project.
    CoreEngine.dpj(diags, msgIsDuplicate, declarationKeywords, ctxOpt, flowPath, new FSharpOption<ProjectDecl>(ctx.DeclaredProject), system, flow, works, links, mutexes, zones);
  }

  /// <summary>
  /// Maps a system-level reference to an API name of the system, or returns None. The reference is
  /// expanded through ReferenceOrigins under the owner (system name, no flow), or used alone if it
  /// has no expansion. The API name is returned only if every element parses to the same Some name.
  /// </summary>
  internal static FSharpOption<string> dpl(SdfSourceContext ctx, SystemDecl system, string reference) {
    FSharpList<string> elems;
    FSharpOption<FSharpList<string>> matchValue = MapModule.TryFind(new Tuple<Tuple<string, FSharpOption<string>>, string>(new Tuple<string, FSharpOption<string>>(system.Name, null), reference), ctx.ReferenceOrigins);
    if (matchValue is not null) {
      FSharpOption<FSharpList<string>> opt_ = matchValue;
      elems = opt_.Value;
    }
    else {
      elems = FSharpList<string>.Cons(reference, FSharpList<string>.Empty);
    }
    // Distinct makes repeated origins collapse. For example, two elements that both parse to Some
    // "Axis" leave one candidate. A mix of Some "Axis" and None leaves two candidates and gives
    // None.
    FSharpList<FSharpOption<string>> candidates = ListModule.Distinct(ListModule.Map(CoreEngine.ParseOrigin.Instance, elems));
    if (candidates.TailOrNull is not null) {
      FSharpList<FSharpOption<string>> matchValue_1 = candidates;
      if (matchValue_1.HeadOrDefault is not null) {
        FSharpOption<string> maybeApi = matchValue_1.HeadOrDefault;
        // Exactly one distinct candidate is required. An ambiguous mapping returns None instead of
        // picking one.
        if (matchValue_1.TailOrNull.TailOrNull is null) {
          string name = maybeApi.Value;
          // The parsed name counts only if the system actually declares an API with that name.
          if (ListModule.Exists(new CoreEngine.ApiNameEquals(name), system.Apis)) {
            return FSharpOption<string>.Some(name);
          }
        }
      }
    }
    return null;
  }
}
