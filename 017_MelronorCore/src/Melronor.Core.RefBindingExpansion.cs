/*
 * Substitutes integer bindings for identifiers inside the text fields of a work declaration, and
 * expands work references into indexed instance names such as "W[1,2]". applyBindingsToWork sends
 * each field through substituteV1Text with a mode that decides where a bound name may be replaced.
 * That mode is interpreted token by token in V1SubstituteCore. expandRef splits references into
 * quoted, bracketed and plain names; bracketed ones go through expandBare and resolveSelector
 * before a cartesian product builds the names. expandRefWithBindings and expandEndpoints wrap that
 * expansion with selector flags and binding maps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    // v2 helper: is token an assignment operator?
    internal static bool isAssignOp(Tok t)
    {
      // Only OP tokens are tested against the operator list; a token of any other kind goes
      // straight to the "in" check below.
      if (string.Equals(t.Kind, "OP"))
      {
        string value = t.Val;
        // The list mixes assignment and comparison operators, so "x == i" and "x < i" start the
        // right-hand side just as "x = i" does.
        FSharpList<string> op_xs = FSharpList<string>.Cons("=", FSharpList<string>.Cons(":=", FSharpList<string>.Cons("==", FSharpList<string>.Cons("!=", FSharpList<string>.Cons("<>", FSharpList<string>.Cons("<", FSharpList<string>.Cons("<=", FSharpList<string>.Cons(">", FSharpList<string>.Cons(">=", FSharpList<string>.Empty)))))))));
        // memberFuncV1 compares only its first argument; the second is carried along and never
        // looked at.
        if (memberFuncV1<string>(value, value, op_xs))
        {
          return true;
        }
      }
      // "in" matches whatever the token kind, so an IDENT "in" in "for k in ..." also counts as an
      // assignment operator.
      return string.Equals(t.Val, "in");
    }

    // v4/v6 Fix: Check if token is member access (preceded or followed by '.')
    internal static bool isMember(Tok[] tokens, int i)
    {
      // The i > 0 test comes first so index 0 never reads tokens[-1]; "a.b" marks b as a member.
      if (i > 0 && string.Equals(tokens[i - 1].Val, "."))
      {
        return true;
      }
      // The last token has no successor, so it can only be a member through a preceding dot.
      if (i + 1 < tokens.Length)
      {
        return string.Equals(tokens[i + 1].Val, ".");
      }
      return false;
    }

    /// <summary>
    /// Linear search of an F# list: it stops at the empty list, whose TailOrNull is null, and
    /// returns true at the first element ordinally equal to value; e is never compared.
    /// </summary>
    internal static bool memberFuncV1<a>(string value, a e, FSharpList<string> xs1)
    {
      while (xs1.TailOrNull != null)
      {
        FSharpList<string> xs1_1 = xs1;
        FSharpList<string> tail = xs1_1.TailOrNull;
        string x = xs1_1.HeadOrDefault;
        if (string.Equals(value, x))
        {
          return true;
        }
        // These reassignments leave value and e unchanged; only xs1 moves to the tail on each
        // pass.
        string arg10_0 = value;
        a e_1 = e;
        xs1 = tail;
        e = e_1;
        value = arg10_0;
      }
      return false;
    }

    internal static string V1SubstituteCore(FSharpMap<string, int> bindings, V1SubstMode mode, string text)
    {
      // Offsets from computeLineStarts refer to this LF-only string, so every edit is applied to
      // normalized and never to text.
      string normalized = text.Replace("\r\n", "\n");
      int[] lineStarts = computeLineStarts(normalized);
      // Diagnostics from tokenizing go into a fresh list that is never read, so malformed input
      // still substitutes whatever tokens came out.
      Tok[] tokens = tokenizeInternal(normalized, true, new List<Diagnostic>());
      List<Tuple<int, int, string>> edits = new List<Tuple<int, int, string>>();
      // These words open a guard inside a call-spec block; the word itself is never replaced.
      FSharpList<string> guardWords = FSharpList<string>.Cons("when", FSharpList<string>.Cons("while", FSharpList<string>.Cons("interlock", FSharpList<string>.Empty)));
      // bracketDepth counts open "[" in every mode, while braceDepth only changes in V1CallSpec
      // and stays 0 in the other modes.
      int bracketDepth = 0;
      int braceDepth = 0;
      // afterAssign is set once per text and never cleared; inGuard and afterBlockAssign are reset
      // at each "{", ";" and "}".
      bool afterAssign = false;
      bool inGuard = false;
      bool afterBlockAssign = false;

      // A token is bound when it is an IDENT, is a key of bindings and is not member access, so
      // with i=2 a lone "i" is replaced but "x.i" and "i.x" are not.
      bool isBound(Tok tok, int idx) =>
        string.Equals(tok.Kind, "IDENT") && bindings.ContainsKey(tok.Val) && !isMember(tokens, idx);

      for (int i = 0; i < tokens.Length; i++)
      {
        Tok tok = tokens[i];
        bool substitute;
        if (mode.IsV1Expr)
        {
          // V1Expr replaces every bound identifier wherever it stands.
          substitute = isBound(tok, i);
        }
        else if (mode.IsV1IoSpec)
        {
          // The decision is taken before this token can set afterAssign, so with i=2 "i = i"
          // becomes "i = 2" and "out[i]" becomes "out[2]".
          substitute = (bracketDepth > 0 || afterAssign) && isBound(tok, i);
          // Only the first top-level assignment operator counts; later ones change nothing because
          // the flag stays set.
          if (!afterAssign && bracketDepth == 0 && braceDepth == 0 && isAssignOp(tok))
          {
            afterAssign = true;
          }
        }
        else if (mode.IsV1CallSpec)
        {
          if (string.Equals(tok.Kind, "OP") && string.Equals(tok.Val, "{"))
          {
            // A new block starts a fresh statement, so guard and assignment state from before it
            // are dropped.
            braceDepth++;
            inGuard = false;
            afterBlockAssign = false;
            substitute = false;
          }
          else if (string.Equals(tok.Kind, "OP") && (string.Equals(tok.Val, ";") || string.Equals(tok.Val, "}")))
          {
            // An unmatched "}" leaves braceDepth at 0 instead of going negative.
            if (string.Equals(tok.Val, "}") && braceDepth > 0)
            {
              braceDepth--;
            }
            inGuard = false;
            afterBlockAssign = false;
            substitute = false;
          }
          else if (braceDepth > 0 && bracketDepth == 0 && !inGuard && !afterBlockAssign && string.Equals(tok.Kind, "IDENT")
                   && memberFuncV1<string>(tok.Val, tok.Val, guardWords)
                   && (i == 0 || !string.Equals(tokens[i - 1].Val, ".")))
          {
            // A guard word at statement level of a block, not after a dot, makes the rest of the
            // statement a guard expression.
            inGuard = true;
            substitute = false;
          }
          else if (braceDepth > 0 && inGuard && !isAssignOp(tok))
          {
            // In a guard every bound identifier is replaced except operator tokens, so with i=2
            // "when i > 0" becomes "when 2 > 0".
            substitute = isBound(tok, i);
          }
          else if (braceDepth > 0 && !inGuard)
          {
            // Outside a guard, a block statement works like an IO spec: only bracketed names or
            // names after its first top-level operator are replaced.
            substitute = (bracketDepth > 0 || afterBlockAssign) && isBound(tok, i);
            if (!afterBlockAssign && bracketDepth == 0 && isAssignOp(tok))
            {
              afterBlockAssign = true;
            }
          }
          else
          {
            // Outside any block only bracketed names are replaced.
            substitute = bracketDepth > 0 && isBound(tok, i);
          }
        }
        else
        {
          // V1BracketOnly and any other mode: "call[i]" becomes "call[2]" with i=2, while a bare
          // "i" is kept.
          substitute = bracketDepth > 0 && isBound(tok, i);
        }

        if (string.Equals(tok.Kind, "OP") && string.Equals(tok.Val, "["))
        {
          // Depth is updated after the decision, so the bracket token itself is judged at the
          // outer depth and the identifiers after it see depth 1 or more.
          bracketDepth++;
        }
        else if (string.Equals(tok.Kind, "OP") && string.Equals(tok.Val, "]") && bracketDepth > 0)
        {
          // An unmatched "]" leaves bracketDepth at 0.
          bracketDepth--;
        }

        if (substitute)
        {
          int start = tokenStartOffset(lineStarts, tok);
          int end = tokenEndOffset(lineStarts, tok);
          // An edit is only recorded when its offsets fall inside normalized and are in order;
          // other tokens are skipped silently.
          if (start >= 0 && end <= normalized.Length && start <= end)
          {
            // The replacement uses invariant formatting, so a binding of -3 is written "-3"
            // whatever the current culture.
            edits.Add(new Tuple<int, int, string>(start, end, bindings[tok.Val].ToString(null, CultureInfo.InvariantCulture)));
          }
        }
      }

      if (edits.Count == 0)
      {
        // With no edits the original text comes back unchanged, CRLF line endings included.
        return text;
      }
      string result = normalized;
      // Edits were added in token order, so applying them from last to first keeps every earlier
      // offset valid while later text changes length.
      for (int j = edits.Count - 1; j >= 0; j--)
      {
        Tuple<int, int, string> edit = edits[j];
        result = result.Remove(edit.Item1, edit.Item2 - edit.Item1).Insert(edit.Item1, edit.Item3);
      }
      // normalized never holds CRLF after the Replace above, so any CRLF in the input turns every
      // LF in the result into CRLF.
      if (text.Contains("\r\n") && !normalized.Contains("\r\n"))
      {
        return result.Replace("\n", "\r\n");
      }
      return result;
    }

    // v1 substitution (backward compatibility)
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static string substituteV1Text(FSharpMap<string, int> bindings, V1SubstMode mode, string text)
    {
      // Empty bindings or blank text skip tokenizing and return the input as it is.
      if (bindings.IsEmpty || string.IsNullOrWhiteSpace(text))
      {
        return text;
      }
      return V1SubstituteCore(bindings, mode, text);
    }

    // v2: Apply bindings to all fields of WorkDecl
    internal static WorkDecl applyBindingsToWork(FSharpMap<string, int> bmap, WorkDecl work)
    {
      // Each field gets the mode that fits its role: predicate and conditions use V1Expr, token
      // lists use bracket, IO or call modes. The required capability, candidate pool and minted
      // ids are copied over without substitution.
      FSharpFunc<string, string> func = FuncConvert.FromFunc<string, string>(s => substituteV1Text(bmap, V1SubstMode.V1Expr, s));
      // substOpt maps over the option, so a missing expression stays missing and a present one is
      // substituted in V1Expr mode.
      FSharpFunc<FSharpOption<string>, FSharpOption<string>> substOpt = FuncConvert.FromFunc<FSharpOption<string>, FSharpOption<string>>(opt => OptionModule.Map<string, string>(func, opt));
      // The local names differ from the properties they read; only their position in the
      // constructor call below decides which field they fill.
      string kind = work.Uid;
      string label = work.Name;
      int line = work.DeclarationOrder;
      FSharpList<DimensionDecl> dims = work.Dimensions;
      bool hasDecl = work.InitialFinished;
      int declLine = work.DurationMs;
      string declText = work.DurationRaw;
      ActionPolicy timing = work.Action;
      SensingPolicy sensing = work.Sensing;
      FSharpOption<string> pred = substOpt.Invoke(work.WhenExpr);
      FSharpOption<string> preCond = substOpt.Invoke(work.SkipWhenExpr);
      FSharpOption<string> postCond = substOpt.Invoke(work.WhileExpr);
      // Interlocks, token operations and call bindings are mapped element by element by helper
      // objects that receive the same bindings.
      FSharpList<InterlockDecl> interlocks = ListModule.Map<InterlockDecl, InterlockDecl>(new V1InterlockSubstitution(bmap), work.Interlocks);
      FSharpList<TokenAssignOp> tokAssignOps = ListModule.Map<TokenAssignOp, TokenAssignOp>(new V1AssignOpSubstitution(bmap), work.TokenOps);
      // Calls are substituted only inside brackets, IO specs after their first assignment
      // operator, and call specs by the block rules of V1CallSpec.
      FSharpList<string> acc = ListModule.Map<string, string>(FuncConvert.FromFunc<string, string>(s => substituteV1Text(bmap, V1SubstMode.V1BracketOnly, s)), work.Calls);
      FSharpList<string> acc1 = ListModule.Map<string, string>(FuncConvert.FromFunc<string, string>(s => substituteV1Text(bmap, V1SubstMode.V1IoSpec, s)), work.IoSpecs);
      FSharpList<string> acc2 = ListModule.Map<string, string>(FuncConvert.FromFunc<string, string>(s => substituteV1Text(bmap, V1SubstMode.V1CallSpec, s)), work.CallSpecs);
      FSharpList<CallBindingDecl> acc4 = ListModule.Map<CallBindingDecl, CallBindingDecl>(new fq(bmap, substOpt), work.CallBindings);
      return new WorkDecl(kind, label, line, dims, hasDecl, declLine, declText, timing, sensing, pred, preCond, postCond, interlocks, tokAssignOps, acc, acc1, acc2, acc4, work.RequiredCapability, work.CandidatePool, work.MintedIds);
    }

    // v3: Resolve all selector formats - Keep
    internal static FSharpList<int> resolveSelector(FSharpList<WorkDecl> works, FSharpOption<WorkDecl> workOpt, int dimIdx, string spec, int maxBound)
    {
      WorkDecl value;
      int item;
      // A numeric selector is kept only within 1..maxBound: "3" with maxBound 5 gives [3], while
      // "0", "9" or a value too large for TryParse gives empty.
      if (Regex.IsMatch(spec, "^\\d+$"))
      {
        item = 0;
        if (int.TryParse(spec, out item) && item >= 1 && item <= maxBound)
        {
          return FSharpList<int>.Cons(item, FSharpList<int>.Empty);
        }
        else
        {
          return FSharpList<int>.Empty;
        }
      }
      if (workOpt != null)
      {
        value = workOpt.Value;
        // When the owning work has dimensions, a named selector spans that dimension's full range
        // 1..Size. For example, collections 3 gives [1;2;3]. An out-of-range dimIdx gives
        // empty.
        if (value.Dimensions.TailOrNull != null)
        {
          if (dimIdx < value.Dimensions.Length && value.Dimensions[dimIdx].Size >= 1)
          {
            item = value.Dimensions[dimIdx].Size;
            // count equals Size here because Size >= 1 was checked, and the loop collects 1..Size
            // in order.
            long count = item < 1 ? 0L : unchecked(item - 1 + 1L);
            ulong endOrLength = (ulong)count;
            ListCollector<int> res = default;
            ulong num = 0uL;
            int num2 = 1;
            while (num < endOrLength)
            {
              res.Add(num2);
              num2++;
              num += 1uL;
            }
            return res.Close();
          }
          // A dimension index past the work's dimension list, or a size below 1, gives an empty
          // list.
          return FSharpList<int>.Empty;
        }
      }
      // Otherwise the name is looked up as a dimension among all works, again giving
      // 1..Size.
      FSharpOption<DimensionDecl> fSharpOption = ListModule.TryPick<WorkDecl, DimensionDecl>(new ga(spec), works);
      if (fSharpOption != null)
      {
        DimensionDecl value2 = fSharpOption.Value;
        if (value2.Size >= 1)
        {
          item = value2.Size;
          long count2 = item < 1 ? 0L : unchecked(item - 1 + 1L);
          ulong endOrLength2 = (ulong)count2;
          ListCollector<int> res2 = default;
          ulong num = 0uL;
          int num2 = 1;
          while (num < endOrLength2)
          {
            res2.Add(num2);
            num2++;
            num += 1uL;
          }
          return res2.Close();
        }
      }
      // No matching dimension, or one of size below 1, gives an empty list.
      return FSharpList<int>.Empty;
    }

    internal static FSharpList<string> expandBare(FSharpList<WorkDecl> works, string refStr, Match m)
    {
      ListCollector<string> res = default;
      // Group 1 is the work name and group 2 the comma-separated selectors, each trimmed; "W[ i ,
      // 2 ]" gives "W" and ["i";"2"].
      string value = m.Groups[1].Value.Trim();
      string[] array = m.Groups[2].Value.Trim().Split(',');
      string[] array2 = new string[array.Length];
      for (int i = 0; i < array2.Length; i++)
      {
        array2[i] = array[i].Trim();
      }
      FSharpList<string> selectors = ArrayModule.ToList<string>(array2);
      FSharpOption<WorkDecl> fSharpOption = ListModule.TryFind<WorkDecl>(new WorkNamed(value), works);
      FSharpList<FSharpList<int>> source2;
      // A known work with no dimensions, or with a different number of dimensions than selectors,
      // gets a single empty selector list.
      if (fSharpOption != null && (fSharpOption.Value.Dimensions.TailOrNull == null || selectors.Length != fSharpOption.Value.Dimensions.Length))
      {
        source2 = FSharpList<FSharpList<int>>.Cons(FSharpList<int>.Empty, FSharpList<FSharpList<int>>.Empty);
      }
      else
      {
        // Otherwise each selector is passed to gb together with its position, the works and the
        // found work, if any.
        source2 = ListModule.MapIndexed<string, FSharpList<int>>(new gb(works, fSharpOption), selectors);
      }
      // When every list passes gc.dya, each cartesian combination becomes a name such as "W[1,3]"
      // and "W[2,3]" for [1;2] and [3]; otherwise the reference is returned alone.
      if (ListModule.ForAll<FSharpList<int>>(gc.dya, source2))
      {
        foreach (FSharpList<int> head in expandCartesian(source2))
        {
          res.Add(string.Format("{0}[{1}]", value, string.Join(",", head.Select(n => n.ToString(CultureInfo.InvariantCulture)))));
        }
        return res.Close();
      }
      return FSharpList<string>.Cons(refStr, FSharpList<string>.Empty);
    }

    // v3: Reference expansion
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<string> expandRef(FSharpList<WorkDecl> works, string refStr)
    {
      // The lazy first group stops at the first "[", so "W[i,2]" splits into "W" and "i,2".
      Match bareMatch = Regex.Match(refStr, "^(.+?)\\[(.+)\\]$");
      FSharpOption<WorkDecl> fSharpOption;
      // The quoted form is tested before the bracket form, so a quoted name containing brackets is
      // looked up whole.
      if (refStr.StartsWith("\"") && refStr.EndsWith("\""))
      {
        string name = refStr.Trim('"');
        fSharpOption = ListModule.TryFind<WorkDecl>(new ft(name), works);
        if (fSharpOption != null)
        {
          WorkDecl quoted = fSharpOption.Value;
          ListCollector<string> quotedRes = default;
          // Each dimension is mapped to its index list by fu.dxy, and every combination yields one
          // "name[...]" entry.
          foreach (FSharpList<int> head in expandCartesian(ListModule.Map<DimensionDecl, FSharpList<int>>(fu.dxy, quoted.Dimensions)))
          {
            quotedRes.Add(string.Format("{0}[{1}]", name, string.Join(",", head.Select(n => n.ToString(CultureInfo.InvariantCulture)))));
          }
          return quotedRes.Close();
        }
        // An unknown quoted name is returned without its quotes.
        return FSharpList<string>.Cons(name, FSharpList<string>.Empty);
      }
      if (bareMatch.Success)
      {
        return expandBare(works, refStr, bareMatch);
      }
      fSharpOption = ListModule.TryFind<WorkDecl>(new gg(refStr), works);
      if (fSharpOption == null)
      {
        // An unknown plain name is passed through unchanged as a single element.
        return FSharpList<string>.Cons(refStr, FSharpList<string>.Empty);
      }
      WorkDecl value = fSharpOption.Value;
      ListCollector<string> res = default;
      foreach (FSharpList<int> head in expandCartesian(ListModule.Map<DimensionDecl, FSharpList<int>>(gh.dyc, value.Dimensions)))
      {
        // The generated names use the work's Name property, not the reference text that found it.
        res.Add(string.Format("{0}[{1}]", value.Name, string.Join(",", head.Select(n => n.ToString(CultureInfo.InvariantCulture)))));
      }
      return res.Close();
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static bool compatibleBindings(FSharpMap<string, int> leftBindings, FSharpMap<string, int> rightBindings)
    {
      FSharpMap<string, int> rightBindings2 = rightBindings;
      // True when gl holds for every entry of leftBindings; an empty left map gives true.
      return MapModule.ForAll<string, int>(new gl(rightBindings2), leftBindings);
    }

    // v12: selector parsing (forAll, legacy star, or none)
    internal static FSharpList<string> refSelectors(string reference)
    {
      // Only a final bracket group without nested brackets is read, so "A[1][i, j]" gives
      // ["i";"j"] and a name without a trailing group gives empty.
      Match match = Regex.Match(reference, "\\[([^\\[\\]]+)\\]$");
      if (match.Success)
      {
        string[] array = match.Groups[1].Value.Split(',');
        string[] array2 = new string[array.Length];
        for (int i = 0; i < array2.Length; i++)
        {
          array2[i] = array[i].Trim();
        }
        return ArrayModule.ToList<string>(array2);
      }
      return FSharpList<string>.Empty;
    }

    // v12: forAll-binding-aware instance expansion
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool> expandRefWithBindings(FSharpList<WorkDecl> works, string reference)
    {
      FSharpList<string> fSharpList = refSelectors(reference);
      string text2;
      if (reference.StartsWith("\"") && reference.EndsWith("\""))
      {
        // Trim removes every leading and trailing quote, not just one pair.
        text2 = reference.Trim('"');
      }
      else
      {
        text2 = reference;
      }
      string text = text2;
      // A legacy star is reported when any selector matches LegacyStarSelector, or, with no
      // selectors at all, when go matches a work by the unquoted name.
      bool hasLegacyStar = (ListModule.Exists<string>(LegacyStarSelector.Instance, fSharpList) ? true : ((fSharpList.TailOrNull != null) ? false : ListModule.Exists<WorkDecl>(new go(text), works)));
      bool hasForAll = ListModule.Exists<string>(ForAllSelector.Instance, fSharpList);
      // Each name from expandRef goes to gu with the parsed selectors, and only the names it
      // accepts are kept, each paired with a binding map.
      FSharpList<Tuple<string, FSharpMap<string, int>>> item2 = ListModule.Choose<string, Tuple<string, FSharpMap<string, int>>>(new gu(fSharpList), expandRef(works, reference));
      return new Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool>(item2, hasLegacyStar, hasForAll);
    }

    internal static Tuple<FSharpList<FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>>, bool> expandEndpoints(FSharpList<WorkDecl> works, FSharpList<EndpointItem> items)
    {
      // The flag cell is shared with every item's expander and read only after ListModule.Map has
      // run over all items, so it reflects the whole list.
      FSharpRef<bool> hasForAll = new FSharpRef<bool>(false);
      return new Tuple<FSharpList<FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>>, bool>(ListModule.Map<EndpointItem, FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>>(new ExpandEndpointWithBindings(works, hasForAll), items), hasForAll.contents);
    }

    // v12: cartesian product without 0-dimension collapse
    internal static FSharpFunc<FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>, FSharpList<Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>>> concatMapSeq(IEnumerable<Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>> acc)
    {
      // The returned function holds on to acc and pairs it with whatever list it is later called
      // with.
      return new CombineWithAccumulator(acc);
    }
  }
}
