/*
 * Resolves names from an I/O address path against a parsed source context and turns them into
 * address owners, source snippets and error diagnostics. The shared ref cell ctxOpt carries the
 * optional context, and every lookup returns None when that cell is empty. doe finds a system
 * first; dof and dog then index a variable or observe inside it, while doh picks flow and work and
 * dok maps that result plus a logical call index to a call address. Every lookup goes through dod,
 * so a missing or ambiguous name yields None rather than an arbitrary pick.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;

using FlowWorkDeclarationContext = System.Tuple<Microsoft.FSharp.Core.FSharpOption<int>, Microsoft.FSharp.Collections.FSharpList<WorkDecl>>;

public static partial class CoreEngine {
  /// <summary>
  /// Returns the line number and exact source text of the declaration that path and name point at,
  /// or None. The token span comes from dny, and the text is cut only when the span starts and ends
  /// on one line. The caller must pass Some as matchValue, because .Value is read without a check.
  /// </summary>
  internal static FSharpOption<Tuple<int, string>> dnz(FSharpSet<string> declarationKeywords, string[] rawLines, string path, string name, FSharpOption<SdfSourceContext> matchValue, Microsoft.FSharp.Core.Unit unitVar) {
    var sourceContext = matchValue.Value;
    var tokens = sourceContext.Tokens;
    // Bracketed segments are removed before splitting, so "Sys.Flow[2]/Work" becomes
    // "Sys.Flow/Work".
    var safePath = path == null ? "" : System.Text.RegularExpressions.Regex.Replace(path, @"\[[^\]]*\]", "");
    // The first segment is dropped. In the example above, ["Sys","Flow","Work"] becomes
    // ["Flow","Work"]. An empty path gives a null tail, which falls back to the empty list.
    var childPrefix = Microsoft.FSharp.Collections.ArrayModule.ToList<string>(safePath.Split(new char[]{'.', '/'}, StringSplitOptions.RemoveEmptyEntries)).TailOrNull ?? Microsoft.FSharp.Collections.FSharpList<string>.Empty;
    var searchPrefix = declarationKeywords;
    var searchStart = 0;
    var searchEnd = tokens.Length;
    // name is appended only when it is not already the last segment. With name "Work" the path
    // stays ["Flow","Work"]; with name "Call" it becomes ["Flow","Work","Call"].
    var fullPath = object.Equals(ListModule.TryLast<string>(childPrefix), FSharpOption<string>.Some(name)) ? childPrefix : ListModule.Append<string>(childPrefix, FSharpList<string>.Cons(name, FSharpList<string>.Empty));
    // The search covers the whole token array, from index 0 up to an exclusive end of
    // tokens.Length.
    var spanOpt = dny(searchPrefix, tokens, new Tuple<int, int>(searchStart, searchEnd), fullPath);
    if (spanOpt != null) {
      var span = spanOpt.Value;
      if (span.Item2 > span.Item1) {
        var startIndex = span.Item1;
        var endIndex = span.Item2;
        var first = tokens[startIndex];
        var last = tokens[endIndex - 1];
        // Multi-line spans produce None, because a single raw line is all that can be returned.
        if (first.duq == last.dus) {
          var lineText = sourceLineAt(rawLines, first.duq);
          // dur and dut act as 1-based columns, with dut one past the end. For dur=5 and dut=12
          // the result is Substring(4, 7), which covers columns 5 to 11. The bounds checks stop
          // Substring from throwing on a line that is too short or a span that is reversed.
          if (first.dur >= 1 && last.dut - 1 <= lineText.Length && last.dut > first.dur) {
            return FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(first.duq, lineText.Substring(first.dur - 1, last.dut - first.dur)));
          } else {
            return null;
          }
        } else {
          return null;
        }
      } else {
        return null;
      }
    } else {
      return null;
    }
  }

  /// <summary>
  /// Returns the head only when the list has exactly one element. An empty list has a null tail,
  /// and a list of two or more has a non-null tail of its tail, so both give None.
  /// </summary>
  internal static FSharpOption<T> dod<T>(FSharpList<T> items) {
    if (items.TailOrNull != null && (items.TailOrNull.TailOrNull == null)) {
      var single = items.HeadOrDefault;
      return FSharpOption<T>.Some(single);
    } else {
      return null;
    }
  }

  /// <summary>
  /// Finds the single system in the context whose name matches systemName and returns the context,
  /// the system's position in Systems, and the declaration. It returns None when the context is
  /// absent or when zero or several systems match.
  /// </summary>
  internal static FSharpOption<Tuple<SdfSourceContext, int, SystemDecl>> doe(FSharpTypeFunc uniqueOrigin, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string systemName) {
    if (ctxOpt.contents != null) {
    } else {
      return null;
    }
    var contextOpt = ctxOpt.contents;
    var ctx = contextOpt.Value;
    // The list is indexed before filtering, so the position returned is the system's index in the
    // full Systems list, not in the filtered one.
    var systemOpt = dod<Tuple<int, SystemDecl>>(ListModule.Filter<Tuple<int, SystemDecl>>(new CoreEngine.IndexedSystemHasName(systemName), ListModule.Indexed<SystemDecl>(ctx.DeclaredProject.Systems)));
    if (systemOpt != null) {
    } else {
      return null;
    }
    var foundSystem = systemOpt;
    var systemDeclaration = foundSystem.Value;
    return FSharpOption<Tuple<SdfSourceContext, int, SystemDecl>>.Some(Tuple.Create(ctx, systemDeclaration.Item1, systemDeclaration.Item2));
  }

  /// <summary>
  /// Builds a variable address from the system index and the variable's position in
  /// system.Variables. A missing or duplicated variable name gives None.
  /// </summary>
  internal static FSharpOption<IoAddressOwner> dof(FSharpTypeFunc uniqueOrigin, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string systemName, string variableName) {
    var systemDeclarationOpt = doe(uniqueOrigin, ctxOpt, systemName);
    if (systemDeclarationOpt != null) {
    } else {
      return null;
    }
    var foundDeclaration = systemDeclarationOpt;
    var declaration = foundDeclaration.Value;
    var systemIndex = declaration.Item2;
    var system = declaration.Item3;
    var variableOpt = dod<Tuple<int, VariableDecl>>(ListModule.Filter<Tuple<int, VariableDecl>>(new CoreEngine.VariableNameMatches(variableName), ListModule.Indexed<VariableDecl>(system.Variables)));
    if (variableOpt != null) {
    } else {
      return null;
    }
    var foundVariable = variableOpt;
    var variableDeclaration = foundVariable.Value;
    return FSharpOption<IoAddressOwner>.Some(IoAddressOwner.NewVariableIoAddress(systemIndex, variableDeclaration.Item1));
  }

  /// <summary>
  /// Works like dof but over system.Observes, producing an observe address.
  /// </summary>
  internal static FSharpOption<IoAddressOwner> dog(FSharpTypeFunc uniqueOrigin, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string systemName, string observeName) {
    var systemDeclarationOpt = doe(uniqueOrigin, ctxOpt, systemName);
    if (systemDeclarationOpt != null) {
    } else {
      return null;
    }
    var foundDeclaration = systemDeclarationOpt;
    var declaration = foundDeclaration.Value;
    var systemIndex = declaration.Item2;
    var system = declaration.Item3;
    var observeOpt = dod<Tuple<int, ObserveDecl>>(ListModule.Filter<Tuple<int, ObserveDecl>>(new CoreEngine.ObserveNameMatches(observeName), ListModule.Indexed<ObserveDecl>(system.Observes)));
    if (observeOpt != null) {
    } else {
      return null;
    }
    var foundObserve = observeOpt;
    var observeDeclaration = foundObserve.Value;
    return FSharpOption<IoAddressOwner>.Some(IoAddressOwner.NewObserveIoAddress(systemIndex, observeDeclaration.Item1));
  }

  /// <summary>
  /// Resolves a work inside a system, or inside one of its flows, to its indices and name. The
  /// caller must pass Some as option. The result feeds dok.
  /// </summary>
  internal static FSharpOption<Tuple<SdfSourceContext, int, FSharpOption<int>, int, string>> doh(FSharpTypeFunc uniqueOrigin, string systemName, FSharpOption<string> flowName, WorkDecl work, FSharpOption<Tuple<SdfSourceContext, int, SystemDecl>> option, Microsoft.FSharp.Core.Unit unitVar) {
    var systemDeclaration = option.Value;
    var ctx = systemDeclaration.Item1;
    var systemIndex = systemDeclaration.Item2;
    var system = systemDeclaration.Item3;
    FSharpOption<FlowWorkDeclarationContext> flowOpt;
    // Without a flow name, the system's own Works list is searched and the flow index stays None.
    if (flowName == null) {
      flowOpt = FSharpOption<FlowWorkDeclarationContext>.Some(new Tuple<FSharpOption<int>, FSharpList<WorkDecl>>(null, system.Works));
    } else {
      var someFlowName = flowName;
      var target = someFlowName.Value;
      // With a flow name, exactly one flow must carry that name. Otherwise flowOpt is None and the
      // method returns None.
      var flowsOpt = dod<Tuple<int, FlowDecl>>(ListModule.Filter<Tuple<int, FlowDecl>>(FuncConvert.FromFunc<Tuple<int, FlowDecl>, bool>(indexed => string.Equals(indexed.Item2.Name, target)), ListModule.Indexed<FlowDecl>(system.Flows)));
      if (flowsOpt != null) {
        var foundFlow = flowsOpt;
        var flowIndexed = foundFlow.Value;
        var flowIndex = flowIndexed.Item1;
        var flow = flowIndexed.Item2;
        flowOpt = FSharpOption<FlowWorkDeclarationContext>.Some(new Tuple<FSharpOption<int>, FSharpList<WorkDecl>>(FSharpOption<int>.Some(flowIndex), flow.Works));
      } else {
        flowOpt = null;
      }
    }
    if (flowOpt != null) {
    } else {
      return null;
    }
    var foundFlowDeclaration = flowOpt;
    var flowDeclaration = foundFlowDeclaration.Value;
    var selectedFlowIndex = flowDeclaration.Item1;
    var works = flowDeclaration.Item2;
    // Work instances recorded in the context are checked before the declared works.
    var workOrigins = ListModule.Filter<CoreEngine.WorkInstanceOrigin>(new CoreEngine.WorkInstanceOriginMatches(systemName, flowName, work), ctx.WorkInstances);
    FSharpOption<WorkDecl> workOriginOpt;
    // With no recorded instance, the work must match exactly one declaration in works. With one
    // instance, its SourceWork is used. Two or more instances count as ambiguous and yield None.
    if (workOrigins.TailOrNull == null) {
      workOriginOpt = dod<WorkDecl>(ListModule.Filter<WorkDecl>(new CoreEngine.WorkDeclMatches(work), works));
    } else if (workOrigins.TailOrNull.TailOrNull == null) {
      workOriginOpt = FSharpOption<WorkDecl>.Some(workOrigins.HeadOrDefault.SourceWork);
    } else {
      workOriginOpt = null;
    }
    if (workOriginOpt != null) {
    } else {
      return null;
    }
    var foundWorkOrigin = workOriginOpt;
    var workOrigin = foundWorkOrigin.Value;
    // The chosen declaration must occur exactly once in works for its index to be unambiguous.
    var workOpt = dod<Tuple<int, WorkDecl>>(ListModule.Filter<Tuple<int, WorkDecl>>(new CoreEngine.IndexedWorkDeclMatches(workOrigin), ListModule.Indexed<WorkDecl>(works)));
    if (workOpt != null) {
    } else {
      return null;
    }
    var foundWork = workOpt;
    var workIndexed = foundWork.Value;
    // The work origin's Name becomes the last element of the result, which dok uses as part of its
    // lookup key.
    return FSharpOption<Tuple<SdfSourceContext, int, FSharpOption<int>, int, string>>.Some(Tuple.Create(ctx, systemIndex, selectedFlowIndex, workIndexed.Item1, workOrigin.Name));
  }

  /// <summary>
  /// Turns a resolved work into a call address. logicalCallIndex selects one of the call positions
  /// recorded for that work.
  /// </summary>
  internal static FSharpOption<IoAddressOwner> dok(string systemName, FSharpOption<string> flowName, FSharpOption<Tuple<SdfSourceContext, int, FSharpOption<int>, int, string>> declaration, int logicalCallIndex) {
    if (declaration != null) {
    } else {
      return null;
    }
    var someDeclaration = declaration;
    var resolved = someDeclaration.Value;
    var ctx = resolved.Item1;
    var systemIndex = resolved.Item2;
    var flowIndex = resolved.Item3;
    var workIndex = resolved.Item4;
    var ordinal = resolved.Item5;
    // The key is (systemName, flowName, work name), so the same flowName used in doh must be
    // passed here.
    var callOccurrencesOpt = ctx.CallProjectionOrigins.TryFind(Tuple.Create(systemName, flowName, ordinal));
    FSharpOption<int> callIndexOpt;
    if (callOccurrencesOpt != null) {
      var foundOccurrences = callOccurrencesOpt;
      var callOccurrences = foundOccurrences.Value;
      // TryItem gives None when logicalCallIndex is negative or past the end of the recorded list.
      callIndexOpt = ListModule.TryItem<int>(logicalCallIndex, callOccurrences);
    } else {
      callIndexOpt = null;
    }
    if (callIndexOpt != null) {
    } else {
      return null;
    }
    var foundCallIndex = callIndexOpt;
    var callIndex = foundCallIndex.Value;
    return FSharpOption<IoAddressOwner>.Some(IoAddressOwner.NewCallIoAddress(systemIndex, flowIndex, workIndex, callIndex));
  }

  /// <summary>
  /// Adds a DS2-E026 error, with DS2-E114 as the second code, placed at the source token of the
  /// matching I/O address origin when one can be found.
  /// </summary>
  internal static void dol(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpTypeFunc uniqueOrigin, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, FSharpOption<IoAddressOwner> owner, string direction, int ordinal, string path, string channel, string message) {
    // Without a context, the report is routed through addDiag with msgIsDuplicate instead of being
    // built here.
    if (ctxOpt.contents != null) {
    } else {
      addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E026", FSharpOption<string>.Some("DS2-E114"), "error", (path), channel, message, defaultFixHintFor("DS2-E026"));
      return;
    }
    var contextOpt = ctxOpt.contents;
    var ctx = contextOpt.Value;
    // A None owner skips the search. The origin must match direction, ordinal and owner exactly
    // once.
    var originOpt = owner == null ? null : dod<IoAddressOrigin>(ListModule.Filter<IoAddressOrigin>(new CoreEngine.IoAddressOriginMatches(direction, ordinal, owner.Value), ctx.IoAddressOrigins));
    if (originOpt != null) {
      var foundOrigin = originOpt;
      var origin = foundOrigin.Value;
      var tok = origin.Token;
      var sLine = tok.duq;
      var sCol = tok.dur;
      var eLine = tok.dus;
      var eCol = tok.dut;
      diags.Add(new Diagnostic("DS2-E026", "DS2-E114", "error", (path), sLine, sCol, eLine, eCol, message, defaultFixHintFor("DS2-E026")));
    } else {
      diags.Add(new Diagnostic("DS2-E026", "DS2-E114", "error", (path), 1, 1, 1, 1, message, defaultFixHintFor("DS2-E026")));
    }
  }

  /// <summary>
  /// Parses text as a guard expression and returns true for a bare tag-0 expression, or for "+" or
  /// "-" applied to a literal whose value tag is neither 0 nor 3. A parse failure and every other
  /// shape return false.
  /// </summary>
  internal static bool dom(string text) {
    var parsed = GuardExpressions.parse(false, text);
    if (parsed.IsOk) {
      switch (parsed.ResultValue.Expression.Tag) {
        case 0:
          return true;
        case 2:
          var expr = (GuardExpressions.Expr.Unary) parsed.ResultValue.Expression;
          // Only the two sign operators are accepted, and their operand must itself be a tag-0
          // node, which is then treated as a Literal.
          if (expr.item2 == "+") {
            if (expr.item3.Tag == 0) {
              switch (((GuardExpressions.Expr.Literal) expr.item3).item2.Tag) {
                case 0:
                case 3:
                  break;
                default:
                  return true;
              }
            }
          } else if (expr.item2 == "-") {
            if (expr.item3.Tag == 0) {
              switch (((GuardExpressions.Expr.Literal) expr.item3).item2.Tag) {
                case 0:
                case 3:
                  break;
                default:
                  return true;
              }
            }
          }
          break;
      }
    }
    return false;
  }

  /// <summary>
  /// Checks whether value equals any element of xs1 using ordinal string equality. An empty list
  /// returns false. The loop walks the list in place of recursion.
  /// </summary>
  internal static bool don<T>(string value, T e, FSharpList<string> xs1) {
    while (true) {
      if (xs1.TailOrNull != null) {
      } else {
        return false;
      }
      var pair = xs1;
      var rest = pair.TailOrNull;
      var x = pair.HeadOrDefault;
      if (value == x) {
        return true;
      } else {
        // Only the list advances on each pass; value and e are carried through unchanged.
        var currentValue = value;
        var currentE = e;
        xs1 = rest;
        e = currentE;
        value = currentValue;
        continue;
      }
    }
  }
}
