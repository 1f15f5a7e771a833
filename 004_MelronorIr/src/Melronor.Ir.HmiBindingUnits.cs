/*
 * Turns an authored project analysis into HMI binding records and checks panel button targets.
 * systemUnits sorts one system's works into action and rearm works and passes them to buildUnit,
 * which emits at most one HmiUnit: an analog gauge, a two- or three-way mutex unit, or a
 * unidirectional unit. resetBinding, commandBinding and shortcutBinding each resolve an API's
 * referenced works inside one system through workResolver. Each then derives a role from edges,
 * origin sets and call lists, and roleGuards and requestLifetime turn that role into the guards
 * and lifetime of an api_request button. irByAuthoring is keyed by projectName + "." + work id,
 * and most filters are small sealed function objects run by F# list, array and map functions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class HmiBinding
  {
    /// <summary>
    /// A fixed public list holding, in order, work, output and plc_address. These are the same
    /// three words that validateButtonTarget's fallback error message names for kinds it refuses.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpList<string> forbiddenTargets { get; } =
      FSharpList<string>.Cons("work", FSharpList<string>.Cons("output", FSharpList<string>.Cons("plc_address", FSharpList<string>.Empty)));

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static FSharpList<global::System.Tuple<string, string>> controlTags
    {
      get
      {
        return h.xc.czs;
      }
    }

    /// <summary>
    /// Matches an I/O spec whose first word, after optional leading whitespace, is input, followed
    /// by whitespace and then int32, float32 or float64 as a whole word. "  input float32 level"
    /// matches. "input bool x" and "input int64 x" do not, and "input int32x" fails on the \b
    /// boundary. The regex is compiled once as a static and read by IsAnalogInput when buildUnit
    /// decides whether a single action is an analog gauge.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Text.RegularExpressions.Regex analogInput { get; } =
      new global::System.Text.RegularExpressions.Regex("^\\s*input\\s+(int32|float32|float64)\\b", global::System.Text.RegularExpressions.RegexOptions.Compiled);

    /// <summary>
    /// HMI-07(4) ライフサイクルはロール既定で派生する。理由付きの上書きを認めない。
    /// </summary>
    public static string requestLifetime(global::Melronor.Ir.HmiApiBinding api)
    {
      // Roles production, cycle and homing always derive TOKENLESS_API_ROUND_1, whatever api.JogMode
      // holds. Reset, "other", an empty role and any unknown role fall through to SINGLE_ATTEMPT.
      string text = api.Role;
      if (string.Equals(text, "production") || string.Equals(text, "cycle") || string.Equals(text, "homing"))
      {
        return "TOKENLESS_API_ROUND_1";
      }

      // A manual request gets SINGLE_ATTEMPT only when api.JogMode is "hold". A manual request with
      // "single" or an empty value reaches the tokenless return below. Reordering these two tests
      // would change the manual outcome.
      if (!string.Equals(text, "manual") || string.Equals(api.JogMode, "hold"))
      {
        return "SINGLE_ATTEMPT";
      }

      return "TOKENLESS_API_ROUND_1";
    }

    /// <summary>
    /// VAL-01: observe の値式から "at" の番地を取る。
    /// </summary>
    public static string observeAddress(global::Melronor.Core.ObserveDecl declaration)
    {
      // An explicit address always wins, even when the source expression also carries its own at
      // clause.
      FSharpOption<string> addressOpt = declaration.AddressOpt;
      if (addressOpt != null)
      {
        return addressOpt.Value;
      }

      // Only when there is no explicit address is the value expression tokenized and searched for
      // an at clause.
      FSharpOption<string> sourceExprOpt = declaration.SourceExprOpt;
      if (sourceExprOpt != null)
      {
        global::Melronor.Core.CoreEngine.SourceToken[] tokens = global::Melronor.Core.CoreEngine.tokenizeForAuthoring(sourceExprOpt.Value);
        // Pairwise yields each pair of neighbouring tokens, and TryPick stops at the first pair
        // for which AtAddressPicker returns Some. For tokens input, at, STR "\"A1\"" the result is
        // A1. A pair whose string fails to decode returns None, so the search continues to later
        // pairs instead of stopping.
        FSharpOption<string> address = ArrayModule.TryPick<global::System.Tuple<global::Melronor.Core.CoreEngine.SourceToken, global::Melronor.Core.CoreEngine.SourceToken>, string>(AtAddressPicker.Instance, ArrayModule.Pairwise<global::Melronor.Core.CoreEngine.SourceToken>(tokens));
        // Reached when no pair has at followed by a decodable string token, including an
        // expression that has at as its last token.
        if (address == null)
        {
          return "";
        }

        return address.Value;
      }

      // With neither an address nor an expression, the empty string stands for no address. Callers
      // such as isExternalObserve test for it by comparison.
      return "";
    }

    public static bool isExternalObserve(global::Melronor.Core.ObserveDecl declaration)
    {
      // Returns true when AddressOpt is set, and also when both options are None, because both
      // cases reach the final return. Only an expression without an explicit address is inspected
      // token by token.
      FSharpOption<string> addressOpt = declaration.AddressOpt;
      FSharpOption<string> sourceExprOpt = declaration.SourceExprOpt;
      if (addressOpt == null && sourceExprOpt != null)
      {
        global::Melronor.Core.CoreEngine.SourceToken[] array = global::Melronor.Core.CoreEngine.tokenizeForAuthoring(sourceExprOpt.Value);
        // At most one leading brace is dropped, and that test looks at the token value only, not
        // its kind. "{ input at \"A1\" }" is therefore judged from its input token.
        global::Melronor.Core.CoreEngine.SourceToken[] array2 = (array.Length > 0 && string.Equals(array[0].Val, "{")) ? ArrayModule.Skip<global::Melronor.Core.CoreEngine.SourceToken>(1, array) : array;
        // The first remaining token must be a non-string input. An expression that starts with
        // output, a name or a string literal returns false without searching for an address.
        if (array2.Length > 0 && !string.Equals(array2[0].Kind, "STR") && string.Equals(array2[0].Val, "input"))
        {
          // Because AddressOpt is None here, observeAddress tokenizes the same expression again
          // and returns non-empty only if an at clause with a decodable string exists. "input at
          // \"A1\"" gives true, and a bare "input x" gives false.
          return !string.Equals(observeAddress(declaration), "");
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the text of an attribute inside a brace body, or "" when the key is missing. For the
    /// tokens min 0 ; max 10 }, key min yields "0" and key max yields "10". A key followed directly
    /// by a terminator, or standing as the last token, yields "".
    /// </summary>
    internal static string attributeValue(global::Melronor.Core.CoreEngine.SourceToken[] attrs, string key)
    {
      // IsKey matches the first non-string token equal to key at any position. A value token that
      // happens to spell another key's name can therefore be taken as the key.
      FSharpOption<int> fSharpOption = ArrayModule.TryFindIndex<global::Melronor.Core.CoreEngine.SourceToken>(new IsKey(key), attrs);
      if (fSharpOption == null)
      {
        return "";
      }

      int value = fSharpOption.Value;
      // Skip(value + 1) never exceeds the array length, because value is a valid index. TakeWhile
      // then stops at the first ; or }, so a value never runs into the next attribute or past the
      // closing brace.
      global::Melronor.Core.CoreEngine.SourceToken[] tokens = ArrayModule.TakeWhile<global::Melronor.Core.CoreEngine.SourceToken>(IsNotTerminator.Instance, ArrayModule.Skip<global::Melronor.Core.CoreEngine.SourceToken>(value + 1, attrs));
      string[] array = new string[tokens.Length];
      for (int i = 0; i < array.Length; i++)
      {
        array[i] = tokens[i].Val;
      }

      // Token values are rejoined with single spaces, so the original spacing is not kept. "0 ..
      // 5" and "0..5" come out the same only if the tokenizer splits them the same way.
      return StringModule.Concat(" ", (IEnumerable<string>)array);
    }

    /// <summary>
    /// VAL-01: variable の属性を (型名, writable, min, max) に分解する。
    /// </summary>
    public static global::System.Tuple<string, bool, string, string> variableAttributes(global::Melronor.Core.VariableDecl declaration)
    {
      // A variable without an initial value is treated as empty text. That gives the type name "",
      // writable false, and empty min and max.
      string text = Operators.DefaultArg<string>(declaration.InitialValueOpt, "");
      global::Melronor.Core.CoreEngine.SourceToken[] array = global::Melronor.Core.CoreEngine.tokenizeForAuthoring(text);
      // The split point is the first non-string "{". Braces inside string literals therefore do
      // not start the attribute block.
      FSharpOption<int> fSharpOption = ArrayModule.TryFindIndex<global::Melronor.Core.CoreEngine.SourceToken>(IsOpenBrace.Instance, array);
      if (fSharpOption != null)
      {
        int num = fSharpOption.Value;
        // The brace token's Offset is used as a character index into text. This relies on the
        // tokenizer reporting offsets within this same string. For "int32 { writable true; min 0;
        // max 100 }" the type name is "int32".
        string item = text.Substring(0, array[num].Offset).Trim();
        global::Melronor.Core.CoreEngine.SourceToken[] attrs = ArrayModule.Skip<global::Melronor.Core.CoreEngine.SourceToken>(num + 1, array);
        // writable is true only for the exact value "true"; "TRUE", "1" or a missing key all give
        // false. min and max stay as raw text, so "0" and "100" in the example above are returned
        // unparsed.
        return new global::System.Tuple<string, bool, string, string>(item, string.Equals(attributeValue(attrs, "writable"), "true"), attributeValue(attrs, "min"), attributeValue(attrs, "max"));
      }

      // Without a brace the whole trimmed text is the type name, so "float64" becomes ("float64",
      // false, "", "").
      return new global::System.Tuple<string, bool, string, string>(text.Trim(), false, "", "");
    }

    internal static bool hasIo(global::Melronor.Ir.IrWork work)
    {
      // TailOrNull is non-null exactly when the F# list is non-empty, so any entry in work.IoSpecs
      // counts as I/O.
      if (work.IoSpecs.TailOrNull != null)
      {
        return true;
      }

      // Comparison is structural through GenericEqualityComparer. Only ActionNormal with a null
      // payload counts as no action I/O, and any other case or payload makes the work count as
      // having I/O.
      global::Melronor.Core.ActionPolicy azt = work.ActionPolicy;
      global::Melronor.Core.ActionPolicy other = global::Melronor.Core.ActionPolicy.NewActionNormal(null);
      if (!azt.Equals(other, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
      {
        return true;
      }

      // Sensing follows the same rule as actions. A work with no io specs and both policies at
      // their null-payload normal variant is the only case that returns false.
      global::Melronor.Core.SensingPolicy azu = work.SensingPolicy;
      global::Melronor.Core.SensingPolicy other2 = global::Melronor.Core.SensingPolicy.NewSensingNormal(null);
      return !azu.Equals(other2, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// 受動ファイルに宣言された起動名。
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static string passiveApiName(global::Melronor.Core.SystemDecl system, global::Melronor.Core.AuthoringWork work)
    {
      // The work's flow-qualified reference, e.g. "Main.Ext" for flow Main and work Ext.
      string workRef = work.flowName + "." + work.name;
      // IsShortcutFor accepts the first API that is not a reset and has no command reference, and
      // whose shortcut equals either "Main.Ext" or the bare "Ext". Declaration order therefore
      // decides between two candidate APIs.
      FSharpOption<global::Melronor.Core.ApiDecl> fSharpOption = ListModule.TryFind<global::Melronor.Core.ApiDecl>(new IsShortcutFor(work, workRef), system.Apis);
      if (fSharpOption == null)
      {
        return "";
      }

      return fSharpOption.Value.Name;
    }

    /// <summary>
    /// Returns the ids of the works joined to this work by "&lt;|&gt;" edges, taking whichever
    /// endpoint is not the work. Order follows edges and duplicates are kept. A self-edge returns
    /// the work's own id.
    /// </summary>
    internal static FSharpList<string> mutexPartners(global::Melronor.Core.AuthoringEdge[] edges, global::Melronor.Core.AuthoringWork work)
    {
      global::Melronor.Core.AuthoringEdge[] mutexEdges = ArrayModule.Filter<global::Melronor.Core.AuthoringEdge>(new IsMutexEdgeOf(work), edges);
      string[] partners = new string[mutexEdges.Length];
      for (int i = 0; i < partners.Length; i++)
      {
        global::Melronor.Core.AuthoringEdge edge = mutexEdges[i];
        // When the work is the source, the partner is the target; otherwise the work must be the
        // target, since IsMutexEdgeOf only admits edges touching it.
        partners[i] = string.Equals(edge.source, work.id) ? edge.target : edge.source;
      }

      return ArrayModule.ToList<string>(partners);
    }

    internal static string unitApiName(FSharpOption<global::Melronor.Core.SystemDecl> decl, global::Melronor.Core.AuthoringWork work)
    {
      // Without a system declaration no passive API name can be found, so the result falls through
      // to the work's own name.
      string value2 = (decl != null) ? passiveApiName(decl.Value, work) : "";
      // Both a missing declaration and a declaration with no matching shortcut API reach this
      // fallback. A work named Adv with no API therefore appears as Adv.
      if (string.Equals(value2, ""))
      {
        return work.name;
      }

      return value2;
    }

    /// <summary>
    /// Chooses the shape of the one HmiUnit for a system. actions must be non-empty, which
    /// systemUnits guarantees, because the default branches read actions.Head. edges holds only
    /// edges touching this system's works, so a mutex partner outside the system still counts.
    /// </summary>
    internal static IEnumerable<global::Melronor.Ir.HmiUnit> buildUnit(global::Melronor.Core.AuthoringResult analysis, FSharpMap<string, global::Melronor.Ir.IrWork> irByAuthoring, global::Melronor.Core.AuthoringSystem system, FSharpOption<global::Melronor.Core.SystemDecl> decl, global::Melronor.Core.AuthoringEdge[] edges, FSharpList<global::Melronor.Core.AuthoringWork> actions, FSharpList<global::Melronor.Core.AuthoringWork> rearms, Unit unitVar)
    {
      bool isAnalog = false;
      // Analog detection applies only to a system with exactly one action whose IR work has a spec
      // matched by analogInput. A missing IR work leaves isAnalog false.
      if (actions.Length == 1)
      {
        FSharpOption<global::Melronor.Ir.IrWork> irWork = MapModule.TryFind<string, global::Melronor.Ir.IrWork>(analysis.projectName + "." + actions.Head.id, irByAuthoring);
        isAnalog = irWork != null && ListModule.Exists<string>(IsAnalogInput.Instance, irWork.Value.IoSpecs);
      }

      // The system counts as mutex when any action has at least one "<|>" partner. The partner
      // itself does not have to be one of the actions.
      FSharpOption<global::Melronor.Core.AuthoringWork> mutexWork = ListModule.TryFind<global::Melronor.Core.AuthoringWork>(new HasMutexPartner(edges), actions);
      FSharpOption<global::Melronor.Core.AuthoringWork> returnWork;
      global::Melronor.Core.AuthoringWork advanceWork;
      FSharpOption<global::Melronor.Core.AuthoringWork> middleWork;
      string kind;
      // Analog takes precedence over every mutex shape, so a single analog action never becomes a
      // mutex unit.
      if (isAnalog)
      {
        returnWork = null;
        advanceWork = actions.Head;
        middleWork = null;
        kind = "analog_gauge";
      }
      else if (mutexWork != null && actions.Length == 2)
      {
        // The first initially finished action becomes the return side. If both are initially
        // finished, actions[0] is return and actions[1] is advance.
        FSharpOption<global::Melronor.Core.AuthoringWork> finished = ListModule.TryFind<global::Melronor.Core.AuthoringWork>(InitialFinished2Way.Instance, actions);
        if (finished == null)
        {
          // With no initially finished action there is no return side. The two actions are placed,
          // in list order, as advance and middle.
          returnWork = null;
          advanceWork = actions[0];
          middleWork = FSharpOption<global::Melronor.Core.AuthoringWork>.Some(actions[1]);
          kind = "mutex_2way_unreferenced";
        }
        else
        {
          global::Melronor.Core.AuthoringWork value = finished.Value;
          returnWork = FSharpOption<global::Melronor.Core.AuthoringWork>.Some(value);
          // Find picks the first action not structurally equal to the return work. It throws if
          // both list entries are equal in every field.
          advanceWork = ListModule.Find<global::Melronor.Core.AuthoringWork>(new OtherThan2Way(value), actions);
          middleWork = null;
          kind = "mutex_2way";
        }
      }
      else if (mutexWork != null && actions.Length == 3)
      {
        // The three-way case mirrors the two-way one: the first initially finished action is the
        // return side.
        FSharpOption<global::Melronor.Core.AuthoringWork> finished = ListModule.TryFind<global::Melronor.Core.AuthoringWork>(InitialFinished3Way.Instance, actions);
        if (finished == null)
        {
          // Without an initially finished action, actions[0] becomes advance and actions[1]
          // becomes middle. actions[2] is left out of the unit.
          returnWork = null;
          advanceWork = actions[0];
          middleWork = FSharpOption<global::Melronor.Core.AuthoringWork>.Some(actions[1]);
          kind = "mutex_3way_unreferenced";
        }
        else
        {
          global::Melronor.Core.AuthoringWork value2 = finished.Value;
          // others must hold at least two works distinct from the return work for the indexing
          // below, which holds when the three actions differ structurally.
          FSharpList<global::Melronor.Core.AuthoringWork> others = ListModule.Filter<global::Melronor.Core.AuthoringWork>(new OtherThan3Way(value2), actions);
          returnWork = FSharpOption<global::Melronor.Core.AuthoringWork>.Some(value2);
          advanceWork = others[0];
          middleWork = FSharpOption<global::Melronor.Core.AuthoringWork>.Some(others[1]);
          kind = "mutex_3way";
        }
      }
      else
      {
        // Used for one non-analog action, for no mutex partner, and for a mutex system with four
        // or more actions. Only the head action is placed, as advance.
        returnWork = null;
        advanceWork = actions.Head;
        middleWork = null;
        kind = "unidirectional";
      }

      // Each API name comes from unitApiName, so a passive shortcut name replaces the work name
      // when one is declared. The return work id is passed twice, in the return slot and again
      // before the rearm name. Only the first rearm work's name is kept; with none the slot is "".
      return SeqModule.Singleton<global::Melronor.Ir.HmiUnit>(new global::Melronor.Ir.HmiUnit(system.id, kind, (returnWork == null) ? "" : returnWork.Value.id, (returnWork == null) ? "" : unitApiName(decl, returnWork.Value), advanceWork.id, unitApiName(decl, advanceWork), (middleWork == null) ? "" : middleWork.Value.id, (middleWork == null) ? "" : unitApiName(decl, middleWork.Value), (returnWork == null) ? "" : returnWork.Value.id, (rearms.TailOrNull == null) ? "" : rearms.HeadOrDefault.name, isAnalog));
    }

    internal static IEnumerable<global::Melronor.Ir.HmiUnit> systemUnits(global::Melronor.Core.AuthoringResult analysis, global::Melronor.Core.SdfDocument sdf, FSharpMap<string, global::Melronor.Ir.IrWork> irByAuthoring, FSharpSet<string> called, global::Melronor.Core.AuthoringSystem system, Unit unitVar)
    {
      // The SDF declaration is matched by comparing its Name with the authoring system id. When
      // nothing matches, buildUnit receives None and every API name falls back to the work name.
      FSharpOption<global::Melronor.Core.SystemDecl> sdfSystem = ListModule.TryFind<global::Melronor.Core.SystemDecl>(new SystemDeclMatches(system), sdf.Project.Systems);
      FSharpList<global::Melronor.Core.AuthoringWork> systemWorks = ArrayModule.ToList<global::Melronor.Core.AuthoringWork>(ArrayModule.Filter<global::Melronor.Core.AuthoringWork>(new WorkInSystem(system), analysis.works));
      // Keeps edges with either endpoint in this system, so edges crossing to other systems are
      // included.
      global::Melronor.Core.AuthoringEdge[] array = ArrayModule.Filter<global::Melronor.Core.AuthoringEdge>(new EdgeTouchesWorks(systemWorks), analysis.edges);
      // Works targeted by a "=|>" edge are rearm candidates. ClassifyWork only marks them as rearm
      // if they also have no I/O, zero duration and are not initially finished.
      global::Melronor.Core.AuthoringEdge[] rearmEdges = ArrayModule.Filter<global::Melronor.Core.AuthoringEdge>(IsRearmEdge.Instance, array);
      string[] targets = new string[rearmEdges.Length];
      for (int i = 0; i < targets.Length; i++)
      {
        targets[i] = rearmEdges[i].target;
      }

      FSharpSet<string> rearmTargets = SetModule.OfArray<string>(targets);
      FSharpList<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>> source = ListModule.Map<global::Melronor.Core.AuthoringWork, global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>>(new ClassifyWork(analysis, irByAuthoring, called, rearmTargets), systemWorks);
      // An action is a work classified neither as rearm nor by the fourth flag. Works with no I/O,
      // zero duration, no caller and no rearm edge drop out of both lists.
      FSharpList<global::Melronor.Core.AuthoringWork> actions = ListModule.Map<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>, global::Melronor.Core.AuthoringWork>(ActionWork.Instance, ListModule.Filter<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>>(IsAction.Instance, source));
      FSharpList<global::Melronor.Core.AuthoringWork> rearms = ListModule.Map<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>, global::Melronor.Core.AuthoringWork>(RearmWork.Instance, ListModule.Filter<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>>(IsRearm.Instance, source));
      // A system with no action works yields an empty sequence rather than a unit built from
      // rearms alone.
      if (actions.TailOrNull == null)
      {
        return SeqModule.Empty<global::Melronor.Ir.HmiUnit>();
      }

      return buildUnit(analysis, irByAuthoring, system, sdfSystem, array, actions, rearms, null);
    }

    /// <summary>
    /// Rvelteria is scoped to one system and returns the first work in analysis order that matches
    /// the reference forms in MatchesReference.
    /// </summary>
    internal static FSharpFunc<string, FSharpOption<global::Melronor.Core.AuthoringWork>> workResolver(global::Melronor.Core.AuthoringResult analysis, string systemId)
    {
      return new WorkFinder(analysis, systemId);
    }

    /// <summary>
    /// Linear scan that stops at the first edge with the work as source or target. Operators are
    /// not checked, so the caller decides which edges count as order edges.
    /// </summary>
    internal static bool hasOrderEdge(global::Melronor.Core.AuthoringEdge[] orderEdges, global::Melronor.Core.AuthoringWork work)
    {
      bool result = false;
      int num = 0;
      while (!result && num < orderEdges.Length)
      {
        global::Melronor.Core.AuthoringEdge authoringEdge = orderEdges[num];
        result = (string.Equals(authoringEdge.source, work.id) || string.Equals(authoringEdge.target, work.id));
        num++;
      }

      return result;
    }

    /// <summary>
    /// True when the work is the source of a "=&gt;" or "=|&gt;" edge, or the target of a "=|&gt;"
    /// or "|&gt;" edge, searching all edges in the analysis. For A =&gt; B only A qualifies; for A
    /// |&gt; B only B; for A =|&gt; B both do.
    /// </summary>
    internal static bool isDispatchable(global::Melronor.Core.AuthoringResult analysis, global::Melronor.Core.AuthoringWork work)
    {
      global::Melronor.Core.AuthoringEdge[] edges = analysis.edges;
      bool result = false;
      int num = 0;
      while (!result && num < edges.Length)
      {
        global::Melronor.Core.AuthoringEdge authoringEdge = edges[num];
        result = ((string.Equals(authoringEdge.source, work.id) && (string.Equals(authoringEdge.@operator, "=>") || string.Equals(authoringEdge.@operator, "=|>"))) || (string.Equals(authoringEdge.target, work.id) && (string.Equals(authoringEdge.@operator, "=|>") || string.Equals(authoringEdge.@operator, "|>"))));
        num++;
      }

      return result;
    }

    /// <summary>
    /// True when some edge's source id starts with flowId + ".", compared ordinally. The trailing
    /// dot keeps flow "S.F" from matching a source in flow "S.F2"; edge targets are not checked.
    /// </summary>
    internal static bool flowHasOrderEdge(global::Melronor.Core.AuthoringEdge[] orderEdges, string flowId)
    {
      bool result = false;
      int num = 0;
      while (!result && num < orderEdges.Length)
      {
        global::Melronor.Core.AuthoringEdge authoringEdge = orderEdges[num];
        result = authoringEdge.source.StartsWith(flowId + ".", StringComparison.Ordinal);
        num++;
      }

      return result;
    }

    /// <summary>
    /// A system counts as passive if it is in passiveSystems, or if a declared system of that name
    /// has only plain APIs. A declared system with no APIs passes, because ForAll over an empty
    /// list is true.
    /// </summary>
    internal static bool isPassiveTarget(global::Melronor.Core.SdfDocument sdf, FSharpSet<string> passiveSystems, string systemId)
    {
      if (passiveSystems.Contains(systemId))
      {
        return true;
      }

      return ListModule.Exists<global::Melronor.Core.SystemDecl>(new IsPassiveDecl(systemId), sdf.Project.Systems);
    }

    internal static global::Melronor.Ir.HmiApiBinding resetBinding(global::Melronor.Core.AuthoringResult analysis, global::Melronor.Core.SystemDecl system, global::Melronor.Core.ApiDecl api, string apiId, string declaration, global::Melronor.Ir.HmiApiBinding empty, Unit unitVar)
    {
      FSharpOption<string> shortcutRef = api.ShortcutRef;
      // Only a shortcut reference is resolved for a reset API, looked up among the works of the
      // system named by system.Name.
      FSharpOption<global::Melronor.Core.AuthoringWork> fSharpOption = ((shortcutRef != null) ? workResolver(analysis, system.Name).Invoke(shortcutRef.Value) : null);
      // The resolved work fills only the observe id, observe qualified id and flow slots, while
      // the command slots stay "". Role is reset, and the final argument, read back as Repeatable,
      // is true. Without a shortcut match every work field is "".
      return new global::Melronor.Ir.HmiApiBinding(apiId, empty.Name, empty.OwnerSystem, "active", empty.Pattern, "reset", "", (fSharpOption == null) ? "" : fSharpOption.Value.id, "", (fSharpOption == null) ? "" : (analysis.projectName + "." + fSharpOption.Value.id), (fSharpOption == null) ? "" : fSharpOption.Value.flowName, empty.Product, empty.Calls, empty.CallWorks, "", "", "", "", "", "", empty.Interlocks, declaration, "", false, "", false, true);
    }

    internal static global::Melronor.Ir.HmiApiBinding commandBinding(global::Melronor.Core.AuthoringResult analysis, FSharpMap<string, global::Melronor.Ir.IrWork> irByAuthoring, FSharpSet<string> apiCommandWorkIds, FSharpSet<string> originTargets, FSharpSet<string> originFlowIds, FSharpMap<string, string> callApiToWork, global::Melronor.Core.SystemDecl system, global::Melronor.Core.ApiDecl api, string apiId, string declaration, global::Melronor.Ir.HmiApiBinding empty, Unit unitVar)
    {
      FSharpOption<string> commandRef = api.CommandRef;
      // Command and status expressions are each resolved independently within the system. Either
      // can be missing, and both can resolve to the same work.
      FSharpOption<global::Melronor.Core.AuthoringWork> commandWork = ((commandRef != null) ? workResolver(analysis, system.Name).Invoke(commandRef.Value) : null);
      FSharpOption<string> statusExprOpt = api.StatusExprOpt;
      FSharpOption<global::Melronor.Core.AuthoringWork> statusWork = ((statusExprOpt != null) ? workResolver(analysis, system.Name).Invoke(statusExprOpt.Value) : null);
      // A command work whose flow is an origin flow marks the API as homing and as dispatchable
      // further down.
      bool flag = commandWork != null && originFlowIds.Contains(commandWork.Value.flowId);
      FSharpList<global::Melronor.Core.AuthoringWork> items;
      if (commandWork != null)
      {
        global::Melronor.Core.AuthoringWork command = commandWork.Value;
        // When the status work lies in another flow of the same system, works of both flows feed
        // the call list. Otherwise only the command's flow does, including when status is missing
        // or in another system.
        if (statusWork != null && string.Equals(statusWork.Value.systemId, command.systemId) && !string.Equals(statusWork.Value.flowId, command.flowId))
        {
          items = ArrayModule.ToList<global::Melronor.Core.AuthoringWork>(ArrayModule.Filter<global::Melronor.Core.AuthoringWork>(new InCommandOrStatusFlow(statusWork.Value, command), analysis.works));
        }
        else
        {
          items = ArrayModule.ToList<global::Melronor.Core.AuthoringWork>(ArrayModule.Filter<global::Melronor.Core.AuthoringWork>(new InCommandFlow(command), analysis.works));
        }
      }
      else
      {
        items = FSharpList<global::Melronor.Core.AuthoringWork>.Empty;
      }

      // Collects called API names across those works in array order, keeping duplicates; the
      // result becomes the binding's Calls.
      FSharpList<string> items2 = ListModule.Collect<global::Melronor.Core.AuthoringWork, string>(CallApiNames.Instance, items);
      string role;
      // A declared type name makes the API production before any origin test, even if the command
      // sits in an origin flow.
      if (api.TypeNameOpt != null)
      {
        role = "production";
      }
      else if (flag || (items2.TailOrNull != null && ListModule.ForAll<string>(new IsOriginTarget(originTargets), items2)))
      {
        role = "homing";
      }
      else
      {
        role = "cycle";
      }

      string effectWorkId = (commandWork != null) ? commandWork.Value.id : "";
      string statusWorkId = (statusWork != null) ? statusWork.Value.id : "";
      string effectWorkIdRef = (commandWork != null) ? (analysis.projectName + "." + commandWork.Value.id) : "";
      string statusWorkIdRef = (statusWork != null) ? (analysis.projectName + "." + statusWork.Value.id) : "";
      string text = (commandWork != null) ? commandWork.Value.flowName : "";
      // Each called API name is looked up in callApiToWork. Names with no entry are dropped, so
      // relatedWorkIds can be shorter than Calls.
      FSharpList<string> relatedWorkIds = ListModule.Choose<string, string>(new CallWorkLookup(callApiToWork), items2);
      string whenExpr = (commandWork != null) ? commandWork.Value.@when : "";
      string whileExpr = (commandWork != null) ? commandWork.Value.@while : "";
      FSharpList<global::Melronor.Core.AuthoringInterlock> interlocks = (commandWork != null) ? ArrayModule.ToList<global::Melronor.Core.AuthoringInterlock>(commandWork.Value.interlocks) : FSharpList<global::Melronor.Core.AuthoringInterlock>.Empty;
      bool isCleanupStateCheck = false;
      if (commandWork != null)
      {
        // The IR lookup uses the projectName-prefixed id. The flag is then tested against the IR
        // work's own Id, which is the form apiCommandWorkIds is checked in.
        FSharpOption<global::Melronor.Ir.IrWork> irWork = MapModule.TryFind<string, global::Melronor.Ir.IrWork>(analysis.projectName + "." + commandWork.Value.id, irByAuthoring);
        isCleanupStateCheck = irWork != null && apiCommandWorkIds.Contains(irWork.Value.Id);
      }

      bool orderDispatchable;
      if (flag)
      {
        orderDispatchable = true;
      }
      else if (commandWork != null && statusWork != null && !string.Equals(commandWork.Value.id, statusWork.Value.id))
      {
        orderDispatchable = isDispatchable(analysis, commandWork.Value) && isDispatchable(analysis, statusWork.Value);
      }
      else
      {
        // A missing command or status, or one work serving as both, leaves the API dispatchable.
        orderDispatchable = true;
      }

      // The command's when and while expressions and its interlocks travel with the binding.
      // Device fields and jog mode stay "", since only shortcut bindings can be manual.
      return new global::Melronor.Ir.HmiApiBinding(apiId, empty.Name, empty.OwnerSystem, "active", empty.Pattern, role, effectWorkId, statusWorkId, effectWorkIdRef, statusWorkIdRef, text, empty.Product, items2, relatedWorkIds, "", "", "", "", whenExpr, whileExpr, interlocks, declaration, "", false, "", isCleanupStateCheck, orderDispatchable);
    }

    internal static global::Melronor.Ir.HmiApiBinding shortcutBinding(global::Melronor.Core.AuthoringResult analysis, global::Melronor.Core.SdfDocument sdf, FSharpMap<string, global::Melronor.Ir.IrWork> irByAuthoring, FSharpSet<string> apiCommandWorkIds, FSharpSet<string> originTargets, FSharpSet<string> originFlowIds, global::Melronor.Core.AuthoringEdge[] orderEdges, FSharpSet<string> passiveSystems, FSharpMap<string, string> callApiToWork, global::Melronor.Core.SystemDecl system, global::Melronor.Core.ApiDecl api, string apiId, string declaration, global::Melronor.Ir.HmiApiBinding empty, Unit unitVar)
    {
      FSharpOption<string> shortcutRef = api.ShortcutRef;
      FSharpOption<global::Melronor.Core.AuthoringWork> fSharpOption = ((shortcutRef != null) ? workResolver(analysis, system.Name).Invoke(shortcutRef.Value) : null);
      // A shortcut work in an origin flow is treated as a control reset: it becomes homing and can
      // never be a manual alias.
      bool isControlReset = fSharpOption != null && originFlowIds.Contains(fSharpOption.Value.flowId);
      FSharpList<string> items;
      if (fSharpOption != null)
      {
        // Only the shortcut work's own calls are listed here; whole-flow calls are gathered later,
        // when the flow has order edges.
        global::Melronor.Core.AuthoringCall[] calls = fSharpOption.Value.calls;
        string[] array = new string[calls.Length];
        for (int i = 0; i < array.Length; i++)
        {
          array[i] = calls[i].apiName;
        }

        items = ArrayModule.ToList<string>(array);
      }
      else
      {
        items = FSharpList<string>.Empty;
      }

      bool isDirectCallAliasMatch;
      // A manual alias needs all of the following: a work outside origin flows, no order edge
      // touching it, exactly one call, and a passive target system. For a call "Cyl.Adv" the
      // system tested is Cyl, the text before the first dot.
      if (!isControlReset && fSharpOption != null && !hasOrderEdge(orderEdges, fSharpOption.Value) && items.Length == 1)
      {
        isDirectCallAliasMatch = isPassiveTarget(sdf, passiveSystems, fSharpOption.Value.calls[0].apiName.Split('.')[0]);
      }
      else
      {
        isDirectCallAliasMatch = false;
      }

      // Any order edge starting in the shortcut's flow makes the API use the whole flow's calls,
      // unless it is a manual alias.
      bool controlFlowMatch = fSharpOption != null && flowHasOrderEdge(orderEdges, fSharpOption.Value.flowId);
      FSharpList<string> calledApis;
      if ((controlFlowMatch || isControlReset) && !isDirectCallAliasMatch)
      {
        if (fSharpOption != null)
        {
          // Calls from every work in the shortcut's flow are concatenated in analysis order,
          // keeping duplicates.
          calledApis = ListModule.Collect<global::Melronor.Core.AuthoringWork, string>(ShortcutCallApiNames.Instance, ArrayModule.ToList<global::Melronor.Core.AuthoringWork>(ArrayModule.Filter<global::Melronor.Core.AuthoringWork>(new InShortcutFlow(fSharpOption.Value), analysis.works)));
        }
        else
        {
          calledApis = items;
        }
      }
      else
      {
        calledApis = items;
      }

      string role;
      if (isDirectCallAliasMatch)
      {
        // The manual test comes first, so a manual alias is never homing even if its one call is
        // an origin target.
        role = "manual";
      }
      else if (isControlReset || (calledApis.TailOrNull != null && ListModule.ForAll<string>(new IsOriginTargetForShortcut(originTargets), calledApis)))
      {
        role = "homing";
      }
      else if (!controlFlowMatch && items.TailOrNull == null)
      {
        role = "other";
      }
      else
      {
        role = "cycle";
      }

      string deviceSystem;
      string deviceApi;
      string deviceWork;
      if (isDirectCallAliasMatch)
      {
        // Manual case: one call "Cyl.Adv" with workId "Cyl.F.Adv" gives device Cyl, device API Adv
        // and device work Adv. Only the first two dot segments of the API name are used, so
        // "A.B.C" gives device A and API B.
        global::Melronor.Core.AuthoringCall call = fSharpOption.Value.calls[0];
        string[] apiParts = call.apiName.Split('.');
        deviceSystem = (apiParts.Length > 1) ? apiParts[0] : "";
        // An API name without a dot leaves the device empty and uses the whole name as the device
        // API.
        deviceApi = (apiParts.Length > 1) ? apiParts[1] : call.apiName;
        string[] workParts = call.workId.Split('.');
        deviceWork = workParts[workParts.Length - 1];
      }
      else
      {
        deviceSystem = "";
        deviceApi = "";
        deviceWork = "";
      }

      FSharpList<global::Melronor.Core.AuthoringInterlock> interlocks;
      if (fSharpOption != null)
      {
        global::Melronor.Core.AuthoringWork work = fSharpOption.Value;
        FSharpList<global::Melronor.Core.AuthoringInterlock> own = ArrayModule.ToList<global::Melronor.Core.AuthoringInterlock>(work.interlocks);
        FSharpList<global::Melronor.Core.AuthoringInterlock> deviceInterlocks;
        // A manual alias also inherits the interlocks on the call itself and on the called work,
        // when that work is found by id in the analysis.
        if (isDirectCallAliasMatch && work.calls.Length > 0)
        {
          global::Melronor.Core.AuthoringCall call = work.calls[0];
          FSharpOption<global::Melronor.Core.AuthoringWork> calledWork = ArrayModule.TryFind<global::Melronor.Core.AuthoringWork>(new IsCallWork(call), analysis.works);
          FSharpList<global::Melronor.Core.AuthoringInterlock> calledInterlocks = (calledWork != null) ? ArrayModule.ToList<global::Melronor.Core.AuthoringInterlock>(calledWork.Value.interlocks) : FSharpList<global::Melronor.Core.AuthoringInterlock>.Empty;
          deviceInterlocks = ListModule.Append<global::Melronor.Core.AuthoringInterlock>(ArrayModule.ToList<global::Melronor.Core.AuthoringInterlock>(call.interlocks), calledInterlocks);
        }
        else
        {
          deviceInterlocks = FSharpList<global::Melronor.Core.AuthoringInterlock>.Empty;
        }

        // Own interlocks are placed first and DistinctBy keeps the first occurrence of each
        // expression text. A device interlock with the same text as an own one is therefore
        // dropped.
        interlocks = ListModule.DistinctBy<global::Melronor.Core.AuthoringInterlock, string>(InterlockExpr.Instance, ListModule.Append<global::Melronor.Core.AuthoringInterlock>(own, deviceInterlocks));
      }
      else
      {
        interlocks = FSharpList<global::Melronor.Core.AuthoringInterlock>.Empty;
      }

      string effectWorkId = (fSharpOption != null) ? fSharpOption.Value.id : "";
      // A shortcut API commands and observes the same work, so both id pairs come from the one
      // resolved work.
      string statusWorkId = (fSharpOption != null) ? fSharpOption.Value.id : "";
      string effectWorkIdRef = (fSharpOption != null) ? (analysis.projectName + "." + fSharpOption.Value.id) : "";
      string statusWorkIdRef = (fSharpOption != null) ? (analysis.projectName + "." + fSharpOption.Value.id) : "";
      string text = (fSharpOption != null) ? fSharpOption.Value.flowName : "";
      FSharpList<string> relatedWorkIds = ListModule.Choose<string, string>(new ShortcutCallWorkLookup(callApiToWork), calledApis);
      string value2;
      if (isDirectCallAliasMatch)
      {
        // A manual API with a non-empty while expression gets jog mode hold, otherwise single.
        // requestLifetime turns hold into SINGLE_ATTEMPT and single into TOKENLESS_API_ROUND_1.
        value2 = ((!string.Equals(fSharpOption.Value.@while, "")) ? "hold" : "single");
      }
      else
      {
        value2 = "";
      }

      string whenExpr = (fSharpOption != null) ? fSharpOption.Value.@when : "";
      string whileExpr = (fSharpOption != null) ? fSharpOption.Value.@while : "";
      bool isCleanupStateCheck = false;
      if (fSharpOption != null)
      {
        FSharpOption<global::Melronor.Ir.IrWork> irWork = MapModule.TryFind<string, global::Melronor.Ir.IrWork>(analysis.projectName + "." + fSharpOption.Value.id, irByAuthoring);
        isCleanupStateCheck = irWork != null && apiCommandWorkIds.Contains(irWork.Value.Id);
      }

      // Unlike commandBinding, the final argument, read back as Repeatable, is always true here.
      return new global::Melronor.Ir.HmiApiBinding(apiId, empty.Name, empty.OwnerSystem, "active", empty.Pattern, role, effectWorkId, statusWorkId, effectWorkIdRef, statusWorkIdRef, text, empty.Product, calledApis, relatedWorkIds, deviceSystem, deviceApi, deviceWork, value2, whenExpr, whileExpr, interlocks, declaration, "", false, "", isCleanupStateCheck, true);
    }

    internal static bool hasHmiOutput(global::Melronor.Core.SystemDecl system)
    {
      // Looks at both system-level works and works inside each flow. One spec that starts with
      // output and contains "HMI. is enough; for example output bool "HMI.Lamp".
      return ListModule.Exists<global::Melronor.Core.WorkDecl>(HasHmiOutputSpec.Instance, ListModule.Append<global::Melronor.Core.WorkDecl>(system.Works, ListModule.Collect<global::Melronor.Core.FlowDecl, global::Melronor.Core.WorkDecl>(FlowWorks.Instance, system.Flows)));
    }

    /// <summary>
    /// Scores a candidate controller as (production API count, foreign call count), counted over
    /// the APIs it owns. If Ctl owns a production API calling Ctl.X and Cyl.Adv and a cycle API
    /// calling Cyl.Ret, the result is (1, 2). An owner with no APIs scores (0, 0).
    /// </summary>
    internal static global::System.Tuple<int, int> controllerScore(FSharpList<global::Melronor.Ir.HmiApiBinding> activeApis, string name)
    {
      FSharpList<global::Melronor.Ir.HmiApiBinding> items = ListModule.Filter<global::Melronor.Ir.HmiApiBinding>(new ApiOfSystem(name), activeApis);
      int item;
      if (items.TailOrNull == null)
      {
        item = 0;
      }
      else
      {
        int num = 0;
        FSharpList<global::Melronor.Ir.HmiApiBinding> fSharpList = items;
        // Walks the F# list through TailOrNull until the empty node. The checked addition throws
        // OverflowException rather than wrapping if the count passes Int32.MaxValue.
        for (FSharpList<global::Melronor.Ir.HmiApiBinding> fSharpList2 = fSharpList.TailOrNull; fSharpList2 != null; fSharpList2 = fSharpList.TailOrNull)
        {
          global::Melronor.Ir.HmiApiBinding headOrDefault = fSharpList.HeadOrDefault;
          num = checked(num + ListModule.Filter<string>(new IsForeignCall(name), headOrDefault.Calls).Length);
          fSharpList = fSharpList2;
        }

        item = num;
      }

      int item2 = item;
      return new global::System.Tuple<int, int>(ListModule.Filter<global::Melronor.Ir.HmiApiBinding>(IsProduction.Instance, items).Length, item2);
    }

    internal static FSharpOption<global::Melronor.Ir.HmiApiBinding> findRole(FSharpList<global::Melronor.Ir.HmiApiBinding> controllerApis, string role)
    {
      // Returns the first binding with that exact role in list order, or None. Roles are compared
      // case-sensitively.
      return ListModule.TryFind<global::Melronor.Ir.HmiApiBinding>(new HasRole(role), controllerApis);
    }

    internal static string directionTag(global::Melronor.Ir.HmiUnit unit, string api)
    {
      // Slots are tested in the order advance, return, middle. A unit that holds the same API name
      // in two slots reports ADV, and an API in no slot gets "".
      if (string.Equals(unit.AdvanceApi, api))
      {
        return "ADV";
      }

      if (string.Equals(unit.ReturnApi, api))
      {
        return "RET";
      }

      if (string.Equals(unit.MidApi, api))
      {
        return "MID";
      }

      return "";
    }

    /// <summary>
    /// Linear membership test with ordinal string equality. The e argument is ignored, and an empty
    /// list returns false. The loop follows tails instead of recursing, so long lists don't grow
    /// the stack.
    /// </summary>
    internal static bool listContains<Eq>(string value, Eq e, FSharpList<string> xs1)
    {
      while (true)
      {
        FSharpList<string> tail = xs1.TailOrNull;
        if (tail == null)
        {
          return false;
        }

        if (string.Equals(value, xs1.HeadOrDefault))
        {
          return true;
        }

        xs1 = tail;
      }
    }

    /// <summary>
    /// Behaves the same as listContains and is used by CallsApi to test Calls. e is likewise
    /// ignored.
    /// </summary>
    internal static bool callListContains<Eq>(string value, Eq e, FSharpList<string> xs1)
    {
      while (true)
      {
        FSharpList<string> tail = xs1.TailOrNull;
        if (tail == null)
        {
          return false;
        }

        if (string.Equals(value, xs1.HeadOrDefault))
        {
          return true;
        }

        xs1 = tail;
      }
    }

    internal static FSharpList<string> roleGuards(string role)
    {
      // production and cycle share the full automatic set, including ALL_AT_ORIGIN.
      if (string.Equals(role, "production") || string.Equals(role, "cycle"))
      {
        return FSharpList<string>.Cons("NO_ESTOP", FSharpList<string>.Cons("NO_FAULT", FSharpList<string>.Cons("MODE_AUTO", FSharpList<string>.Cons("NOT_BUSY", FSharpList<string>.Cons("ALL_AT_ORIGIN", FSharpList<string>.Cons("INTERLOCK", FSharpList<string>.Cons("WHEN", FSharpList<string>.Cons("WHILE", FSharpList<string>.Empty))))))));
      }

      if (string.Equals(role, "homing"))
      {
        // homing drops the mode, origin, interlock, when and while guards, so it can run from any
        // position.
        return FSharpList<string>.Cons("NO_ESTOP", FSharpList<string>.Cons("NO_FAULT", FSharpList<string>.Cons("NOT_BUSY", FSharpList<string>.Empty)));
      }

      if (string.Equals(role, "reset"))
      {
        return FSharpList<string>.Cons("NO_ESTOP_SWITCH", FSharpList<string>.Cons("RESET_CLEARABLE", FSharpList<string>.Empty));
      }

      if (string.Equals(role, "manual"))
      {
        // manual mirrors the automatic set but requires MODE_MANUAL and omits ALL_AT_ORIGIN.
        return FSharpList<string>.Cons("NO_ESTOP", FSharpList<string>.Cons("NO_FAULT", FSharpList<string>.Cons("MODE_MANUAL", FSharpList<string>.Cons("NOT_BUSY", FSharpList<string>.Cons("INTERLOCK", FSharpList<string>.Cons("WHEN", FSharpList<string>.Cons("WHILE", FSharpList<string>.Empty)))))));
      }

      // other and any unknown role get no guards at all.
      return FSharpList<string>.Empty;
    }

    /// <summary>
    /// A panel button that requests an Active API: admitted by the role's guards, with the role's
    /// request lifetime, observing the API's status work.
    /// </summary>
    internal static global::Melronor.Ir.HmiButton apiButton(string id, global::Melronor.Ir.HmiApiBinding a)
    {
      // Guards and lifetime both come from a.Role, and the lifetime also reads a.JogMode. Setting
      // the role or jog mode before this call decides the button's admission. ApiId is the target.
      return new global::Melronor.Ir.HmiButton(id, "api_request", a.ApiId, a.Role, roleGuards(a.Role), requestLifetime(a), "", a.ObserveWork, a.CommandWork, "", "", "");
    }

    internal static global::Melronor.Ir.HmiButton runtimeButton(string id, string command)
    {
      string value = id;
      string value2 = "runtime_command";
      string value3 = command;
      string value4 = "";
      FSharpList<string> value5;
      // Only SET_MODE carries a guard, NOT_RUNNING; every other runtime command has none. The role
      // and lifetime slots stay "".
      if (string.Equals(command, "SET_MODE"))
      {
        value5 = FSharpList<string>.Cons("NOT_RUNNING", FSharpList<string>.Empty);
      }
      else
      {
        value5 = FSharpList<string>.Empty;
      }

      return new global::Melronor.Ir.HmiButton(value, value2, value3, value4, value5, "", "", "", command, "", "", "");
    }

    /// <summary>
    /// HMI-02: button -&gt; api_request は Active システムの API のみ許可し、Passive API は HMI-E002。work / output / plc_address も HMI-E002 で拒否。
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpResult<Unit, global::System.Tuple<string, string>> validateButtonTarget(global::Melronor.Ir.HmiBindingPlan plan, string kind, string target)
    {
      // An api_request target is first matched by ApiId against Active bindings. An id that also
      // appears among passive APIs is still accepted.
      if (string.Equals(kind, "api_request"))
      {
        if (ListModule.Exists<global::Melronor.Ir.HmiApiBinding>(new IsActiveApi(target), plan.Apis))
        {
          return FSharpResult<Unit, global::System.Tuple<string, string>>.NewOk(null);
        }

        // A passive API by that id gets E002; an id found in neither list gets E005.
        if (ListModule.Exists<global::Melronor.Ir.HmiPassiveApi>(new IsPassiveApiNamed(target), plan.PassiveApis))
        {
          return FSharpResult<Unit, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("HMI-E002_BUTTON_NOT_ACTIVE_API", "a button cannot call a passive api directly (R-02)"));
        }

        return FSharpResult<Unit, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("HMI-E005_API_UNDECLARED", "the api is not declared on an Active system"));
      }

      // The three listed kinds pass only if the plan already has a button of the same kind with
      // the same target, so nothing new is admitted here.
      if (string.Equals(kind, "hold_input") || string.Equals(kind, "runtime_command") || string.Equals(kind, "variable_write"))
      {
        if (ListModule.Exists<global::Melronor.Ir.HmiButton>(new IsPermittedButton(kind, target), plan.Buttons))
        {
          return FSharpResult<Unit, global::System.Tuple<string, string>>.NewOk(null);
        }

        return FSharpResult<Unit, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("HMI-E006_TARGET_NOT_AUTHORIZED", "the target is not declared as a permitted panel binding"));
      }

      // Every other kind fails with E002, whether it is work, output, plc_address or an
      // unrecognized word. The kind is formatted into the message through a printf-style format.
      return FSharpResult<Unit, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("HMI-E002_BUTTON_NOT_ACTIVE_API", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("button kind %s is not allowed (work, output and plc_address are forbidden)")).Invoke(kind)));
    }

    [Serializable]
    internal sealed class AtAddressPicker : FSharpFunc<global::System.Tuple<global::Melronor.Core.CoreEngine.SourceToken, global::Melronor.Core.CoreEngine.SourceToken>, FSharpOption<string>>
    {
      /// <summary>
      /// Holds no state, so one shared Instance created by the static constructor serves every
      /// call. The other parameterless function objects below follow the same pattern.
      /// </summary>
      internal static readonly global::Melronor.Ir.HmiBinding.AtAddressPicker Instance;

      [DebuggerNonUserCode]
      internal AtAddressPicker()
      {
      }

      public override FSharpOption<string> Invoke(global::System.Tuple<global::Melronor.Core.CoreEngine.SourceToken, global::Melronor.Core.CoreEngine.SourceToken> tupledArg)
      {
        global::Melronor.Core.CoreEngine.SourceToken item = tupledArg.Item1;
        global::Melronor.Core.CoreEngine.SourceToken item2 = tupledArg.Item2;
        // The first token is tested by value only, and the second must be a string token. Its text
        // is decoded as a JSON string literal, so escapes such as \" are unescaped.
        if (string.Equals(item.Val, "at") && string.Equals(item2.Kind, "STR"))
        {
          try
          {
            return FSharpOption<string>.Some(JsonSerializer.Deserialize<string>(item2.Val));
          }
          catch (Exception)
          {
            // A malformed string literal makes Deserialize throw. Returning None lets TryPick move
            // on instead of failing the whole lookup.
            return null;
          }
        }

        return null;
      }

      static AtAddressPicker()
      {
        Instance = new global::Melronor.Ir.HmiBinding.AtAddressPicker();
      }
    }

    [Serializable]
    internal sealed class IsOpenBrace : FSharpFunc<global::Melronor.Core.CoreEngine.SourceToken, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsOpenBrace Instance;

      [DebuggerNonUserCode]
      internal IsOpenBrace()
      {
      }

      public override bool Invoke(global::Melronor.Core.CoreEngine.SourceToken token)
      {
        // Requiring a non-string kind keeps a string token whose value is "{" from being taken as
        // the start of the attribute block.
        if (string.Equals(token.Val, "{"))
        {
          return !string.Equals(token.Kind, "STR");
        }

        return false;
      }

      static IsOpenBrace()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsOpenBrace();
      }
    }

    [Serializable]
    internal sealed class IsKey : FSharpFunc<global::Melronor.Core.CoreEngine.SourceToken, bool>
    {
      public string key;

      [DebuggerNonUserCode]
      internal IsKey(string key)
      {
        this.key = key;
      }

      public override bool Invoke(global::Melronor.Core.CoreEngine.SourceToken token)
      {
        // Only non-string tokens count as keys, so a quoted word matching the key name is not
        // treated as an attribute name.
        if (string.Equals(token.Val, key))
        {
          return !string.Equals(token.Kind, "STR");
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class IsNotTerminator : FSharpFunc<global::Melronor.Core.CoreEngine.SourceToken, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsNotTerminator Instance;

      [DebuggerNonUserCode]
      internal IsNotTerminator()
      {
      }

      public override bool Invoke(global::Melronor.Core.CoreEngine.SourceToken token)
      {
        // An attribute value ends at the first ; or }. Nested braces are not tracked, so the first
        // } always closes the value. Kind is not checked here.
        if (!string.Equals(token.Val, ";"))
        {
          return !string.Equals(token.Val, "}");
        }

        return false;
      }

      static IsNotTerminator()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsNotTerminator();
      }
    }

    [Serializable]
    internal sealed class IsShortcutFor : FSharpFunc<global::Melronor.Core.ApiDecl, bool>
    {
      public global::Melronor.Core.AuthoringWork work;

      public string flowRef;

      [DebuggerNonUserCode]
      internal IsShortcutFor(global::Melronor.Core.AuthoringWork work, string flowRef)
      {
        this.work = work;
        this.flowRef = flowRef;
      }

      public override bool Invoke(global::Melronor.Core.ApiDecl api)
      {
        // Reset APIs and APIs with a command reference never qualify. Only pure shortcut APIs can
        // name a passive start.
        if (!api.IsReset && api.CommandRef == null)
        {
          // The flow-qualified form is tried first. The bare work name is accepted as a fallback,
          // so two works with the same name in different flows can both match one API declared
          // with the bare name.
          if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(api.ShortcutRef, FSharpOption<string>.Some(flowRef)))
          {
            return true;
          }

          FSharpOption<string> shortcutRef = api.ShortcutRef;
          string name = work.name;
          return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(shortcutRef, FSharpOption<string>.Some(name));
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class IrWorkEntry : FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Melronor.Ir.IrWork>>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IrWorkEntry Instance;

      [DebuggerNonUserCode]
      internal IrWorkEntry()
      {
      }

      public override global::System.Tuple<string, global::Melronor.Ir.IrWork> Invoke(global::Melronor.Ir.IrWork work)
      {
        // Builds a (QualifiedId, work) pair, the shape needed to build a map keyed by qualified
        // id.
        return new global::System.Tuple<string, global::Melronor.Ir.IrWork>(work.QualifiedId, work);
      }

      static IrWorkEntry()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IrWorkEntry();
      }
    }

    [Serializable]
    internal sealed class CallWorkIds : FSharpFunc<global::Melronor.Core.AuthoringWork, string[]>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.CallWorkIds Instance;

      [DebuggerNonUserCode]
      internal CallWorkIds()
      {
      }

      public override string[] Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Returns each call's workId in call order, keeping duplicates.
        global::Melronor.Core.AuthoringCall[] calls = work.calls;
        string[] array = new string[calls.Length];
        for (int i = 0; i < array.Length; i++)
        {
          array[i] = calls[i].workId;
        }

        return array;
      }

      static CallWorkIds()
      {
        Instance = new global::Melronor.Ir.HmiBinding.CallWorkIds();
      }
    }

    [Serializable]
    internal sealed class SystemDeclMatches : FSharpFunc<global::Melronor.Core.SystemDecl, bool>
    {
      public global::Melronor.Core.AuthoringSystem system;

      [DebuggerNonUserCode]
      internal SystemDeclMatches(global::Melronor.Core.AuthoringSystem system)
      {
        this.system = system;
      }

      public override bool Invoke(global::Melronor.Core.SystemDecl s)
      {
        // Ties an SDF declaration to an authoring system by comparing the declared Name with the
        // system id.
        return string.Equals(s.Name, system.id);
      }
    }

    [Serializable]
    internal sealed class WorkInSystem : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringSystem system;

      [DebuggerNonUserCode]
      internal WorkInSystem(global::Melronor.Core.AuthoringSystem system)
      {
        this.system = system;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        return string.Equals(work.systemId, system.id);
      }
    }

    [Serializable]
    internal sealed class WorkOnEdge : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringEdge edge;

      [DebuggerNonUserCode]
      internal WorkOnEdge(global::Melronor.Core.AuthoringEdge edge)
      {
        this.edge = edge;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // A work is on the edge when it is either endpoint; direction does not matter.
        if (string.Equals(work.id, edge.source))
        {
          return true;
        }

        return string.Equals(work.id, edge.target);
      }
    }

    [Serializable]
    internal sealed class EdgeTouchesWorks : FSharpFunc<global::Melronor.Core.AuthoringEdge, bool>
    {
      public FSharpList<global::Melronor.Core.AuthoringWork> works;

      [DebuggerNonUserCode]
      internal EdgeTouchesWorks(FSharpList<global::Melronor.Core.AuthoringWork> works)
      {
        this.works = works;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringEdge edge)
      {
        // Scans all of the system's works for each edge, so the edge filter costs edges times
        // works comparisons.
        return ListModule.Exists<global::Melronor.Core.AuthoringWork>(new global::Melronor.Ir.HmiBinding.WorkOnEdge(edge), works);
      }
    }

    [Serializable]
    internal sealed class IsRearmEdge : FSharpFunc<global::Melronor.Core.AuthoringEdge, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsRearmEdge Instance;

      [DebuggerNonUserCode]
      internal IsRearmEdge()
      {
      }

      public override bool Invoke(global::Melronor.Core.AuthoringEdge edge)
      {
        // "=|>" marks rearm edges here. isDispatchable counts the same operator for both source
        // and target.
        return string.Equals(edge.@operator, "=|>");
      }

      static IsRearmEdge()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsRearmEdge();
      }
    }

    [Serializable]
    internal sealed class IsMutexEdgeOf : FSharpFunc<global::Melronor.Core.AuthoringEdge, bool>
    {
      public global::Melronor.Core.AuthoringWork work;

      [DebuggerNonUserCode]
      internal IsMutexEdgeOf(global::Melronor.Core.AuthoringWork work)
      {
        this.work = work;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringEdge edge)
      {
        // Mutex edges use "<|>" and count for the work at either end.
        if (string.Equals(edge.@operator, "<|>"))
        {
          if (string.Equals(edge.source, work.id))
          {
            return true;
          }

          return string.Equals(edge.target, work.id);
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class ClassifyWork : FSharpFunc<global::Melronor.Core.AuthoringWork, global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>>
    {
      public global::Melronor.Core.AuthoringResult analysis;

      public FSharpMap<string, global::Melronor.Ir.IrWork> irByAuthoring;

      public FSharpSet<string> called;

      public FSharpSet<string> rearmTargets;

      [DebuggerNonUserCode]
      internal ClassifyWork(global::Melronor.Core.AuthoringResult analysis, FSharpMap<string, global::Melronor.Ir.IrWork> irByAuthoring, FSharpSet<string> called, FSharpSet<string> rearmTargets)
      {
        this.analysis = analysis;
        this.irByAuthoring = irByAuthoring;
        this.called = called;
        this.rearmTargets = rearmTargets;
      }

      /// <summary>
      /// Classifies one work as (work, has I/O, is rearm, fourth flag). With duration 500 it is an
      /// action. A work with no I/O, zero duration, not initially finished and targeted by "=|&gt;"
      /// is a rearm. One with no I/O, zero duration and no caller that is not a rearm sets the
      /// fourth flag and is dropped.
      /// </summary>
      public override global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool> Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // A missing IR work counts as having no I/O, which lets zero-duration works fall into the
        // rearm or dropped cases.
        FSharpOption<global::Melronor.Ir.IrWork> irWork = MapModule.TryFind<string, global::Melronor.Ir.IrWork>(analysis.projectName + "." + work.id, irByAuthoring);
        bool item = irWork != null && HmiBinding.hasIo(irWork.Value);
        bool item2;
        // Initially finished works are never rearms, even when targeted by a rearm edge.
        if (!item && work.durationMs == 0 && !work.initialFinished)
        {
          item2 = rearmTargets.Contains(work.id);
        }
        else
        {
          item2 = false;
        }

        bool item3 = item2;
        bool item4;
        // Being called, or being a rearm, keeps the fourth flag off. A called zero-duration work
        // without I/O therefore remains an action.
        if (!item && work.durationMs == 0 && !called.Contains(work.id))
        {
          item4 = !item3;
        }
        else
        {
          item4 = false;
        }

        return new global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>(work, item, item3, item4);
      }
    }

    [Serializable]
    internal sealed class ActionWork : FSharpFunc<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>, global::Melronor.Core.AuthoringWork>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.ActionWork Instance;

      [DebuggerNonUserCode]
      internal ActionWork()
      {
      }

      public override global::Melronor.Core.AuthoringWork Invoke(global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool> tupledArg)
      {
        return tupledArg.Item1;
      }

      static ActionWork()
      {
        Instance = new global::Melronor.Ir.HmiBinding.ActionWork();
      }
    }

    [Serializable]
    internal sealed class IsAction : FSharpFunc<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsAction Instance;

      [DebuggerNonUserCode]
      internal IsAction()
      {
      }

      public override bool Invoke(global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool> tupledArg)
      {
        bool item3 = tupledArg.Item3;
        bool item4 = tupledArg.Item4;
        // Rearms are excluded first; the remaining works are actions unless the fourth flag is
        // set.
        if (item3)
        {
          return false;
        }

        return !item4;
      }

      static IsAction()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsAction();
      }
    }

    [Serializable]
    internal sealed class RearmWork : FSharpFunc<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>, global::Melronor.Core.AuthoringWork>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.RearmWork Instance;

      [DebuggerNonUserCode]
      internal RearmWork()
      {
      }

      public override global::Melronor.Core.AuthoringWork Invoke(global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool> tupledArg)
      {
        return tupledArg.Item1;
      }

      static RearmWork()
      {
        Instance = new global::Melronor.Ir.HmiBinding.RearmWork();
      }
    }

    [Serializable]
    internal sealed class IsRearm : FSharpFunc<global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool>, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsRearm Instance;

      [DebuggerNonUserCode]
      internal IsRearm()
      {
      }

      public override bool Invoke(global::System.Tuple<global::Melronor.Core.AuthoringWork, bool, bool, bool> tupledArg)
      {
        // Rearm membership comes straight from the third tuple item; the fourth flag is never set
        // together with it.
        return tupledArg.Item3;
      }

      static IsRearm()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsRearm();
      }
    }

    [Serializable]
    internal sealed class IsAnalogInput : FSharpFunc<string, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsAnalogInput Instance;

      [DebuggerNonUserCode]
      internal IsAnalogInput()
      {
      }

      public override bool Invoke(string input)
      {
        // Delegates to the shared compiled analogInput regex, so every spec check uses the same
        // pattern.
        return HmiBinding.analogInput.IsMatch(input);
      }

      static IsAnalogInput()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsAnalogInput();
      }
    }

    [Serializable]
    internal sealed class HasMutexPartner : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Melronor.Core.AuthoringEdge[] edges;

      [DebuggerNonUserCode]
      internal HasMutexPartner(global::Melronor.Core.AuthoringEdge[] edges)
      {
        this.edges = edges;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Builds the full partner list only to test that it is non-empty.
        return !(HmiBinding.mutexPartners(edges, work).TailOrNull == null);
      }
    }

    [Serializable]
    internal sealed class InitialFinished2Way : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.InitialFinished2Way Instance;

      [DebuggerNonUserCode]
      internal InitialFinished2Way()
      {
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Same predicate as InitialFinished3Way; buildUnit uses one per mutex shape.
        return work.initialFinished;
      }

      static InitialFinished2Way()
      {
        Instance = new global::Melronor.Ir.HmiBinding.InitialFinished2Way();
      }
    }

    [Serializable]
    internal sealed class OtherThan2Way : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringWork r;

      [DebuggerNonUserCode]
      internal OtherThan2Way(global::Melronor.Core.AuthoringWork r)
      {
        this.r = r;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Exclusion uses structural equality. A work equal in every field to the return work is
        // also treated as the return work.
        return !work.Equals(r, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    [Serializable]
    internal sealed class InitialFinished3Way : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.InitialFinished3Way Instance;

      [DebuggerNonUserCode]
      internal InitialFinished3Way()
      {
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        return work.initialFinished;
      }

      static InitialFinished3Way()
      {
        Instance = new global::Melronor.Ir.HmiBinding.InitialFinished3Way();
      }
    }

    [Serializable]
    internal sealed class OtherThan3Way : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringWork r;

      [DebuggerNonUserCode]
      internal OtherThan3Way(global::Melronor.Core.AuthoringWork r)
      {
        this.r = r;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Filtering with this predicate removes every work structurally equal to the return work,
        // so duplicates shrink the others list.
        return !work.Equals(r, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    [Serializable]
    internal sealed class UnitIrWorkEntry : FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Melronor.Ir.IrWork>>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.UnitIrWorkEntry Instance;

      [DebuggerNonUserCode]
      internal UnitIrWorkEntry()
      {
      }

      public override global::System.Tuple<string, global::Melronor.Ir.IrWork> Invoke(global::Melronor.Ir.IrWork work)
      {
        // Builds the same (QualifiedId, work) pair as IrWorkEntry.
        return new global::System.Tuple<string, global::Melronor.Ir.IrWork>(work.QualifiedId, work);
      }

      static UnitIrWorkEntry()
      {
        Instance = new global::Melronor.Ir.HmiBinding.UnitIrWorkEntry();
      }
    }

    [Serializable]
    internal sealed class UnitReturnKey : FSharpFunc<global::Melronor.Ir.HmiUnit, string>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.UnitReturnKey Instance;

      [DebuggerNonUserCode]
      internal UnitReturnKey()
      {
      }

      public override string Invoke(global::Melronor.Ir.HmiUnit u)
      {
        // Joins device and return API, e.g. Cyl and Ret give "Cyl.Ret". A unit without a return
        // side gives "Cyl.", which is why UnitHasReturn exists to exclude it.
        return u.Device + "." + u.ReturnApi;
      }

      static UnitReturnKey()
      {
        Instance = new global::Melronor.Ir.HmiBinding.UnitReturnKey();
      }
    }

    [Serializable]
    internal sealed class UnitHasReturn : FSharpFunc<global::Melronor.Ir.HmiUnit, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.UnitHasReturn Instance;

      [DebuggerNonUserCode]
      internal UnitHasReturn()
      {
      }

      public override bool Invoke(global::Melronor.Ir.HmiUnit u)
      {
        // A unit has a return side exactly when its ReturnApi is non-empty. Two-way and three-way
        // units without an initially finished action leave it empty.
        return !string.Equals(u.ReturnApi, "");
      }

      static UnitHasReturn()
      {
        Instance = new global::Melronor.Ir.HmiBinding.UnitHasReturn();
      }
    }

    [Serializable]
    internal sealed class MatchesReference : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public string systemId;

      public string reference;

      [DebuggerNonUserCode]
      internal MatchesReference(string systemId, string reference)
      {
        this.systemId = systemId;
        this.reference = reference;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Works outside systemId never match. In system S, the reference "F.W" matches a work
        // whose id is "S.F.W" or whose flow is F and name is W. A bare "W" also matches a flowless
        // work named W.
        if (string.Equals(work.systemId, systemId))
        {
          if (string.Equals(work.id, systemId + "." + reference) || string.Equals(work.flowName + "." + work.name, reference))
          {
            return true;
          }

          if (string.Equals(work.flowName, ""))
          {
            return string.Equals(work.name, reference);
          }

          return false;
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class WorkFinder : FSharpFunc<string, FSharpOption<global::Melronor.Core.AuthoringWork>>
    {
      public global::Melronor.Core.AuthoringResult analysis;

      public string systemId;

      [DebuggerNonUserCode]
      internal WorkFinder(global::Melronor.Core.AuthoringResult analysis, string systemId)
      {
        this.analysis = analysis;
        this.systemId = systemId;
      }

      public override FSharpOption<global::Melronor.Core.AuthoringWork> Invoke(string reference)
      {
        // TryFind returns the first match in analysis.works order. When several forms match
        // different works, the earlier work wins.
        return ArrayModule.TryFind<global::Melronor.Core.AuthoringWork>(new global::Melronor.Ir.HmiBinding.MatchesReference(systemId, reference), analysis.works);
      }
    }

    [Serializable]
    internal sealed class IsNotMutexEdge : FSharpFunc<global::Melronor.Core.AuthoringEdge, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsNotMutexEdge Instance;

      [DebuggerNonUserCode]
      internal IsNotMutexEdge()
      {
      }

      public override bool Invoke(global::Melronor.Core.AuthoringEdge edge)
      {
        // True for every operator except the mutex "<|>".
        return !string.Equals(edge.@operator, "<|>");
      }

      static IsNotMutexEdge()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsNotMutexEdge();
      }
    }

    [Serializable]
    internal sealed class IsPassiveKind : FSharpFunc<global::Melronor.Core.AuthoringSystem, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsPassiveKind Instance;

      [DebuggerNonUserCode]
      internal IsPassiveKind()
      {
      }

      public override bool Invoke(global::Melronor.Core.AuthoringSystem s)
      {
        // Compares the authoring kind string exactly, so any other spelling or case is not
        // passive.
        return string.Equals(s.kind, "passive");
      }

      static IsPassiveKind()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsPassiveKind();
      }
    }

    [Serializable]
    internal sealed class IsPlainApi : FSharpFunc<global::Melronor.Core.ApiDecl, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsPlainApi Instance;

      [DebuggerNonUserCode]
      internal IsPlainApi()
      {
      }

      public override bool Invoke(global::Melronor.Core.ApiDecl api)
      {
        // A plain API has no command reference, no type name and is not a reset. Shortcut APIs are
        // therefore plain.
        if (api.CommandRef == null && api.TypeNameOpt == null)
        {
          return !api.IsReset;
        }

        return false;
      }

      static IsPlainApi()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsPlainApi();
      }
    }

    [Serializable]
    internal sealed class IsPassiveDecl : FSharpFunc<global::Melronor.Core.SystemDecl, bool>
    {
      public string systemId;

      [DebuggerNonUserCode]
      internal IsPassiveDecl(string systemId)
      {
        this.systemId = systemId;
      }

      public override bool Invoke(global::Melronor.Core.SystemDecl s)
      {
        if (string.Equals(s.Name, systemId))
        {
          // A named system is passive only if every API is plain. An SDF system with no APIs
          // counts as passive.
          return ListModule.ForAll<global::Melronor.Core.ApiDecl>(global::Melronor.Ir.HmiBinding.IsPlainApi.Instance, s.Apis);
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class CallPairs : FSharpFunc<global::Melronor.Core.AuthoringWork, global::System.Tuple<string, string>[]>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.CallPairs Instance;

      [DebuggerNonUserCode]
      internal CallPairs()
      {
      }

      public override global::System.Tuple<string, string>[] Invoke(global::Melronor.Core.AuthoringWork work)
      {
        global::Melronor.Core.AuthoringCall[] calls = work.calls;
        global::System.Tuple<string, string>[] array = new global::System.Tuple<string, string>[calls.Length];
        for (int i = 0; i < array.Length; i++)
        {
          global::Melronor.Core.AuthoringCall authoringCall = calls[i];
          // Yields (API name, work id) pairs in call order, one per call, keeping duplicates.
          array[i] = new global::System.Tuple<string, string>(authoringCall.apiName, authoringCall.workId);
        }

        return array;
      }

      static CallPairs()
      {
        Instance = new global::Melronor.Ir.HmiBinding.CallPairs();
      }
    }

    [Serializable]
    internal sealed class IndexedBinding : FSharpFunc<global::System.Tuple<int, global::Melronor.Ir.HmiApiBinding>, global::Melronor.Ir.HmiApiBinding>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IndexedBinding Instance;

      [DebuggerNonUserCode]
      internal IndexedBinding()
      {
      }

      public override global::Melronor.Ir.HmiApiBinding Invoke(global::System.Tuple<int, global::Melronor.Ir.HmiApiBinding> tupledArg)
      {
        // Drops the index from an (index, binding) pair, keeping the binding.
        return tupledArg.Item2;
      }

      static IndexedBinding()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IndexedBinding();
      }
    }

    [Serializable]
    internal sealed class BindingIndex : FSharpFunc<global::System.Tuple<int, global::Melronor.Ir.HmiApiBinding>, int>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.BindingIndex Instance;

      [DebuggerNonUserCode]
      internal BindingIndex()
      {
      }

      public override int Invoke(global::System.Tuple<int, global::Melronor.Ir.HmiApiBinding> tupledArg)
      {
        // Keeps the index from an (index, binding) pair, e.g. as a sort key that restores the
        // original order.
        return tupledArg.Item1;
      }

      static BindingIndex()
      {
        Instance = new global::Melronor.Ir.HmiBinding.BindingIndex();
      }
    }

    [Serializable]
    internal sealed class PairFormatATail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal PairFormatATail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the last argument of a curried two-argument formatter and returns the finished
        // string.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class PairFormatA : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal PairFormatA(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the first of two string arguments to the wrapped formatter and wraps the rest,
        // so the format is completed one argument per Invoke.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.PairFormatATail(next);
      }
    }

    [Serializable]
    internal sealed class QuadFormatTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal QuadFormatTail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the fourth and last argument, returning the formatted text.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class QuadFormatStep3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal QuadFormatStep3(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the third argument and leaves one more for QuadFormatTail.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.QuadFormatTail(next);
      }
    }

    [Serializable]
    internal sealed class QuadFormatStep2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [DebuggerNonUserCode]
      internal QuadFormatStep2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        // Applies the second argument and leaves two more.
        FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(arg);
        return new HmiBinding.QuadFormatStep3(next);
      }
    }

    [Serializable]
    internal sealed class QuadFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;

      [DebuggerNonUserCode]
      internal QuadFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        // Starts a four-argument curried format: each step applies one string and wraps what
        // remains, until QuadFormatTail produces the text.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = inner.Invoke(arg);
        return new HmiBinding.QuadFormatStep2(next);
      }
    }

    [Serializable]
    internal sealed class PairFormatBTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal PairFormatBTail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class PairFormatB : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal PairFormatB(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Same two-step currying as PairFormatA, applying the first string and leaving the second.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.PairFormatBTail(next);
      }
    }

    [Serializable]
    internal sealed class InCommandOrStatusFlow : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringWork o;

      public global::Melronor.Core.AuthoringWork c;

      [DebuggerNonUserCode]
      internal InCommandOrStatusFlow(global::Melronor.Core.AuthoringWork o, global::Melronor.Core.AuthoringWork c)
      {
        this.o = o;
        this.c = c;
      }

      /// <summary>
      /// o is the status work and c the command work. A work in either flow is included, which
      /// widens the call list when status sits in another flow.
      /// </summary>
      public override bool Invoke(global::Melronor.Core.AuthoringWork w)
      {
        if (string.Equals(w.flowId, c.flowId))
        {
          return true;
        }

        return string.Equals(w.flowId, o.flowId);
      }
    }

    [Serializable]
    internal sealed class InCommandFlow : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringWork c;

      [DebuggerNonUserCode]
      internal InCommandFlow(global::Melronor.Core.AuthoringWork c)
      {
        this.c = c;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork w)
      {
        // Keeps only works in the command's flow, compared by flow id rather than flow name.
        return string.Equals(w.flowId, c.flowId);
      }
    }

    [Serializable]
    internal sealed class CallApiNames : FSharpFunc<global::Melronor.Core.AuthoringWork, FSharpList<string>>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.CallApiNames Instance;

      [DebuggerNonUserCode]
      internal CallApiNames()
      {
      }

      public override FSharpList<string> Invoke(global::Melronor.Core.AuthoringWork w)
      {
        global::Melronor.Core.AuthoringCall[] calls = w.calls;
        string[] array = new string[calls.Length];
        for (int i = 0; i < array.Length; i++)
        {
          // Lists the work's called API names in call order; commandBinding concatenates these
          // across works.
          array[i] = calls[i].apiName;
        }

        return ArrayModule.ToList<string>(array);
      }

      static CallApiNames()
      {
        Instance = new global::Melronor.Ir.HmiBinding.CallApiNames();
      }
    }

    [Serializable]
    internal sealed class IsOriginTarget : FSharpFunc<string, bool>
    {
      public FSharpSet<string> originTargets;

      [DebuggerNonUserCode]
      internal IsOriginTarget(FSharpSet<string> originTargets)
      {
        this.originTargets = originTargets;
      }

      public override bool Invoke(string value)
      {
        // Set membership on the exact API name. commandBinding requires it for every call before
        // choosing homing.
        return originTargets.Contains(value);
      }
    }

    [Serializable]
    internal sealed class CallWorkLookup : FSharpFunc<string, FSharpOption<string>>
    {
      public FSharpMap<string, string> callApiToWork;

      [DebuggerNonUserCode]
      internal CallWorkLookup(FSharpMap<string, string> callApiToWork)
      {
        this.callApiToWork = callApiToWork;
      }

      public override FSharpOption<string> Invoke(string c)
      {
        // A call API with no mapped work returns None and is dropped by ListModule.Choose.
        return MapModule.TryFind<string, string>(c, callApiToWork);
      }
    }

    [Serializable]
    internal sealed class ShortcutCallApiNames : FSharpFunc<global::Melronor.Core.AuthoringWork, FSharpList<string>>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.ShortcutCallApiNames Instance;

      [DebuggerNonUserCode]
      internal ShortcutCallApiNames()
      {
      }

      public override FSharpList<string> Invoke(global::Melronor.Core.AuthoringWork w)
      {
        global::Melronor.Core.AuthoringCall[] calls = w.calls;
        string[] array = new string[calls.Length];
        for (int i = 0; i < array.Length; i++)
        {
          // Same projection as CallApiNames, used for the whole-flow call list of shortcut APIs.
          array[i] = calls[i].apiName;
        }

        return ArrayModule.ToList<string>(array);
      }

      static ShortcutCallApiNames()
      {
        Instance = new global::Melronor.Ir.HmiBinding.ShortcutCallApiNames();
      }
    }

    [Serializable]
    internal sealed class InShortcutFlow : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringWork c;

      [DebuggerNonUserCode]
      internal InShortcutFlow(global::Melronor.Core.AuthoringWork c)
      {
        this.c = c;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork w)
      {
        // Flow membership by flow id for the shortcut work's flow.
        return string.Equals(w.flowId, c.flowId);
      }
    }

    [Serializable]
    internal sealed class IsOriginTargetForShortcut : FSharpFunc<string, bool>
    {
      public FSharpSet<string> originTargets;

      [DebuggerNonUserCode]
      internal IsOriginTargetForShortcut(FSharpSet<string> originTargets)
      {
        this.originTargets = originTargets;
      }

      public override bool Invoke(string value)
      {
        // Same set test as IsOriginTarget, applied to a shortcut's calledApis.
        return originTargets.Contains(value);
      }
    }

    [Serializable]
    internal sealed class IsCallWork : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Core.AuthoringCall call;

      [DebuggerNonUserCode]
      internal IsCallWork(global::Melronor.Core.AuthoringCall call)
      {
        this.call = call;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork work)
      {
        // Matches the called work by exact id, which must equal the call's workId with no project
        // prefix.
        return string.Equals(work.id, call.workId);
      }
    }

    [Serializable]
    internal sealed class InterlockExpr : FSharpFunc<global::Melronor.Core.AuthoringInterlock, string>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.InterlockExpr Instance;

      [DebuggerNonUserCode]
      internal InterlockExpr()
      {
      }

      public override string Invoke(global::Melronor.Core.AuthoringInterlock i)
      {
        // The key for DistinctBy, so interlocks are de-duplicated by exact expression text only.
        return i.expr;
      }

      static InterlockExpr()
      {
        Instance = new global::Melronor.Ir.HmiBinding.InterlockExpr();
      }
    }

    [Serializable]
    internal sealed class ShortcutCallWorkLookup : FSharpFunc<string, FSharpOption<string>>
    {
      public FSharpMap<string, string> callApiToWork;

      [DebuggerNonUserCode]
      internal ShortcutCallWorkLookup(FSharpMap<string, string> callApiToWork)
      {
        this.callApiToWork = callApiToWork;
      }

      public override FSharpOption<string> Invoke(string c)
      {
        // Same lookup as CallWorkLookup, for shortcut bindings.
        return MapModule.TryFind<string, string>(c, callApiToWork);
      }
    }

    [Serializable]
    internal sealed class IsHmiOutputSpec : FSharpFunc<string, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsHmiOutputSpec Instance;

      [DebuggerNonUserCode]
      internal IsHmiOutputSpec()
      {
      }

      public override bool Invoke(string spec)
      {
        // Leading whitespace is ignored. The "HMI. marker may occur anywhere in the spec,
        // including inside a later string.
        if (spec.TrimStart().StartsWith("output", StringComparison.Ordinal))
        {
          return spec.Contains("\"HMI.");
        }

        return false;
      }

      static IsHmiOutputSpec()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsHmiOutputSpec();
      }
    }

    [Serializable]
    internal sealed class HasHmiOutputSpec : FSharpFunc<global::Melronor.Core.WorkDecl, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.HasHmiOutputSpec Instance;

      [DebuggerNonUserCode]
      internal HasHmiOutputSpec()
      {
      }

      public override bool Invoke(global::Melronor.Core.WorkDecl work)
      {
        // One matching spec among the work's io specs is enough.
        return ListModule.Exists<string>(global::Melronor.Ir.HmiBinding.IsHmiOutputSpec.Instance, work.IoSpecs);
      }

      static HasHmiOutputSpec()
      {
        Instance = new global::Melronor.Ir.HmiBinding.HasHmiOutputSpec();
      }
    }

    [Serializable]
    internal sealed class FlowWorks : FSharpFunc<global::Melronor.Core.FlowDecl, FSharpList<global::Melronor.Core.WorkDecl>>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.FlowWorks Instance;

      [DebuggerNonUserCode]
      internal FlowWorks()
      {
      }

      public override FSharpList<global::Melronor.Core.WorkDecl> Invoke(global::Melronor.Core.FlowDecl flow)
      {
        // Exposes a flow's works so Collect can flatten all flows of a system.
        return flow.Works;
      }

      static FlowWorks()
      {
        Instance = new global::Melronor.Ir.HmiBinding.FlowWorks();
      }
    }

    [Serializable]
    internal sealed class SystemName : FSharpFunc<global::Melronor.Core.SystemDecl, string>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.SystemName Instance;

      [DebuggerNonUserCode]
      internal SystemName()
      {
      }

      public override string Invoke(global::Melronor.Core.SystemDecl s)
      {
        // Projects a declaration to its name, the same text SystemDeclMatches compares with system
        // ids.
        return s.Name;
      }

      static SystemName()
      {
        Instance = new global::Melronor.Ir.HmiBinding.SystemName();
      }
    }

    [Serializable]
    internal sealed class IsActiveWithoutHmiOutput : FSharpFunc<global::Melronor.Core.SystemDecl, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsActiveWithoutHmiOutput Instance;

      [DebuggerNonUserCode]
      internal IsActiveWithoutHmiOutput()
      {
      }

      public override bool Invoke(global::Melronor.Core.SystemDecl s)
      {
        global::Melronor.Core.SystemKind kind = s.Kind;
        global::Melronor.Core.SystemKind other = global::Melronor.Core.SystemKind.ActiveSystem;
        // Only active systems are tested, so passive systems never count as lacking HMI output.
        if (kind.Equals(other, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
          return !HmiBinding.hasHmiOutput(s);
        }

        return false;
      }

      static IsActiveWithoutHmiOutput()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsActiveWithoutHmiOutput();
      }
    }

    [Serializable]
    internal sealed class ApiOfSystem : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public string name;

      [DebuggerNonUserCode]
      internal ApiOfSystem(string name)
      {
        this.name = name;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Ownership is an exact match on OwnerSystem.
        return string.Equals(a.OwnerSystem, name);
      }
    }

    [Serializable]
    internal sealed class IsForeignCall : FSharpFunc<string, bool>
    {
      public string name;

      [DebuggerNonUserCode]
      internal IsForeignCall(string name)
      {
        this.name = name;
      }

      public override bool Invoke(string c)
      {
        // A call counts as foreign unless it starts with name + ".". For Ctl, "Ctl.Run" is local
        // while "Ctl2.Run" and a bare "Ctl" are foreign.
        return !c.StartsWith(name + ".", StringComparison.Ordinal);
      }
    }

    [Serializable]
    internal sealed class IsProduction : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.IsProduction Instance;

      [DebuggerNonUserCode]
      internal IsProduction()
      {
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Exact, case-sensitive role match on production.
        return string.Equals(a.Role, "production");
      }

      static IsProduction()
      {
        Instance = new global::Melronor.Ir.HmiBinding.IsProduction();
      }
    }

    [Serializable]
    internal sealed class ControllerRank : FSharpFunc<global::System.Tuple<int, string>, global::System.Tuple<int, int, int>>
    {
      public FSharpList<global::Melronor.Ir.HmiApiBinding> activeApis;

      [DebuggerNonUserCode]
      internal ControllerRank(FSharpList<global::Melronor.Ir.HmiApiBinding> activeApis)
      {
        this.activeApis = activeApis;
      }

      public override global::System.Tuple<int, int, int> Invoke(global::System.Tuple<int, string> tupledArg)
      {
        int item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        global::System.Tuple<int, int> obj = HmiBinding.controllerScore(activeApis, item2);
        int item3 = obj.Item1;
        int item4 = obj.Item2;
        // Negating both counts makes an ascending sort rank more production APIs first, then more
        // foreign calls, then the lower original index. Candidate (0, "A") scoring (1, 2) yields
        // (-1, -2, 0).
        return new global::System.Tuple<int, int, int>(-item3, -item4, item);
      }
    }

    [Serializable]
    internal sealed class ApiOfController : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public string controller;

      [DebuggerNonUserCode]
      internal ApiOfController(string controller)
      {
        this.controller = controller;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Same ownership test as ApiOfSystem, for the chosen controller.
        return string.Equals(a.OwnerSystem, controller);
      }
    }

    [Serializable]
    internal sealed class HasRole : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public string role;

      [DebuggerNonUserCode]
      internal HasRole(string role)
      {
        this.role = role;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Exact role comparison, used by findRole to return the first binding with that role.
        return string.Equals(a.Role, role);
      }
    }

    [Serializable]
    internal sealed class UnitOfDevice : FSharpFunc<global::Melronor.Ir.HmiUnit, bool>
    {
      public global::Melronor.Ir.HmiApiBinding a;

      [DebuggerNonUserCode]
      internal UnitOfDevice(global::Melronor.Ir.HmiApiBinding a)
      {
        this.a = a;
      }

      public override bool Invoke(global::Melronor.Ir.HmiUnit u)
      {
        // Pairs a binding with a unit through the Device text, so a binding with Device "" matches
        // only a unit whose Device is also "".
        return string.Equals(u.Device, a.Device);
      }
    }

    [Serializable]
    internal sealed class DecorateBinding : FSharpFunc<global::Melronor.Ir.HmiApiBinding, global::Melronor.Ir.HmiApiBinding>
    {
      public FSharpList<global::Melronor.Ir.HmiUnit> deviceUnits;

      public string controller;

      public FSharpOption<global::Melronor.Ir.HmiApiBinding> start;

      public FSharpOption<global::Melronor.Ir.HmiApiBinding> home;

      public FSharpOption<global::Melronor.Ir.HmiApiBinding> reset;

      [DebuggerNonUserCode]
      internal DecorateBinding(FSharpList<global::Melronor.Ir.HmiUnit> deviceUnits, string controller, FSharpOption<global::Melronor.Ir.HmiApiBinding> start, FSharpOption<global::Melronor.Ir.HmiApiBinding> home, FSharpOption<global::Melronor.Ir.HmiApiBinding> reset)
      {
        this.deviceUnits = deviceUnits;
        this.controller = controller;
        this.start = start;
        this.home = home;
        this.reset = reset;
      }

      public override global::Melronor.Ir.HmiApiBinding Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        string item;
        // Options are compared structurally, so a None start matches no binding and a binding
        // equal to start in every field is tagged START. Tags are checked in the order start,
        // home, reset, so one binding serving several gets only the first.
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::Melronor.Ir.HmiApiBinding>>(FSharpOption<global::Melronor.Ir.HmiApiBinding>.Some(a), start))
        {
          item = "START";
        }
        else if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::Melronor.Ir.HmiApiBinding>>(FSharpOption<global::Melronor.Ir.HmiApiBinding>.Some(a), home))
        {
          item = "ORIGIN_RETURN";
        }
        else if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<global::Melronor.Ir.HmiApiBinding>>(FSharpOption<global::Melronor.Ir.HmiApiBinding>.Some(a), reset))
        {
          item = "ALARM_RESET";
        }
        else
        {
          item = "";
        }

        string item2 = item;
        string value;
        // A direction tag is only computed for manual bindings owned by the controller. The first
        // unit whose Device equals the binding's device is used.
        if (string.Equals(a.Role, "manual") && string.Equals(a.OwnerSystem, controller))
        {
          FSharpOption<global::Melronor.Ir.HmiUnit> unitOpt = ListModule.TryFind<global::Melronor.Ir.HmiUnit>(new global::Melronor.Ir.HmiBinding.UnitOfDevice(a), deviceUnits);
          if (unitOpt != null)
          {
            string item3 = HmiBinding.directionTag(unitOpt.Value, a.DeviceApi);
            // A device API found in a unit slot gives e.g. "Cyl.ADV". A device API in no slot
            // gives "" rather than "Cyl.".
            value = (string.Equals(item3, "") ? "" : (a.Device + "." + item3));
          }
          else
          {
            value = "";
          }
        }
        else
        {
          value = "";
        }

        string item5 = value;
        string value2 = a.ApiId;
        string value3 = a.Name;
        string value4 = a.OwnerSystem;
        string value5 = a.OwnerKind;
        string value6 = a.Pattern;
        string value7 = a.Role;
        string value8 = a.CommandWork;
        string value9 = a.ObserveWork;
        string value10 = a.CommandQualifiedId;
        string value11 = a.ObserveQualifiedId;
        string value12 = a.Flow;
        string value13 = a.Product;
        FSharpList<string> value14 = a.Calls;
        FSharpList<string> value15 = a.CallWorks;
        string value16 = a.Device;
        string value17 = a.DeviceApi;
        string value18 = a.DeviceWork;
        string value19 = a.JogMode;
        string value20 = a.When;
        string value21 = a.While;
        FSharpList<global::Melronor.Core.AuthoringInterlock> value22 = a.Interlocks;
        string value23 = a.Declaration;
        string value24 = item2;
        // The membership flag is true for production, cycle, homing and reset, and false for
        // manual, other and any unknown role.
        FSharpList<string> items = FSharpList<string>.Cons("production", FSharpList<string>.Cons("cycle", FSharpList<string>.Cons("homing", FSharpList<string>.Cons("reset", FSharpList<string>.Empty))));
        // Every other field is copied unchanged. Only the panel tag, the role membership flag and
        // the manual direction tag are recomputed.
        return new global::Melronor.Ir.HmiApiBinding(value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15, value16, value17, value18, value19, value20, value21, value22, value23, value24, HmiBinding.listContains<string>(value7, value7, items), item5, a.InApiCommandWorkIds, a.Repeatable);
      }
    }

    [Serializable]
    internal sealed class IsManualInRow : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public string row;

      [DebuggerNonUserCode]
      internal IsManualInRow(string row)
      {
        this.row = row;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Only manual bindings belong to a manual row, matched on the exact ManualRow text.
        if (string.Equals(a.Role, "manual"))
        {
          return string.Equals(a.ManualRow, row);
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class UnitOfSystem : FSharpFunc<global::Melronor.Ir.HmiUnit, bool>
    {
      public global::Melronor.Core.SystemDecl system;

      [DebuggerNonUserCode]
      internal UnitOfSystem(global::Melronor.Core.SystemDecl system)
      {
        this.system = system;
      }

      public override bool Invoke(global::Melronor.Ir.HmiUnit u)
      {
        // Matches a unit to an SDF system by comparing the unit's Device with the declared Name.
        return string.Equals(u.Device, system.Name);
      }
    }

    [Serializable]
    internal sealed class ApiIdOf : FSharpFunc<global::Melronor.Ir.HmiApiBinding, string>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.ApiIdOf Instance;

      [DebuggerNonUserCode]
      internal ApiIdOf()
      {
      }

      public override string Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Projects a binding to its ApiId, the identifier button targets are checked against.
        return a.ApiId;
      }

      static ApiIdOf()
      {
        Instance = new global::Melronor.Ir.HmiBinding.ApiIdOf();
      }
    }

    [Serializable]
    internal sealed class CallsApi : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public global::Melronor.Core.SystemDecl system;

      public global::Melronor.Core.ApiDecl api;

      [DebuggerNonUserCode]
      internal CallsApi(global::Melronor.Core.SystemDecl system, global::Melronor.Core.ApiDecl api)
      {
        this.system = system;
        this.api = api;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Builds "System.Api", e.g. "Cyl.Adv", and tests it against the binding's Calls with exact
        // matching.
        string text = system.Name + "." + api.Name;
        FSharpList<string> bew = a.Calls;
        return HmiBinding.callListContains<string>(text, text, bew);
      }
    }

    [Serializable]
    internal sealed class ButtonForApi : OptimizedClosures.FSharpFunc<string, global::Melronor.Ir.HmiApiBinding, global::Melronor.Ir.HmiButton>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.ButtonForApi Instance;

      [DebuggerNonUserCode]
      internal ButtonForApi()
      {
      }

      public override global::Melronor.Ir.HmiButton Invoke(string id, global::Melronor.Ir.HmiApiBinding a)
      {
        // Two-argument form of apiButton, so guards and lifetime are derived exactly as for a
        // direct call.
        return HmiBinding.apiButton(id, a);
      }

      static ButtonForApi()
      {
        Instance = new global::Melronor.Ir.HmiBinding.ButtonForApi();
      }
    }

    [Serializable]
    internal sealed class CommandWorkIdOf : FSharpFunc<global::Melronor.Ir.HmiApiBinding, string>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.CommandWorkIdOf Instance;

      [DebuggerNonUserCode]
      internal CommandWorkIdOf()
      {
      }

      public override string Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Projects the command work id, which is "" for reset and unresolved bindings.
        return a.CommandWork;
      }

      static CommandWorkIdOf()
      {
        Instance = new global::Melronor.Ir.HmiBinding.CommandWorkIdOf();
      }
    }

    [Serializable]
    internal sealed class InterlockMentions : FSharpFunc<global::Melronor.Core.AuthoringInterlock, bool>
    {
      public global::Melronor.Core.ObserveDecl observe;

      [DebuggerNonUserCode]
      internal InterlockMentions(global::Melronor.Core.ObserveDecl observe)
      {
        this.observe = observe;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringInterlock ilk)
      {
        // Substring match, so an observe named Sen also matches an interlock mentioning Sensor2.
        return ilk.expr.Contains(observe.Name);
      }
    }

    [Serializable]
    internal sealed class ManualUsesObserve : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public global::Melronor.Core.ObserveDecl observe;

      [DebuggerNonUserCode]
      internal ManualUsesObserve(global::Melronor.Core.ObserveDecl observe)
      {
        this.observe = observe;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        if (string.Equals(a.Role, "manual"))
        {
          // A manual binding uses the observe if its while expression, or any interlock
          // expression, contains the observe name as a substring. Other roles never count.
          if (!a.While.Contains(observe.Name))
          {
            return ListModule.Exists<global::Melronor.Core.AuthoringInterlock>(new global::Melronor.Ir.HmiBinding.InterlockMentions(observe), a.Interlocks);
          }

          return true;
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class PairFormatCTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal PairFormatCTail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the final argument of a two-argument formatter.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class PairFormatC : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal PairFormatC(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the first of two arguments and wraps the remainder.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.PairFormatCTail(next);
      }
    }

    [Serializable]
    internal sealed class PairFormatDTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal PairFormatDTail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the final argument of a two-argument formatter.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class PairFormatD : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal PairFormatD(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the first of two arguments and wraps the remainder.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.PairFormatDTail(next);
      }
    }

    [Serializable]
    internal sealed class UnitHasReturnForRows : FSharpFunc<global::Melronor.Ir.HmiUnit, bool>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.UnitHasReturnForRows Instance;

      [DebuggerNonUserCode]
      internal UnitHasReturnForRows()
      {
      }

      public override bool Invoke(global::Melronor.Ir.HmiUnit u)
      {
        // Same test as UnitHasReturn: a non-empty ReturnApi.
        return !string.Equals(u.ReturnApi, "");
      }

      static UnitHasReturnForRows()
      {
        Instance = new global::Melronor.Ir.HmiBinding.UnitHasReturnForRows();
      }
    }

    [Serializable]
    internal sealed class ApiFlowName : FSharpFunc<global::Melronor.Ir.HmiApiBinding, string>
    {
      internal static readonly global::Melronor.Ir.HmiBinding.ApiFlowName Instance;

      [DebuggerNonUserCode]
      internal ApiFlowName()
      {
      }

      public override string Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Projects the binding's flow name, which is "" when no work was resolved.
        return a.Flow;
      }

      static ApiFlowName()
      {
        Instance = new global::Melronor.Ir.HmiBinding.ApiFlowName();
      }
    }

    [Serializable]
    internal sealed class IsHomingOf : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public string controller;

      [DebuggerNonUserCode]
      internal IsHomingOf(string controller)
      {
        this.controller = controller;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // Keeps homing bindings owned by the controller; both tests are exact.
        if (string.Equals(a.OwnerSystem, controller))
        {
          return string.Equals(a.Role, "homing");
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class NonHomingWorkOf : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public string controller;

      public FSharpSet<string> homingFlows;

      [DebuggerNonUserCode]
      internal NonHomingWorkOf(string controller, FSharpSet<string> homingFlows)
      {
        this.controller = controller;
        this.homingFlows = homingFlows;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork w)
      {
        // Keeps the controller's works whose flow name is not a homing flow. The test uses flow
        // names, not flow ids.
        if (string.Equals(w.systemId, controller))
        {
          return !homingFlows.Contains(w.flowName);
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class IsCommandWork : FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
      public global::Melronor.Ir.HmiApiBinding a;

      [DebuggerNonUserCode]
      internal IsCommandWork(global::Melronor.Ir.HmiApiBinding a)
      {
        this.a = a;
      }

      public override bool Invoke(global::Melronor.Core.AuthoringWork w)
      {
        // Matches a work to a binding by exact id against CommandWork. Bindings with CommandWork
        // "" match no work with a non-empty id.
        return string.Equals(w.id, a.CommandWork);
      }
    }

    [Serializable]
    internal sealed class TripleFormatATail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal TripleFormatATail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the third and last argument, returning the formatted text.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class TripleFormatAStep2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal TripleFormatAStep2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the second argument and leaves the last one for TripleFormatATail.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.TripleFormatATail(next);
      }
    }

    [Serializable]
    internal sealed class TripleFormatA : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [DebuggerNonUserCode]
      internal TripleFormatA(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        // Starts a three-argument curried format, applying one string per Invoke.
        FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(arg);
        return new HmiBinding.TripleFormatAStep2(next);
      }
    }

    [Serializable]
    internal sealed class TripleFormatBTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal TripleFormatBTail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the third and last argument, returning the formatted text.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class TripleFormatBStep2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal TripleFormatBStep2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the second argument and leaves one more.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.TripleFormatBTail(next);
      }
    }

    [Serializable]
    internal sealed class TripleFormatB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [DebuggerNonUserCode]
      internal TripleFormatB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        // Starts a second three-argument curried format chain.
        FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(arg);
        return new HmiBinding.TripleFormatBStep2(next);
      }
    }

    [Serializable]
    internal sealed class PairFormatETail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal PairFormatETail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string arg)
      {
        // Applies the final argument of a two-argument formatter.
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class PairFormatE : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal PairFormatE(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // Applies the first of two arguments and wraps the remainder.
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new HmiBinding.PairFormatETail(next);
      }
    }

    [Serializable]
    internal sealed class IsNotController : FSharpFunc<string, bool>
    {
      public string controller;

      [DebuggerNonUserCode]
      internal IsNotController(string controller)
      {
        this.controller = controller;
      }

      public override bool Invoke(string s)
      {
        // True for every name except the exact controller name.
        return !string.Equals(s, controller);
      }
    }

    [Serializable]
    internal sealed class IsActiveApi : FSharpFunc<global::Melronor.Ir.HmiApiBinding, bool>
    {
      public string target;

      [DebuggerNonUserCode]
      internal IsActiveApi(string target)
      {
        this.target = target;
      }

      public override bool Invoke(global::Melronor.Ir.HmiApiBinding a)
      {
        // An Active binding matches when its ApiId equals the target exactly.
        return string.Equals(a.ApiId, target);
      }
    }

    [Serializable]
    internal sealed class IsPassiveApiNamed : FSharpFunc<global::Melronor.Ir.HmiPassiveApi, bool>
    {
      public string target;

      [DebuggerNonUserCode]
      internal IsPassiveApiNamed(string target)
      {
        this.target = target;
      }

      public override bool Invoke(global::Melronor.Ir.HmiPassiveApi p)
      {
        // A passive API matches on ApiId as well, which is what yields E002 instead of E005.
        return string.Equals(p.ApiId, target);
      }
    }

    [Serializable]
    internal sealed class IsPermittedButton : FSharpFunc<global::Melronor.Ir.HmiButton, bool>
    {
      public string kind;

      public string target;

      [DebuggerNonUserCode]
      internal IsPermittedButton(string kind, string target)
      {
        this.kind = kind;
        this.target = target;
      }

      public override bool Invoke(global::Melronor.Ir.HmiButton button)
      {
        // A button permits a target only when both kind and target are equal, so the same target
        // under another kind does not count.
        if (string.Equals(button.Kind, kind))
        {
          return string.Equals(button.Target, target);
        }

        return false;
      }
    }
  }
}
