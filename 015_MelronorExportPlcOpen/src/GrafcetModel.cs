/*
 * Provides the helper functions that build GRAFCET charts in this namespace. deterministicUuid
 * turns a project uid and a local key into a stable UUID string, and cleanChartToken turns any
 * text into a safe name token. buildAuthoredWorkLookup indexes authored work declarations by
 * (system, flow, work), and authoredGuardOpt reads that index to prefer authored text over the IR
 * fallback. termFromCompiledExprNode turns compiled-expression JSON into GrafcetTerm trees, while
 * TransitionGuardFor and GetZoneTransitionTerm supply the mode-transition guards. NextIoSuffix
 * counts I/O suffixes through shared ref cells, and CollectBackEdges finds cycle-closing edges by
 * depth-first search.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
namespace Melronor.Export.PlcOpen {
  public static partial class GrafcetModel {
    /// <summary>
    /// Gives the same UUID for the same (projectUid, localKey) pair. It hashes a URN-style string
    /// with SHA-256, keeps the first 16 bytes and stamps the version and variant bits. It then
    /// formats the bytes as lowercase 8-4-4-4-12 hex. Changing the URN prefix or the separators
    /// would change every UUID already emitted for existing projects.
    /// </summary>
    public static string deterministicUuid(string projectUid,
                                           string localKey) {
      byte[] bytes =
        Encoding.UTF8.GetBytes($"urn:melronor:aml:grafcet:{projectUid}:{localKey}");
      byte[] hash = System.Security.Cryptography.SHA256.HashData(bytes);
      // Keeps only bytes 0..15 of the 32-byte hash, because a UUID holds exactly 128 bits.
      byte[] h16 = ArrayModule.GetSubArray<byte>(hash, 0, 16);
      // Sets the high nibble of byte 6 to 5, which is the version field, and keeps its low nibble.
      // Example: 0xA3 & 0x0F = 0x03, and 0x03 | 0x50 = 0x53.
      h16[6] = (byte)(((uint)h16[6] & 15U) | 80U);
      // Forces the top two bits of byte 8 to binary 10, the RFC 4122 variant. Example: 0xF1 & 0x3F
      // = 0x31, and 0x31 | 0x80 = 0xB1.
      h16[8] = (byte)(((uint)h16[8] & 63U) | 128U);
      return $"{Convert.ToHexString(h16, 0, 4).ToLowerInvariant()}-{Convert.ToHexString(h16, 4, 2).ToLowerInvariant()}-{Convert.ToHexString(h16, 6, 2).ToLowerInvariant()}-{Convert.ToHexString(h16, 8, 2).ToLowerInvariant()}-{Convert.ToHexString(h16, 10, 6).ToLowerInvariant()}";
    }
    internal static string cleanChartToken(string raw) {
      string s = Regex.Replace(((!object.ReferenceEquals(raw, (object)null)) ? raw
                                                                 : ""),
                               "[^\\p{L}\\p{N}_]+", "_")
                   .Trim('_');
      // Ensures the token is never empty: a result with no usable characters falls back to "Flow".
      return ((!string.IsNullOrEmpty(s)) ? s : "Flow");
    }
    /// <summary>
    /// Builds an immutable map from (system name, flow name, work name) to WorkDecl. Works declared
    /// directly on a system get "" as the flow name, so they sit apart from flow-level works with
    /// the same name. Later entries with an equal key overwrite earlier ones, so only the last such
    /// declaration survives.
    /// </summary>
    internal static FSharpMap<Tuple<string,
                                    string,
                                    string>,
                              WorkDecl>
    buildAuthoredWorkLookup(SdfDocument sdf) =>
      MapModule.OfSeq<Tuple<string, string, string>, WorkDecl>(SeqModule.Map<
           KeyValuePair<Tuple<string, string, string>, WorkDecl>,
           Tuple<Tuple<string, string, string>, WorkDecl>>(
        FSharpFunc<KeyValuePair<Tuple<string, string, string>, WorkDecl>,
                   Tuple<Tuple<string, string, string>, WorkDecl>>.FromConverter(
          kv => new Tuple<Tuple<string, string, string>, WorkDecl>(kv.Key, kv.Value)),
        (new Func<IEnumerable<KeyValuePair<Tuple<string,
                                                 string,
                                                 string>,
                                           WorkDecl>>>(() => {
           Dictionary<Tuple<string, string, string>, WorkDecl> d =
             new Dictionary<Tuple<string, string, string>, WorkDecl>();
           FSharpList<SystemDecl> systems = sdf.Project.Systems;
           // An F# list cell with a null tail is the empty list, so this loop visits each element
           // and stops at the end.
           for (FSharpList<SystemDecl> _sys = systems; _sys.TailOrNull != null;
                _sys = _sys.TailOrNull) {
             SystemDecl sys = _sys.HeadOrDefault;
             // Uses the unrolled works when that list is non-empty, and otherwise uses the works
             // as written.
             FSharpList<WorkDecl> _par =
               (((sys.UnrolledWorks.TailOrNull == null)) ? sys.Works
                                                         : sys.UnrolledWorks);
             for (FSharpList<WorkDecl> _par1 = _par; _par1.TailOrNull != null;
                  _par1 = _par1.TailOrNull) {
               WorkDecl par = _par1.HeadOrDefault;
               // The empty flow name marks a system-level work. authoredGuardOpt looks up this
               // exact key as its second choice.
               d[new Tuple<string,
                           string,
                           string>(sys.Name, "", par.Name)] = par;
             }
             for (FSharpList<FlowDecl> _flow = sys.Flows;
                  _flow.TailOrNull != null; _flow = _flow.TailOrNull) {
               FlowDecl flow = _flow.HeadOrDefault;
               // Flows pick their list the same way: unrolled works if there are any, otherwise
               // the declared works.
               FSharpList<WorkDecl> _par2 = (
                        ((flow.UnrolledWorks.TailOrNull == null))
                          ? flow.Works
                          : flow.UnrolledWorks);
               for (FSharpList<WorkDecl> _par3 = _par2; _par3.TailOrNull != null;
                    _par3 = _par3.TailOrNull) {
                 WorkDecl par = _par3.HeadOrDefault;
                 d[new Tuple<string, string,
                             string>(sys.Name, flow.Name, par.Name)] = par;
               }
             }
           }
           return d;
         }))()));
    /// <summary>
    /// Resolves a text value for an IR work in three steps. It first tries the authored WorkDecl
    /// under the work's own flow, then the system-level entry with flow "", and finally falls back
    /// to fallbackIr. pickAuthored chooses which field of the WorkDecl to read. A None result, or a
    /// value that is blank or whitespace-only, does not count and moves on to the next step. When
    /// w.FlowName is already "", both lookups use the same key.
    /// </summary>
    internal static FSharpOption<string>
    authoredGuardOpt(FSharpMap<Tuple<string, string, string>, WorkDecl>
                       authoredLookup,
                     IrWork w,
                     FSharpFunc<WorkDecl, FSharpOption<string>> pickAuthored,
                     FSharpOption<string> fallbackIr) {
      FSharpOption<WorkDecl> oe = MapModule.TryFind<
          Tuple<string, string, string>, WorkDecl>(
        new Tuple<string, string, string>(
          w.SystemName, w.FlowName, w.SourceName),
        authoredLookup);
      FSharpOption<string> fromF =
        ((oe == null) ? ((FSharpOption<string>)null)
                      : pickAuthored.Invoke(oe.Value));
      // An authored value made only of whitespace is treated as absent, so it never hides a later
      // source.
      if (fromF != null) {
        string x = fromF.Value;
        if (!string.IsNullOrWhiteSpace(x))
          return FSharpOption<string>.Some(fromF.Value);
      }
      FSharpOption<WorkDecl> oe1 = MapModule.TryFind<
          Tuple<string, string, string>, WorkDecl>(
        new Tuple<string, string, string>(w.SystemName, "", w.SourceName),
        authoredLookup);
      FSharpOption<string> fromS =
        ((oe1 == null) ? ((FSharpOption<string>)null)
                       : pickAuthored.Invoke(oe1.Value));
      if (fromS != null) {
        FSharpOption<string> v = fromS;
        string x1 = v.Value;
        if (!string.IsNullOrWhiteSpace(x1))
          return FSharpOption<string>.Some(v.Value);
      }
      // fallbackIr is returned as given, even when it is None.
      return fallbackIr;
    }
    /// <summary>
    /// Advances one of two shared counters and returns a numbered suffix. DI and AI advance the B
    /// counter, and DO and AO advance the Q counter. The counter is increased before it is read, so
    /// numbering starts at 1. Example: DI, AI, DO gives "-B1", "-B2", "-Q1". Any other direction,
    /// including lowercase forms, returns "-" and leaves both counters unchanged.
    /// </summary>
    internal static string NextIoSuffix(FSharpRef<int> bCounter,
                                        FSharpRef<int> qCounter,
                                        string dir) {
      if (string.Equals(dir, "DI") || string.Equals(dir, "AI")) {
        bCounter.contents = bCounter.contents + 1;
        return $"-B{bCounter.contents}";
      }
      if (string.Equals(dir, "DO") || string.Equals(dir, "AO")) {
        qCounter.contents = qCounter.contents + 1;
        return $"-Q{qCounter.contents}";
      }
      return "-";
    }
    /// <summary>
    /// Reads the "text" property of an object node, and returns "0" when the node or that property
    /// is missing. It is used for the operands of numeric comparisons.
    /// </summary>
    static string textOrZero(JsonNode n) {
      if (n == null) { return "0"; }
      JsonNode jt = n.AsObject()["text"];
      return ((jt != null) ? jt.GetValue<string>() : "0");
    }
    /// <summary>
    /// Recursively turns one compiled-expression JSON node into a GrafcetTerm. Missing nodes,
    /// non-object nodes and unknown "kind" values all become constant true, so a broken or partial
    /// tree never adds a blocking condition. Each literal, reference, unary and binary node maps to
    /// one term, and unary and binary nodes recurse into their "children" array.
    /// </summary>
    internal static GrafcetTerm termFromCompiledExprNode(JsonNode node) {
      if (node == null) { return GrafcetTerm.GtConstTrue; }
      JsonObject o = node as JsonObject;
      if (o != null) {
        JsonNode jk = o["kind"];
        string kind = ((jk != null) ? jk.GetValue<string>() : "");
        if (string.Equals(kind, "literal")) {
          JsonNode jdt = o["dataType"];
          // A literal with no "dataType" is treated as BOOL.
          string dt = ((jdt != null) ? jdt.GetValue<string>() : "BOOL");
          if (string.Equals(dt, "BOOL")) {
            JsonNode jv = o["value"];
            // A BOOL literal with no "value" becomes constant false. Note that a missing node as a
            // whole becomes true instead.
            if (jv == null) { return GrafcetTerm.GtConstFalse; }
            if (jv.GetValue<bool>()) { return GrafcetTerm.GtConstTrue; }
            return GrafcetTerm.GtConstFalse;
          }
          JsonNode jt = o["text"];
          string s = ((jt != null) ? jt.GetValue<string>() : "0");
          // A literal that is not BOOL is carried as a boolean variable named by its "text", or
          // "0" when there is none.
          return GrafcetTerm.NewGtBoolVar(s, null);
        } else if (string.Equals(kind, "reference")) {
          JsonNode jr = o["reference"];
          string sym = ((jr != null) ? jr.GetValue<string>() : "REF");
          // These reference names become step variables instead of plain booleans: MANUAL maps to
          // "0", ORIGIN_REQ to "10", HOMING to "20", AUTO_READY to "30", AUTO_RUN to "40", HOLD to
          // "50" and FAULT to "99". These are the same step ids that TransitionGuardFor tests.
          if (string.Equals(sym, "HMI_ST_MANUAL")) {
            return GrafcetTerm.NewGtStepVar("0");
          } else if (string.Equals(sym, "HMI_ST_ORIGIN_REQ")) {
            return GrafcetTerm.NewGtStepVar("10");
          } else if (string.Equals(sym, "HMI_ST_HOMING")) {
            return GrafcetTerm.NewGtStepVar("20");
          } else if (string.Equals(sym, "HMI_ST_AUTO_READY")) {
            return GrafcetTerm.NewGtStepVar("30");
          } else if (string.Equals(sym, "HMI_ST_AUTO_RUN")) {
            return GrafcetTerm.NewGtStepVar("40");
          } else if (string.Equals(sym, "HMI_ST_HOLD")) {
            return GrafcetTerm.NewGtStepVar("50");
          } else if (string.Equals(sym, "HMI_ST_FAULT")) {
            return GrafcetTerm.NewGtStepVar("99");
          } else {
            return GrafcetTerm.NewGtBoolVar(sym, null);
          }
        } else if (string.Equals(kind, "unary")) {
          JsonNode jo = o["op"];
          // The op is lowercased, so "NOT" and "Not" also negate. Any other unary op passes its
          // child through unchanged.
          string op =
            ((jo != null) ? jo.GetValue<string>().ToLowerInvariant() : "not");
          JsonNode jc = o["children"];
          JsonArray children = jc as JsonArray;
          // A unary node with no children acts on constant true.
          GrafcetTerm child =
            ((children != null && children.Count > 0)
               ? GrafcetModel.termFromCompiledExprNode(children[0])
               : GrafcetTerm.GtConstTrue);
          if (string.Equals(op, "not")) { return GrafcetTermOps.mkNot(child); }
          return child;
        } else if (string.Equals(kind, "binary")) {
          JsonNode jo = o["op"];
          string op =
            ((jo != null) ? jo.GetValue<string>().ToLowerInvariant() : "and");
          JsonNode jc = o["children"];
          JsonArray children0 = jc as JsonArray;
          JsonNode child0;
          JsonNode child1;
          // If there are fewer than two children, both operands become null. They then turn into
          // constant true for and/or, or into "0" for comparisons.
          if (children0 != null && children0.Count >= 2) {
            JsonArray children = children0;
            child0 = children[0];
            child1 = children[1];
          } else {
            child0 = null;
            child1 = null;
          }
          switch (op)
          {
          case "and":
            return GrafcetTermOps.mkAnd(
              FSharpList<GrafcetTerm>.Cons(GrafcetModel.termFromCompiledExprNode(
                                             child0),
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetModel.termFromCompiledExprNode(
                                               child1),
                                             FSharpList<GrafcetTerm>.Empty)));
          case "or":
            return GrafcetTermOps.mkOr(FSharpList<GrafcetTerm>.Cons(
                                         GrafcetModel.termFromCompiledExprNode(
                                           child0),
                                         FSharpList<GrafcetTerm>.Cons(
                                           GrafcetModel.termFromCompiledExprNode(
                                             child1),
                                           FSharpList<GrafcetTerm>.Empty)));
          // Any op other than and/or is kept as a numeric comparison of the operands' raw "text".
          // The operands are not translated recursively, so a nested expression without "text"
          // compares as "0".
          default:
            string leftStr = textOrZero(child0);
            string rightStr = textOrZero(child1);
            return GrafcetTerm.NewGtNumericCompare(op, leftStr, rightStr);
          }
        } else {
          return GrafcetTerm.GtConstTrue;
        }
      }
      return GrafcetTerm.GtConstTrue;
    }
    /// <summary>
    /// Returns the built-in guard for each named mode transition, as a combination of step
    /// variables and HMI booleans. Example: HMI_TR_TO_ORIGIN_REQ fires when (step 0 AND
    /// HMI_PB_MODE_AUTO) OR HMI_ALARM_RESET_ACCEPTED. Any name not listed, however it is spelled,
    /// falls to the default guard HMI_PB_ESTOP OR HMI_ANY_FAULT.
    /// </summary>
    internal static GrafcetTerm TransitionGuardFor(string target) {
      switch (target) {
      case "HMI_TR_TO_MANUAL":
        return GrafcetTerm.NewGtBoolVar("HMI_PB_MODE_MANUAL", null);
      case "HMI_TR_TO_ORIGIN_REQ":
        return GrafcetTermOps.mkOr(FSharpList<GrafcetTerm>.Cons(
                                     GrafcetTermOps.mkAnd(FSharpList<GrafcetTerm>.Cons(
                                       GrafcetTerm.NewGtStepVar("0"),
                                       FSharpList<GrafcetTerm>.Cons(
                                         GrafcetTerm.NewGtBoolVar(
                                           "HMI_PB_MODE_AUTO", null),
                                         FSharpList<GrafcetTerm>.Empty))),
                                     FSharpList<GrafcetTerm>.Cons(
                                       GrafcetTerm.NewGtBoolVar(
                                         "HMI_ALARM_RESET_ACCEPTED", null),
                                       FSharpList<GrafcetTerm>.Empty)));
      case "HMI_TR_TO_HOMING":
        // The homing button is only accepted while one of the steps 0, 10, 30 or 50 is active.
        return GrafcetTermOps.mkAnd(
          FSharpList<GrafcetTerm>.Cons(GrafcetTerm.NewGtBoolVar(
                                         "HMI_PB_HOMING", null),
                                       FSharpList<GrafcetTerm>.Cons(
                                         GrafcetTermOps.mkOr(
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetTerm.NewGtStepVar("0"),
                                             FSharpList<GrafcetTerm>.Cons(
                                               GrafcetTerm.NewGtStepVar(
                                                 "10"),
                                               FSharpList<GrafcetTerm>.Cons(
                                                 GrafcetTerm.NewGtStepVar(
                                                   "30"),
                                                 FSharpList<GrafcetTerm>.Cons(
                                                   GrafcetTerm.NewGtStepVar(
                                                     "50"),
                                                   FSharpList<GrafcetTerm>.Empty))))),
                                         FSharpList<GrafcetTerm>.Empty)));
      case "HMI_TR_TO_AUTO_READY":
        // Ready is reached in two ways: from step 20 once the origin flow is done, the machine is
        // at origin and no work is running, or from step 50 when stop is pressed.
        return GrafcetTermOps.mkOr(FSharpList<GrafcetTerm>.Cons(
                                     GrafcetTermOps.mkAnd(FSharpList<GrafcetTerm>.Cons(
                                       GrafcetTerm.NewGtStepVar("20"),
                                       FSharpList<GrafcetTerm>.Cons(
                                         GrafcetTerm.NewGtBoolVar(
                                           "HMI_ORIGIN_FLOW_DONE", null),
                                         FSharpList<GrafcetTerm>.Cons(
                                           GrafcetTerm.NewGtBoolVar(
                                             "HMI_AT_ORIGIN", null),
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetTermOps.mkNot(
                                               GrafcetTerm.NewGtBoolVar(
                                                 "HMI_ANY_WORK_GOING", null)),
                                             FSharpList<GrafcetTerm>.Empty))))),
                                     FSharpList<GrafcetTerm>.Cons(
                                       GrafcetTermOps.mkAnd(FSharpList<GrafcetTerm>.Cons(
                                         GrafcetTerm.NewGtStepVar("50"),
                                         FSharpList<GrafcetTerm>.Cons(
                                           GrafcetTerm.NewGtBoolVar(
                                             "HMI_PB_STOP", null),
                                           FSharpList<GrafcetTerm>.Empty))),
                                       FSharpList<GrafcetTerm>.Empty)));
      case "HMI_TR_TO_AUTO_RUN":
        // Start is only accepted from step 30 or 50, and only while neither stop nor hold is
        // pressed.
        return GrafcetTermOps.mkAnd(
          FSharpList<GrafcetTerm>.Cons(GrafcetTerm.NewGtBoolVar(
                                         "HMI_PB_START", null),
                                       FSharpList<GrafcetTerm>.Cons(
                                         GrafcetTermOps.mkOr(
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetTerm.NewGtStepVar("30"),
                                             FSharpList<GrafcetTerm>.Cons(
                                               GrafcetTerm.NewGtStepVar("50"),
                                               FSharpList<GrafcetTerm>.Empty))),
                                         FSharpList<GrafcetTerm>.Cons(
                                           GrafcetTermOps.mkNot(
                                             GrafcetTerm.NewGtBoolVar(
                                               "HMI_PB_STOP", null)),
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetTermOps.mkNot(
                                               GrafcetTerm.NewGtBoolVar(
                                                 "HMI_PB_HOLD", null)),
                                             FSharpList<GrafcetTerm>.Empty)))));
      case "HMI_TR_TO_HOLD":
        // Hold applies in step 40, or in step 30 while work is still running, and requires either
        // the hold or the stop button.
        return GrafcetTermOps.mkAnd(
          FSharpList<GrafcetTerm>.Cons(GrafcetTermOps.mkOr(
                                         FSharpList<GrafcetTerm>.Cons(
                                           GrafcetTerm.NewGtStepVar("40"),
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetTermOps.mkAnd(
                                               FSharpList<GrafcetTerm>.Cons(
                                                 GrafcetTerm.NewGtStepVar("30"),
                                                 FSharpList<GrafcetTerm>.Cons(
                                                   GrafcetTerm.NewGtBoolVar(
                                                     "HMI_ANY_WORK_GOING",
                                                     null),
                                                   FSharpList<GrafcetTerm>.Empty))),
                                             FSharpList<GrafcetTerm>.Empty))),
                                       FSharpList<GrafcetTerm>.Cons(
                                         GrafcetTermOps.mkOr(
                                           FSharpList<GrafcetTerm>.Cons(
                                             GrafcetTerm.NewGtBoolVar(
                                               "HMI_PB_HOLD", null),
                                             FSharpList<GrafcetTerm>.Cons(
                                               GrafcetTerm.NewGtBoolVar(
                                                 "HMI_PB_STOP", null),
                                               FSharpList<GrafcetTerm>.Empty))),
                                         FSharpList<GrafcetTerm>.Empty)));
      default:
        return GrafcetTermOps.mkOr(FSharpList<GrafcetTerm>.Cons(
                                     GrafcetTerm.NewGtBoolVar("HMI_PB_ESTOP",
                                                              null),
                                     FSharpList<GrafcetTerm>.Cons(
                                       GrafcetTerm.NewGtBoolVar(
                                         "HMI_ANY_FAULT", null),
                                       FSharpList<GrafcetTerm>.Empty)));
      }
    }
    /// <summary>
    /// Returns the guard and the optional integer pair for a transition name. An entry in
    /// zone1TrTerms takes precedence over the built-in guard. A name with no entry gets
    /// TransitionGuardFor(name) and None for the pair. Either way the result is a new tuple.
    /// </summary>
    internal static Tuple<GrafcetTerm, FSharpOption<Tuple<int, int>>>
    GetZoneTransitionTerm(Dictionary<string, Tuple<GrafcetTerm, FSharpOption<Tuple<int, int>>>>
          zone1TrTerms,
        string name) {
      Tuple<GrafcetTerm, FSharpOption<Tuple<int, int>>> tup;
      if (zone1TrTerms.TryGetValue(name, out tup)) {
        return new Tuple<GrafcetTerm, FSharpOption<Tuple<int, int>>>(tup.Item1,
                                                                     tup.Item2);
      }
      return new Tuple<GrafcetTerm, FSharpOption<Tuple<int, int>>>(
        TransitionGuardFor(name), (FSharpOption<Tuple<int, int>>)null);
    }
    /// <summary>
    /// Linear search that returns true when s equals an element of xs1 by ordinal string equality.
    /// An empty list returns false. The loop walks the list in place instead of recursing, so a
    /// long list adds no stack depth.
    /// </summary>
    internal static bool ListContains<T>(string s, T e, FSharpList<string> xs1) {
      while (true) {
        if (xs1.TailOrNull == null) {
          return false;
        }
        FSharpList<string> _par = xs1;
        FSharpList<string> xs2 = _par.TailOrNull;
        string h = _par.HeadOrDefault;
        if (string.Equals(s, h)) {
          return true;
        }
        xs1 = xs2;
      }
    }
    /// <summary>
    /// Depth-first search from u that records the step uid of every back edge it finds. Each
    /// adjacency entry is a pair of (target node, step uid). The state values mean 0 for unvisited,
    /// 1 for on the current path and 2 for finished. The caller must seed state with 0 for every
    /// node that can be reached and give each such node an entry in adj, or the indexers will
    /// throw. Recursion depth grows with the longest path.
    /// </summary>
    internal static void CollectBackEdges(Dictionary<string,
                                                     List<Tuple<string, string>>>
                                            adj,
                                          Dictionary<string, int> state,
                                          HashSet<string> backUids,
                                          string u) {
      state[u] = 1;
      List<Tuple<string, string>> _par = adj[u];
      for (List<Tuple<string, string>>.Enumerator enumerator =
             _par.GetEnumerator();
           enumerator.MoveNext();) {
        Tuple<string, string> pair = enumerator.Current;
        string toU = pair.Item1;
        string stepUid = pair.Item2;
        // A self-loop, or an edge to a node that is still on the current path, closes a cycle.
        // Example: with A to B (s1) and B to A (s2), the search visits A and then B, finds A
        // marked 1, and records s2.
        if (string.Equals(u, toU) || state[toU] == 1) {
          backUids.Add(stepUid);
        } else if (state[toU] == 0) {
          CollectBackEdges(adj, state, backUids, toU);
        }
      }
      // Marking the node finished means later searches from other roots skip it. It also means an
      // edge into an already finished node is not counted as a back edge.
      state[u] = 2;
    }
  }
}
