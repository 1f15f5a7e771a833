/*
 * Works out the scalar type of a dotted guard reference and tests whether a reference points at a
 * Work or Flow of an active system. expressionResolveWithOptions looks up the owning system by
 * index and starts resolveSegmentsType with an empty seen set. resolveSegmentsType walks the
 * segment list and recurses at most into one other matching system. Both the local and the
 * cross-system readings are tried, and a shared ref cell carries an ambiguity Problem back to the
 * caller. A separate helper builds the hint text shown when a guard reads another system's Work
 * directly.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Core
{
  using static GuardExpressions;

  public static partial class CoreEngine
  {
    /// <summary>
    /// Returns None when nothing resolves or when both a local and a qualified reading succeed. In
    /// the second case it also writes a Problem into ambiguousProblemOpt, so None alone does not
    /// mean unresolved.
    /// </summary>
    internal static FSharpOption<ScalarType> resolveSegmentsType(bool allowBareLocalVariable, bool useObservedValueTypes, ProjectDecl project, FSharpList<string> boundNames, Reference reference, FSharpTypeFunc unique, FSharpRef<FSharpOption<Problem>> ambiguousProblemOpt, SystemDecl owner, FSharpOption<int> currentFlow, FSharpSet<string> seen, FSharpList<Segment> segments)
    {
      bool alreadyQualified = SetModule.Exists<string>(CoreEngine.qd.eat, seen);
      if (segments.IsEmpty)
      {
        return null;
      }
      // The list is matched by length: one segment, exactly two with a "variable" or "token"
      // prefix, then the general multi-segment case.
      Segment segment = segments.Head;
      FSharpList<Segment> rest = segments.Tail;
      if (rest.IsEmpty)
      {
        // An indexed single segment skips the bound-name and observe lookups and goes straight to
        // workScalarType.
        if (!segment.Indices.IsEmpty)
        {
          return workScalarType(boundNames, unique, owner, currentFlow, FSharpList<Segment>.Cons(segment, FSharpList<Segment>.Empty));
        }
        string variableName = segment.Name;
        // A name bound in the enclosing expression always resolves to Int32, before any observe,
        // Work or variable lookup.
        if (containsName<string>(variableName, variableName, boundNames))
        {
          return FSharpOption<ScalarType>.Some(ScalarType.Int32);
        }
        FSharpOption<ScalarType> vref = observeNamedScalarType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, owner, currentFlow, seen, ambiguousProblemOpt, segment.Name);
        if (vref == null)
        {
          vref = workScalarType(boundNames, unique, owner, currentFlow, segments);
        }
        if (vref == null)
        {
          // Bare local variables are a last resort and apply only when the caller opts in.
          if (allowBareLocalVariable)
          {
            return variableScalarType(unique, owner, segment.Name);
          }
          return null;
        }
        return vref;
      }
      if (rest.Tail.IsEmpty)
      {
        Segment head = rest.Head;
        // Tests RawName rather than Name, and neither segment may carry indices. For example,
        // "variable.speed" gives variableScalarType(speed), while "variable[0].speed" falls
        // through to the general case.
        bool matchValue = segment.RawName == "variable" && segment.Indices.IsEmpty ? head.Indices.IsEmpty : false;
        if (matchValue)
        {
          return variableScalarType(unique, owner, head.Name);
        }
        // The token form is not honoured once a qualified hop has been recorded in seen.
        bool matchValue1 = !alreadyQualified && segment.RawName == "token" && segment.Indices.IsEmpty ? head.Indices.IsEmpty : false;
        if (matchValue1)
        {
          return productFieldScalarType(project, unique, head.Name);
        }
      }
      // The local reading is computed before the system lookup so that the two can be compared for
      // ambiguity afterwards.
      FSharpOption<ScalarType> local = workScalarType(boundNames, unique, owner, currentFlow, segments);
      FSharpList<SystemDecl> candidates = alreadyQualified
        ? FSharpList<SystemDecl>.Empty
        : ListModule.Filter<SystemDecl>(new CoreEngine.qm(boundNames, segment), project.Systems);
      // Zero or several matching systems both count as no target, leaving only the local reading.
      FSharpOption<SystemDecl> matchTarget = tryExactlyOne<SystemDecl>(candidates);
      if (matchTarget == null)
      {
        return local;
      }
      SystemDecl target = matchTarget.Value;
      // Adds a marker for the target to seen; alreadyQualified is computed from seen on the
      // recursive call.
      FSharpSet<string> qualifiedSeen = seen.Add(string.Concat(target.Name, "\u001F@qualified"));
      FSharpOption<ScalarType> qualified;
      // If the remainder is one unindexed name that matches exactly one observe of the target,
      // only that segment is resolved, with the original seen set. The recursion runs against the
      // target with no current flow.
      if (rest.Tail.IsEmpty && rest.Head.Indices.IsEmpty
          && tryExactlyOne<ObserveDecl>(ListModule.Filter<ObserveDecl>(new CoreEngine.ObserveHasName(rest.Head.Name), target.Observes)) != null)
      {
        qualified = resolveSegmentsType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, ambiguousProblemOpt, target, null, seen, FSharpList<Segment>.Cons(rest.Head, FSharpList<Segment>.Empty));
      }
      else
      {
        qualified = resolveSegmentsType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, ambiguousProblemOpt, target, null, qualifiedSeen, rest);
      }
      if (qualified == null)
      {
        return local;
      }
      // Both readings succeeding is treated as an error rather than a preference for either one.
      if (local != null)
      {
        string message = string.Format("Ambiguous qualified reference '{0}': matches both System '{1}' and local Flow '{2}'", GuardExpressions.referenceText(reference), target.Name, segment.Name);
        ambiguousProblemOpt.contents = FSharpOption<Problem>.Some(new Problem(ProblemKind.Unresolved, reference.Token, message));
        return null;
      }
      return qualified;
    }

    [CompilationArgumentCounts(new int[]{1, 1, 1, 1, 1, 1, 1})]
    internal static FSharpResult<ScalarType, Problem> expressionResolveWithOptions(bool allowBareLocalVariable, bool useObservedValueTypes, ProjectDecl project, int systemIndex, FSharpOption<int> flowIndex, FSharpList<string> boundNames, Reference reference)
    {
      // ambiguousProblemOpt is a mutable cell shared by the whole recursion and also passed to
      // observeNamedScalarType; it starts empty.
      FSharpTypeFunc unique = CoreEngine.ListOptionTypeFunc.Instance;
      FSharpRef<FSharpOption<Problem>> ambiguousProblemOpt = new FSharpRef<FSharpOption<Problem>>(null);
      // A systemIndex outside project.Systems yields the same dcb fallback as an unresolved
      // reference.
      FSharpOption<SystemDecl> matchValue = ListModule.TryItem<SystemDecl>(systemIndex, project.Systems);
      if (matchValue != null)
      {
        SystemDecl owner = matchValue.Value;
        FSharpOption<ScalarType> matchValue1 = resolveSegmentsType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, ambiguousProblemOpt, owner, flowIndex, SetModule.Empty<string>(), reference.Segments);
        if (matchValue1 != null)
        {
          return FSharpResult<ScalarType, Problem>.NewOk(matchValue1.Value);
        }
        else
        {
          // A recorded ambiguity takes precedence over the generic dcb fallback.
          FSharpOption<Problem> matchValue2 = ambiguousProblemOpt.contents;
          if (matchValue2 != null)
          {
            return FSharpResult<ScalarType, Problem>.NewError(matchValue2.Value);
          }
          else
          {
            return dcb(reference, null);
          }
        }
      }
      else
      {
        return dcb(reference, null);
      }
    }

    /// <summary>
    /// Returns Some only for a one-element list. For example, [a] gives Some a, while [] and [a; b]
    /// both give None.
    /// </summary>
    internal static FSharpOption<T> tryExactlyOne<T>(FSharpList<T> items)
    {
      if (!items.IsEmpty && items.Tail.IsEmpty)
      {
        return FSharpOption<T>.Some(items.Head);
      }
      return null;
    }

    /// <summary>
    /// Returns true only for an ActiveSystem owner whose parts name a Work (one segment) or a
    /// Flow-related pair (two segments). Three or more segments are always false.
    /// </summary>
    internal static bool referencesLocalWorkOrFlow(FSharpTypeFunc unique, SystemDecl owner, FSharpList<Segment> parts, FSharpOption<int> currentFlow)
    {
      bool matchValue;
      // A single unindexed name matching exactly one observe of the owner is an observation read,
      // not a Work reference.
      if (!parts.IsEmpty && parts.Tail.IsEmpty && parts.Head.Indices.IsEmpty)
      {
        FSharpList<ObserveDecl> observations = ListModule.Filter<ObserveDecl>(new CoreEngine.ObserveHasName(parts.Head.Name), owner.Observes);
        matchValue = tryExactlyOne<ObserveDecl>(observations) != null;
      }
      else
      {
        matchValue = false;
      }
      bool hasReservedColleagueObservationRefs = matchValue;
      if (!owner.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer) || hasReservedColleagueObservationRefs)
      {
        return false;
      }
      if (parts.IsEmpty)
      {
        return false;
      }
      if (parts.Tail.IsEmpty)
      {
        Segment segment = parts.Head;
        FSharpList<WorkDecl> works;
        // With a flow index, only that flow's Works are searched; an index out of range searches
        // nothing, so the result is false.
        if (currentFlow != null)
        {
          FSharpOption<FlowDecl> flow = ListModule.TryItem<FlowDecl>(currentFlow.Value, owner.Flows);
          works = flow != null ? flow.Value.Works : FSharpList<WorkDecl>.Empty;
        }
        else
        {
          works = owner.Works;
        }
        return ListModule.Exists<WorkDecl>(new CoreEngine.WorkNamed(segment.Name), works);
      }
      if (!parts.Tail.Tail.IsEmpty)
      {
        return false;
      }
      return ListModule.Exists<FlowDecl>(new CoreEngine.qx(parts.Tail.Head, parts.Head), owner.Flows);
    }

    internal static bool listContains<T>(string value, T e, FSharpList<string> xs1)
    {
      // Linear scan with ordinal string equality; an empty list gives false.
      while (!xs1.IsEmpty)
      {
        if (value == xs1.Head)
        {
          return true;
        }
        xs1 = xs1.Tail;
      }
      return false;
    }

    internal static bool referencesActiveSystemWorkOrFlow(ProjectDecl project, FSharpOption<int> flowIndex, FSharpOption<SystemDecl> current, Reference reference)
    {
      FSharpTypeFunc unique = CoreEngine.ListOptionTypeFunc.Instance;
      FSharpList<Segment> parts = reference.Segments;
      // A reference with no owning system or no segments never counts as a Work or Flow reference.
      if (current == null || parts.IsEmpty)
      {
        return false;
      }
      Segment segment = parts.Head;
      FSharpList<string> reservedKinds = ListModule.OfArray<string>(new string[]{"variable", "token"});
      // References prefixed with "variable" or "token" are excluded outright.
      if (listContains<string>(segment.RawName, segment.RawName, reservedKinds))
      {
        return false;
      }
      FSharpList<Segment> restParts1 = parts.Tail;
      FSharpOption<SystemDecl> matchValue1 = tryExactlyOne<SystemDecl>(ListModule.Filter<SystemDecl>(new CoreEngine.SystemMatchesOwner(segment), project.Systems));
      // If the head names exactly one system and more segments follow, the remainder is checked in
      // that system with no flow scope. Otherwise the whole reference is checked against the
      // current system and flow.
      if (matchValue1 != null && !restParts1.IsEmpty)
      {
        return referencesLocalWorkOrFlow(unique, matchValue1.Value, restParts1, null);
      }
      return referencesLocalWorkOrFlow(unique, current.Value, reference.Segments, flowIndex);
    }

    internal static string crossSystemWorkReadMessage(string languageVersion, ProjectDecl project, Reference reference, FSharpList<Segment> rest, Segment first, Unit unitVar)
    {
      // The observation name is always the last segment.
      string observationName = ListModule.Last<Segment>(reference.Segments).Name;
      string sourceWorkName;
      // When rest has exactly two segments, its first segment is the source Work name. Otherwise
      // the first flow of the target system matching observationName is used, or a placeholder
      // literal if none matches. ListModule.Find throws if no system matches first.
      if (!rest.IsEmpty && !rest.Tail.IsEmpty && rest.Tail.Tail.IsEmpty)
      {
        sourceWorkName = rest.Head.Name;
      }
      else
      {
        SystemDecl targetSystem = ListModule.Find<SystemDecl>(new CoreEngine.SystemMatchesOwner(first), project.Systems);
        FSharpOption<FlowDecl> matchValue1 = ListModule.TryFind<FlowDecl>(new CoreEngine.FlowContainsWork(observationName), targetSystem.Flows);
        sourceWorkName = matchValue1 != null ? matchValue1.Value.Name : "<흐름>";
      }
      // The two message formats differ only in the suggested when-clause syntax. Both strings
      // start with a space so they can be appended to another message.
      if (languageVersion == "ds2/v1")
      {
        return string.Format(" 다른 시스템 '{0}' 의 Work 는 가드에서 직접 읽을 수 없다. '{1}' 에 'observe {2}됨 = {3}.{4};' 을 선언하고 'when {5}.{6}됨 == true;' 로 읽는다.",
          first.Name, first.Name, observationName, sourceWorkName, observationName, first.Name, observationName);
      }
      return string.Format(" 다른 시스템 '{0}' 의 Work 는 가드에서 직접 읽을 수 없다. '{1}' 에 'observe {2}됨 = {3}.{4};' 을 선언하고 'when ({5}.{6}됨 = true)' 로 읽는다.",
        first.Name, first.Name, observationName, sourceWorkName, observationName, first.Name, observationName);
    }
  }
}
