/*
 * Validates authored references to works and their array-style selectors, and builds dotted
 * qualified work names. A reference is resolved by looking up the flow in a system, then the work
 * in that flow. The work's dimension sizes and names then feed authoredCoordinateError, which
 * checks the selector count and then each selector in turn through checkSelector and
 * checkSingleSelector. Failures come back as a (code, message) pair, either as an F# Error result
 * or as an option where null means no error.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Builds "pName.system[.flow].work", where a root flow adds no flow segment. If wName already
    /// starts with the system name, the flow is inserted after the system part instead of prefixing
    /// again: for P, S, F and "S[2].W" the result is "P.S[2].F.W", and for a root flow it is
    /// "P.S[2].W".
    /// </summary>
    internal static string qualifyWorkName(string pName, string sName, string flowName, string wName) {
      string endPrefix;
      if (string.Equals(flowName, "root")) {
        endPrefix = sName;
      }
      else {
        endPrefix = $"{sName}.{flowName}";
      }
      if (wName.StartsWith(sName + "[", StringComparison.Ordinal) || wName.StartsWith(sName + ".", StringComparison.Ordinal)) {
        if (string.Equals(flowName, "root")) {
          return $"{pName}.{wName}";
        }
        // An instance-qualified name with no dot, such as "S[2]", falls through and gets the full
        // prefix, giving "P.S.F.S[2]".
        int dot = wName.IndexOf('.');
        if (dot > 0) {
          return $"{pName}.{wName.Substring(0, dot)}.{flowName}{wName.Substring(dot)}";
        }
        return $"{pName}.{endPrefix}.{wName}";
      }
      return $"{pName}.{endPrefix}.{wName}";
    }
    internal static string systemInstancePrefix(SystemDecl s, string wName) {
      // An F# list's TailOrNull is null only when the list is empty, so an undimensioned system
      // always uses its bare name.
      if (s.Dimensions.TailOrNull == null) {
        return s.Name;
      }
      // Matches coordinates of positive integers without leading zeros, followed by a dot:
      // "S[2,3].W" yields "S[2,3]", while "S[0].W" or "S.W" fall back to "S".
      string pattern = "^" + Regex.Escape(s.Name) + "(?<coords>\\[[1-9][0-9]*(?:,[1-9][0-9]*)*\\])\\.";
      Match match = Regex.Match(wName, pattern);
      if (!match.Success) {
        return s.Name;
      }
      return s.Name + match.Groups["coords"].Value;
    }
    /// <summary>
    /// Indices are 1-based, so the accepted range is 1 to limit inclusive. Text that is
    /// non-numeric, overflows int, or is 0 or below returns false.
    /// </summary>
    internal static bool isIndexInBounds(int limit, string text) {
      int value = 0;
      if (int.TryParse(text, out value) && value >= 1) {
        return value <= limit;
      }
      return false;
    }
    /// <summary>
    /// Accepts three forms: a bare number; "ident: n", where only n is bounds-checked; and a bare
    /// identifier. Anything else is reported as DS2-E014.
    /// </summary>
    internal static FSharpResult<Unit, Tuple<string, string>> checkSingleSelector(string label, FSharpList<int> dimensions, FSharpOption<FSharpList<string>> dimNamesOpt, FSharpSet<string> allowedIdents, int limit, string value, Unit unitVar) {
      if (Regex.IsMatch(value, "^\\d+$")) {
        if (isIndexInBounds(limit, value)) {
          return FSharpResult<Unit, Tuple<string, string>>.NewOk((Unit)null);
        }
        string indexCode = "DS2-E014";
        return FSharpResult<Unit, Tuple<string, string>>.NewError(new Tuple<string, string>(indexCode, $"Array index or slice out of bounds in '{label}'; valid bounds are [{string.Join(", ", ListModule.Map<int, string>(nf.dzv, dimensions))}]"));
      }
      Match match = Regex.Match(value, "^[\\p{L}_][\\p{L}\\p{Nd}_]*\\s*:\\s*(\\d+)$");
      if (match.Success) {
        if (isIndexInBounds(limit, match.Groups[1].Value)) {
          return FSharpResult<Unit, Tuple<string, string>>.NewOk((Unit)null);
        }
        string namedCode = "DS2-E014";
        return FSharpResult<Unit, Tuple<string, string>>.NewError(new Tuple<string, string>(namedCode, $"Array index or slice out of bounds in '{label}'; valid bounds are [{string.Join(", ", ListModule.Map<int, string>(ni.dzw, dimensions))}]"));
      }
      if (Regex.IsMatch(value, "^[\\p{L}_][\\p{L}\\p{Nd}_]*$")) {
        // Identifiers are checked only when dimension names were supplied. With dimNamesOpt null
        // (None), any identifier passes.
        if (dimNamesOpt != null && !SetModule.Contains(value, allowedIdents)) {
          string identCode = "DS2-E013";
          return FSharpResult<Unit, Tuple<string, string>>.NewError(new Tuple<string, string>(identCode, $"Undeclared dimension index identifier '{value}' in '{label}'; use a declared dimension binding name or numeric index/range."));
        }
        return FSharpResult<Unit, Tuple<string, string>>.NewOk((Unit)null);
      }
      string code = "DS2-E014";
      return FSharpResult<Unit, Tuple<string, string>>.NewError(new Tuple<string, string>(code, $"Invalid array index selector '{value}' in '{label}'; valid bounds are [{string.Join(", ", ListModule.Map<int, string>(nl.dzx, dimensions))}]"));
    }
    /// <summary>
    /// Range selectors "a..b" and "a=&gt;b" have each endpoint bounds-checked on its own. Every
    /// other shape is delegated to checkSingleSelector.
    /// </summary>
    internal static FSharpResult<Unit, Tuple<string, string>> checkSelector(string label, FSharpList<int> dimensions, FSharpOption<FSharpList<string>> dimNamesOpt, FSharpSet<string> allowedIdents, int limit, string value) {
      Match match = Regex.Match(value, "^(\\d+)\\s*(?:\\.\\.|=>)\\s*(\\d+)$");
      if (match.Success) {
        if (isIndexInBounds(limit, match.Groups[1].Value) && isIndexInBounds(limit, match.Groups[2].Value)) {
          return FSharpResult<Unit, Tuple<string, string>>.NewOk((Unit)null);
        }
        string code = "DS2-E014";
        return FSharpResult<Unit, Tuple<string, string>>.NewError(new Tuple<string, string>(code, $"Array index or slice out of bounds in '{label}'; valid bounds are [{string.Join(", ", ListModule.Map<int, string>(nr.dzy, dimensions))}]"));
      }
      return checkSingleSelector(label, dimensions, dimNamesOpt, allowedIdents, limit, value, null);
    }
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    internal static FSharpOption<Tuple<string, string>> authoredCoordinateError(string label, FSharpList<int> dimensions, FSharpOption<FSharpList<string>> dimNamesOpt, FSharpSet<string> extraBoundNames, FSharpOption<FSharpList<string>> selectors) {
      // Null selectors mean none were authored, which is not an error.
      if (selectors == null) {
        return null;
      }
      FSharpList<string> values = selectors.Value;
      // The rank is checked first, so per-selector checks can zip sizes with selectors pairwise:
      // two dimensions with three selectors report "expected 2, got 3".
      if (values.Length != dimensions.Length) {
        string code = "DS2-E013";
        return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(code, $"Dimension rank mismatch for '{label}': expected {dimensions.Length}, got {values.Length} selector(s)"));
      }
      FSharpSet<string> scoped;
      // Identifiers in scope are the caller's extra bound names plus the work's own dimension
      // names, after filtering.
      if (dimNamesOpt != null) {
        var dimensionNames = dimNamesOpt.Value;
        FSharpList<string> dimensionNamesNotNull = ListModule.Filter(nc.dzu, dimensionNames);
        FSharpSet<string> localDimensionNames = new FSharpSet<string>(dimensionNamesNotNull);
        scoped = extraBoundNames + localDimensionNames;
      }
      else {
        scoped = extraBoundNames;
      }
      var scopedIdents = scoped;
      // TryPick stops at the first pair that yields an error, so at most one error is returned, in
      // dimension order.
      return ListModule.TryPick<Tuple<int, string>, Tuple<string, string>>(new ns(label, dimensions, dimNamesOpt, scopedIdents), ListModule.Zip(dimensions, values));
    }
    internal static bool containsInvalidPlaceholder(string text) {
      if (string.IsNullOrEmpty(text)) {
        return false;
      }
      // Ordinal search, so the match is case-sensitive; null or empty text is never treated as a
      // placeholder.
      return text.IndexOf("_invalid_", StringComparison.Ordinal) >= 0;
    }
    internal static FSharpOption<Tuple<string, string>> workReferenceError(string kind, FSharpSet<string> extraBoundNames, string reference, FSharpList<WorkDecl> works, string name, FSharpOption<FSharpList<string>> selectors) {
      // Only the first work with a matching name is used.
      FSharpOption<WorkDecl> workOpt = ListModule.TryFind(new WorkNamed(name), works);
      if (workOpt != null) {
        var work = workOpt.Value;
        FSharpList<int> workCoordSizes = ListModule.Map(nv.eaa, work.Dimensions);
        FSharpList<string> dimNames = ListModule.Map(nw.eab, work.Dimensions);
        // Dimension names are always passed as Some here, so bare identifier selectors are held to
        // the scoped name set.
        return authoredCoordinateError(reference, workCoordSizes, FSharpOption<FSharpList<string>>.Some(dimNames), extraBoundNames, selectors);
      }
      string code = "DS2-E005";
      return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(code, $"Undefined work reference '{reference}' in {kind} at this lexical scope"));
    }
    /// <summary>
    /// item pairs the referenced work name with its optional selectors. A missing flow and a
    /// missing work both report DS2-E005, but with different messages.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> flowWorkReferenceError(SystemDecl system, string kind, FSharpSet<string> extraBoundNames, string reference, string flowName, Tuple<string, FSharpOption<FSharpList<string>>> item) {
      FSharpOption<FlowDecl> flowOpt = ListModule.TryFind(new FlowNamed(flowName), system.Flows);
      if (flowOpt != null) {
        var flow = flowOpt.Value;
        return workReferenceError(kind, extraBoundNames, reference, flow.Works, item.Item1, item.Item2);
      }
      else {
        return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("DS2-E005", $"Undefined flow in work reference '{reference}'"));
      }
    }
  }
}
