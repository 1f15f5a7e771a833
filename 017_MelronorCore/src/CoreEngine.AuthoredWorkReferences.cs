/*
 * Checks authored work references against a project's systems, flows and works, and reports
 * failures as an optional (code, message) pair where null means the reference is accepted. dbo
 * finds the lexical scope of a standalone reference and passes its origin text to
 * tryAuthoredWorkReferenceError, which splits it into segments. dbn then handles a leading system
 * name and blocks direct references into other systems, and dbm matches the remaining segments to
 * works. The other helpers read a shared SdfSourceContext ref to turn coordinate selectors into
 * index bindings and to settle legacy reference origins. dbs checks a selector against declared
 * array sizes; dbr and dbs return Result values carrying (code, text, flag) triples.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Matches the segments left after any system prefix to works; each segment is a name with an
    /// optional selector. Only lengths one and two are handled by shape, and every other list ends
    /// in the generic scoped-reference error.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> dbm(SystemDecl system, FSharpOption<FlowDecl> flow, string kind, bool allowObserve, FSharpSet<string> extraBoundNames, string reference, FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> candidate) {
      if ((candidate.TailOrNull != null)) {
        FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> _source_ = candidate;
        if ((_source_.TailOrNull.TailOrNull == null)) {
          Tuple<string, FSharpOption<FSharpList<string>>> binding = _source_.HeadOrDefault;
          string name = binding.Item1;
          // A bare name can stand for an observe rather than a work, but only when the caller
          // allows it. In that case the reference is accepted without any work lookup.
          if (binding.Item2 == null && allowObserve && ListModule.Exists(FuncConvert.FromFunc<ObserveDecl, bool>(observe => StringComparer.Ordinal.Equals(observe.Name, name)), system.Observes))
            return null;
          // Inside a flow, only that flow's works are searched, so a same-named work elsewhere in
          // the system is never considered.
          if ((flow is null) == false) {
            FlowDecl flow_1 = flow.Value;
            return workReferenceError(kind, extraBoundNames, reference, flow_1.Works, binding.Item1, binding.Item2);
          }
          // Outside a flow, the search covers the system's own works followed by every flow's
          // works, so the same name in two places gives two matches.
          FSharpList<WorkDecl> matches = ListModule.Filter(FuncConvert.FromFunc<WorkDecl, bool>(work => StringComparer.Ordinal.Equals(work.Name, binding.Item1)), ListModule.Append(system.Works, ListModule.Collect(FuncConvert.FromFunc<FlowDecl, FSharpList<WorkDecl>>(owner => owner.Works), system.Flows)));
          if ((matches.TailOrNull == null)) {
            // The scope-specific message is reserved for standalone references. An empty match for
            // any other kind falls through to the ambiguity message below.
            if (string.Equals(kind, "standalone reference", StringComparison.Ordinal)) {
              FSharpFunc<string, FSharpFunc<string, string>> k = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Undefined work reference '%s' in %s at this lexical scope"));
              return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E005", FSharpFunc<string, string>.InvokeFast<string>(k, reference, kind)));
            }
          }
          else if ((matches.TailOrNull.TailOrNull == null)) {
            // Exactly one match is passed on as a one-item list, so workReferenceError sees the
            // same shape as in the flow branch.
            WorkDecl item = matches.HeadOrDefault;
            return workReferenceError(kind, extraBoundNames, reference, FSharpList<WorkDecl>.Cons(item, FSharpList<WorkDecl>.Empty), binding.Item1, binding.Item2);
          }
          // This is reached for several matches, or for no match when the kind is not a standalone
          // reference. For example, a work "Run" declared both in the system and in a flow gives
          // two matches and ends here.
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E005", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Undefined or ambiguous API work reference '%s'; use an explicit Flow.Work path")).Invoke(reference)));
        }
        // This branch is reached only with two or more segments, and the condition narrows it to
        // exactly two. The first segment, which must have no selector, is taken as the flow name
        // and the second as its work.
        if (_source_.HeadOrDefault.Item2 == null && (_source_.TailOrNull.TailOrNull.TailOrNull == null)) {
          Tuple<string, FSharpOption<FSharpList<string>>> binding = _source_.TailOrNull.HeadOrDefault;
          string name = _source_.HeadOrDefault.Item1;
          return flowWorkReferenceError(system, kind, extraBoundNames, reference, name, binding);
        }
      }
      // This covers an empty list, three or more segments, and a two-segment list whose first
      // segment carries a selector.
      return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E005", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Undefined scoped work reference '%s'")).Invoke(reference)));
    }

    /// <summary>
    /// Strips a leading segment naming the current system before delegating to dbm, after checking
    /// that segment's selector against the system's dimensions.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> dbn(ProjectDecl project, SystemDecl system, FSharpOption<FlowDecl> flow, string kind, bool allowObserve, FSharpSet<string> extraBoundNames, string reference, FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> parts, Unit unitVar) {
      if ((parts.TailOrNull == null) == false) {
        FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> _source_ = parts;
        string head = _source_.HeadOrDefault.Item1;
        FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> rest = _source_.TailOrNull;
        // The system name is compared with exact case. A single segment that equals the system
        // name is not stripped; it is matched as a work name.
        if (string.Equals(head, system.Name, StringComparison.Ordinal) && (rest.TailOrNull == null) == false) {
          FSharpOption<FSharpList<string>> selected = _source_.HeadOrDefault.Item2;
          // A coordinate error on the system segment is returned before any work lookup, so a bad
          // selector hides any error in the rest of the path.
          FSharpOption<Tuple<string, string>> coordinateError = authoredCoordinateError(reference, system.Dimensions, null, extraBoundNames, selected);
          if ((coordinateError is null) == false) {
            return FSharpOption<Tuple<string, string>>.Some(coordinateError.Value);
          }
          return dbm(system, flow, kind, allowObserve, extraBoundNames, reference, rest);
        }
        // Here the comparisons ignore case. "other.Run", for example, is refused when a system
        // named "Other" exists and no flow of the current system is called "other". Because the
        // current system is also in project.Systems, a prefix that differs from its name only in
        // case is refused the same way.
        if (_source_.Length > 1 && ListModule.Exists(FuncConvert.FromFunc<SystemDecl, bool>(item => StringComparer.OrdinalIgnoreCase.Equals(item.Name, head)), project.Systems) && ListModule.Exists(FuncConvert.FromFunc<FlowDecl, bool>(item => StringComparer.OrdinalIgnoreCase.Equals(item.Name, head)), system.Flows) == false) {
          string text = "DS2-E008";
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(text, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Cross-system direct work reference '%s' is prohibited; use an API call")).Invoke(reference)));
        }
      }
      // Anything not caught above, including a single segment, goes to dbm unchanged.
      return dbm(system, flow, kind, allowObserve, extraBoundNames, reference, parts);
    }

    /// <summary>
    /// The segments come from the origin text, while messages quote the reference text. If either
    /// text contains an invalid placeholder, or nt.dzz holds for any segment, no error is reported
    /// here.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1, 1 })]
    internal static FSharpOption<Tuple<string, string>> tryAuthoredWorkReferenceError(ProjectDecl project, SystemDecl system, FSharpOption<FlowDecl> flow, string kind, bool allowObserve, FSharpSet<string> extraBoundNames, string reference, string origin) {
      FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> parts = authoredReferenceParts(origin);
      if (containsInvalidPlaceholder(reference) || (containsInvalidPlaceholder(origin) || ListModule.Exists(nt.dzz, parts)))
        return null;
      return dbn(project, system, flow, kind, allowObserve, extraBoundNames, reference, parts, null);
    }

    /// <summary>
    /// Returns no diagnostics or exactly one error diagnostic for a standalone reference. Its
    /// position runs from the reference's first token to its last.
    /// </summary>
    internal static IEnumerable<Diagnostic> dbo(ProjectDecl project, StandaloneReference reference, Unit unitVar) {
      System.Tuple<int, FSharpOption<int>> location = reference.ScopeKey;
      int systemIndex = location.Item1;
      FSharpOption<int> optional = location.Item2;
      FSharpOption<Tuple<SystemDecl, FSharpOption<FlowDecl>>> scope;
      {
        // ScopeKey holds a zero-based system index and an optional flow index. TryItem returns
        // none for an index out of range, so a stale index leads to the unresolved-owner error
        // instead of an exception.
        var _target_3 = ListModule.TryItem(systemIndex, project.Systems);
        if (_target_3 is null) {
          scope = null;
        } else {
          SystemDecl system = _target_3.Value;
          // A missing flow index places the reference at system level; a flow index that does not
          // resolve gives no scope at all.
          if (optional is null) {
            scope = FSharpOption<Tuple<SystemDecl, FSharpOption<FlowDecl>>>.Some(new Tuple<SystemDecl, FSharpOption<FlowDecl>>(system, null));
          }
          else {
            var _target_4 = ListModule.TryItem(optional.Value, system.Flows);
            if (_target_4 is null) {
              scope = null;
            } else {
              FlowDecl flow = _target_4.Value;
              scope = FSharpOption<Tuple<SystemDecl, FSharpOption<FlowDecl>>>.Some(new Tuple<SystemDecl, FSharpOption<FlowDecl>>(system, FSharpOption<FlowDecl>.Some(flow)));
            }
          }
        }
      }
      string issue;
      FSharpOption<Tuple<string, string>> error = null;
      // With no scope, the diagnostic's issue field holds the fixed text "source" instead of a
      // dotted owner path.
      if (scope is null) {
        issue = "source";
        error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E005", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Cannot resolve the lexical owner of standalone reference '%s'.")).Invoke(reference.Reference)));
      }
      else {
        SystemDecl system = scope.Value.Item1;
        FSharpOption<FlowDecl> flow = scope.Value.Item2;
        // Builds the owner label from the resolved names, for example project "P", system "S" and
        // flow "F" give "P.S.F", and without a flow "P.S".
        string singularText = flow is null
          ? FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s")), project.Name, system.Name)
          : FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")), project.Name, system.Name, flow.Value.Name);
        issue = singularText;
        // Observes are never accepted for standalone references, and there are no extra bound
        // names. The kind text switches on the lexical-scope message in dbm.
        error = tryAuthoredWorkReferenceError(project, system, flow, "standalone reference", false, SetModule.Empty<string>(), reference.Reference, reference.Origin);
      }
      if (error is null) {
        return SeqModule.Empty<Diagnostic>();
      }
      else {
        Tuple<string, string> result_1 = error.Value;
        string root = result_1.Item2;
        string id = result_1.Item1;
        // The spec code and fix hint are both derived from the error id, so each code has one
        // fixed spec code and hint.
        return SeqModule.Singleton<Diagnostic>(new Diagnostic(id, defaultSpecCodeFor(id), "error", issue, reference.FirstToken.duq, reference.FirstToken.dur, reference.LastToken.dus, reference.LastToken.dut, root, defaultFixHintFor(id)));
      }
    }

    /// <summary>
    /// Formats coordinates as a bracketed list with commas and no spaces: [2,1] gives "[2,1]" and
    /// an empty list gives "".
    /// </summary>
    internal static string dbp(FSharpList<int> coords) {
      if ((coords.TailOrNull == null)) {
        return "";
      }
      return String.Concat(new string[]
      {
        "[",
        string.Join(",", (IEnumerable<string>)ListModule.Map(FuncConvert.FromFunc<int, string>(n => n.ToString()), coords)),
        "]"
      });
    }

    /// <summary>
    /// Binds dimension names to coordinates for a system named in the shared context. An unknown
    /// name counts as having no dimensions.
    /// </summary>
    internal static FSharpMap<string, int> dbq(global::Microsoft.FSharp.Core.FSharpRef<SdfSourceContext> ctx, string name, FSharpList<int> coords) {
      FSharpList<string> dims;
      {
        var _target_6 = MapModule.TryFind(name, (ctx.contents).SystemIndexNames);
        FSharpList<string> empty = FSharpList<string>.Empty;
        if (_target_6 is null) {
          dims = empty;
        } else {
          var value = _target_6;
          dims = value.Value;
        }
      }
      // The binding is made only when the counts agree. Negative coordinates are dropped, so dims
      // ["i","j"] with coords [2,-1] give {i: 2}. When the counts differ, the result is empty.
      if (dims.Length == coords.Length)
        return MapModule.OfList(ListModule.Filter(FuncConvert.FromFunc<Tuple<string, int>, bool>(_arg2 => _arg2.Item2 >= 0), ListModule.Zip(dims, coords)));
      return MapModule.Empty<string, int>();
    }

    /// <summary>
    /// Resolves a legacy reference text through its recorded origins for a system and optional
    /// flow. It succeeds only when every origin resolves and all of them agree on one segment path.
    /// </summary>
    internal static FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>> dbr(global::Microsoft.FSharp.Core.FSharpRef<SdfSourceContext> ctx, string sys, FSharpOption<string> flow, string raw, FSharpMap<string, int> bindings) {
      FSharpList<string> source;
      {
        // The key is ((system, flow), raw). Without a recorded entry, the raw text is its own only
        // origin.
        var _target_7 = MapModule.TryFind(new System.Tuple<System.Tuple<string, FSharpOption<string>>, string>(new System.Tuple<string, FSharpOption<string>>(sys, flow), raw), (ctx.contents).ReferenceOrigins);
        FSharpList<string> singleton = FSharpList<string>.Cons(raw, FSharpList<string>.Empty);
        if (_target_7 is null) {
          source = singleton;
        } else {
          var value = _target_7;
          source = value.Value;
        }
      }
      // Each origin goes through resolve, built from raw and the index bindings.
      FSharpFunc<string, FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>> resolve = new oq(raw, bindings);
      FSharpList<FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>> matches = ListModule.Map(resolve, source);
      {
        // The first failing origin in list order decides the error, even if other origins would
        // resolve.
        var _target_8 = ListModule.TryPick(FuncConvert.FromFunc<FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>, FSharpOption<Tuple<string, string, bool>>>(item => item.IsError ? FSharpOption<Tuple<string, string, bool>>.Some(item.ErrorValue) : null), matches);
        if ((_target_8 is null) == false) {
          var error = _target_8;
          return FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>.NewError(error.Value);
        }
      }
      // Identical rvelterias collapse, so several aliases leading to the same path are not
      // ambiguous.
      FSharpList<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>> choices = ListModule.Distinct(ListModule.Choose(FuncConvert.FromFunc<FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>, FSharpOption<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>>(item => item.IsOk ? FSharpOption<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>.Some(item.ResultValue) : null), matches));
      {
        var _target_9 = choices;
        // The result is Ok only when exactly one distinct path remains. Both zero paths, which
        // happens when the recorded origin list is empty, and two or more paths fall through to
        // the error below.
        if ((_target_9.TailOrNull != null) && (_target_9.TailOrNull.TailOrNull == null)) {
          FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>> item = _target_9.HeadOrDefault;
          return FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>.NewOk(item);
        }
      }
      string explanation = String.Concat(new string[]
      {
        "Distinct authored segment paths share legacy reference '",
        raw,
        "'; no ambiguous binding is issued"
      });
      return FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>>.NewError(new System.Tuple<string, string, bool>("CALL-E422_UNSUPPORTED", explanation, true));
    }

    /// <summary>
    /// Chooses and checks the instance coordinates for a declaration with the given sizes; an empty
    /// sizes list means a scalar.
    /// </summary>
    internal static FSharpResult<FSharpList<int>, Tuple<string, string, bool>> dbs(string label, FSharpList<int> sizes, FSharpOption<FSharpList<int>> selected, FSharpList<int> inherited) {
      FSharpOption<FSharpList<int>> requested;
      {
        // An explicit selector always wins over the inherited one, even if it is empty. Inherited
        // coordinates count only when the list is non-empty.
        if ((selected is null) == false) {
          requested = selected;
        } else if ((inherited.TailOrNull == null) == false) {
          requested = FSharpOption<FSharpList<int>>.Some(inherited);
        } else {
          requested = null;
        }
      }
      // A scalar accepts no selector at all; even an explicit empty selector gives DS2-E013.
      if (sizes.TailOrNull == null) {
        if ((requested is null) == false) {
          string explanation = String.Concat("Selector on scalar declaration: ", label);
          return FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewError(new System.Tuple<string, string, bool>("DS2-E013", explanation, false));
        }
        return FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewOk(FSharpList<int>.Empty);
      }
      // An array with neither an explicit nor an inherited selector is reported with the CALL code
      // and flag true, not as a DS2 error.
      if (requested is null) {
        string explanation = String.Concat("Array declaration requires an exact instance selector: ", label);
        return FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewError(new System.Tuple<string, string, bool>("CALL-E422_UNSUPPORTED", explanation, true));
      }
      FSharpList<int> coords = requested.Value;
      // The rank must match before bounds are checked. For example, sizes [3,2] with inherited
      // [2,1] pass to the bounds check, while [2] fails here.
      if ((coords.Length == sizes.Length) == false) {
        string explanation = String.Concat("Selector rank differs from declaration: ", label);
        return FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewError(new System.Tuple<string, string, bool>("DS2-E013", explanation, false));
      }
      // Coordinates are one-based and each may equal its size, so size 3 accepts 1 to 3. A
      // negative size rejects every value.
      if (ListModule.ForAll2(FuncConvert.FromFunc<int, int, bool>((value, max) => value >= 1 && value <= max), coords, sizes)) {
        return FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewOk(coords);
      }
      {
        string explanation = String.Concat("Selector is outside declared bounds: ", label);
        return FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewError(new System.Tuple<string, string, bool>("DS2-E014", explanation, false));
      }
    }
  }
}
