/*
 * Parses the statements of one flow inside a system block from a token array, moving a shared
 * position cursor (pos) forward as it goes. ParseSystemBody loops until a closing brace or the end
 * of the tokens. It routes each statement to zone-mutex parsing, to work declarations or to
 * endpoint statements, and adds one deferred node producer per statement to a list that
 * FlowBuilderList wraps. Work declarations resolve or compute a UID for each array instance and
 * store it in workUidBySysFlowName. The builders made for zone mutexes and endpoint statements are
 * handed that same dictionary.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Core;

namespace Melronor.Aas {

public static partial class Ds2AasSubmodel1 {

  // Member: ParseZoneMutex
  internal static FSharpFunc<Unit, FSharpList<ModelNode>> ParseZoneMutex(AasToken[] tokens, AasToken eof, Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, FSharpRef<int> pos, string sysInstName, string scopePrefix, FSharpOption<string> curFlowOpt, FSharpMap<string, int> symBindings) {
    // The keyword, name and opening brace are consumed first; if the block has no capacity clause,
    // capacity stays at 1.
    ExpectToken(tokens, eof, pos, "zone_mutex");
    string zmName = ExpectName(tokens, eof, pos, null);
    ExpectToken(tokens, eof, pos, "{");
    // Capacity is kept in an FSharpRef, and that ref object is passed to ZoneMutexBuilder; if a
    // capacity clause repeats, the later value overwrites the earlier one.
    FSharpRef<int> capacity = new FSharpRef<int>(1);
    // A repeated members clause adds to this list instead of replacing it, so all members clauses
    // end up merged in source order.
    List<FSharpList<QuerySegment>> membersSegLists = new List<FSharpList<QuerySegment>>();
    while (!(IsTokenText(tokens, pos, "}"))) {
      if (IsTokenText(tokens, pos, "capacity")) {
        ExpectToken(tokens, eof, pos, "capacity");
        ExpectToken(tokens, eof, pos, "=");
        FSharpRef<int> capacityRef = capacity;
        // The value token is taken whatever its kind and its Category is parsed as Int32, so a
        // non-numeric token makes ParseInt32 throw a FormatException.
        AasToken t = PeekToken(tokens, eof, pos, null);
        pos.contents = pos.contents + 1;
        capacityRef.contents = LanguagePrimitives.ParseInt32(t.Category);
        ExpectToken(tokens, eof, pos, ";");
      } else if (IsTokenText(tokens, pos, "members")) {
        ExpectToken(tokens, eof, pos, "members");
        ExpectToken(tokens, eof, pos, "=");
        ExpectToken(tokens, eof, pos, "[");
        // At least one qualified name is required inside the brackets; for example "members =
        // [A.B, C];" adds two segment lists.
        membersSegLists.Add(ParseQualifiedName(tokens, eof, pos, null));
        while (IsTokenText(tokens, pos, ",")) {
          ExpectToken(tokens, eof, pos, ",");
          membersSegLists.Add(ParseQualifiedName(tokens, eof, pos, null));
        }
        ExpectToken(tokens, eof, pos, "]");
        ExpectToken(tokens, eof, pos, ";");
      } else {
        // Any other token inside the block aborts parsing, and the message reports that token's
        // text and its line:column.
        throw new System.InvalidOperationException(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("Unexpected zone_mutex member '%s' at line %d:%d")).Invoke(PeekToken(tokens, eof, pos, null).Category).Invoke(PeekToken(tokens, eof, pos, null).Line3).Invoke(PeekToken(tokens, eof, pos, null).Column));
      }
    }
    ExpectToken(tokens, eof, pos, "}");
    FSharpList<FSharpList<QuerySegment>> membersSegs = SeqModule.ToList(membersSegLists);
    string zmAlias = "zonemutex";
    // The UID is computed from the alias and the dotted scope plus name; for example scopePrefix
    // "P.S.F" and name "Z" give computeUid("zonemutex", "P.S.F.Z").
    string zmUid = CoreEngine.computeUid(zmAlias, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s")).Invoke(scopePrefix).Invoke(zmName));
    return new ZoneMutexBuilder(workUidBySysFlowName, sysInstName, curFlowOpt, symBindings, zmName, capacity, membersSegs, zmUid);
  }

  // Member: BuildEndpointNodes
  internal static FSharpList<FSharpList<ModelNode>> BuildEndpointNodes(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, string flowName, FSharpMap<string, int> symEnv, FSharpList<AstEndpointItem> epItems) {
    // With exactly one item, its qualified name can resolve to several work UIDs, and each UID
    // gets its own single-node list. A name that matches three array instances therefore yields
    // three lists, each holding one WorkEndpoint with WorkRef and Drop.
    if (epItems.Length == 1) {
      AstEndpointItem epItem = epItems.Head;
      FSharpList<string> usedFlowsUids = ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, FSharpOption<string>.Some(flowName), epItem.QNameSegments, symEnv);
      ListCollector<FSharpList<ModelNode>> collector = new ListCollector<FSharpList<ModelNode>>();
      FSharpList<string> remainingUids = usedFlowsUids;
      // A TailOrNull of null marks the empty list at the end, so an unresolved name gives an empty
      // outer list.
      while (remainingUids.TailOrNull != null) {
        string flowRefUid = remainingUids.HeadOrDefault;
        collector.Add(FSharpList<ModelNode>.Cons(mkNode("WorkEndpoint", FSharpOption<string>.None, FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("WorkRef", ModelValue.NewMRef(flowRefUid)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Drop", ModelValue.NewMBool(epItem.DropFlag)), FSharpList<Tuple<string, ModelValue>>.Empty))), FSharpList<ModelNode>.Empty));
        remainingUids = remainingUids.TailOrNull;
      }
      return collector.Close();
    } else {
      // With zero or several items, every item is mapped through EndpointNodeMapper and the
      // results are flattened into one list, which becomes the only element of the outer list.
      return FSharpList<FSharpList<ModelNode>>.Cons(ListModule.Collect<AstEndpointItem, ModelNode>(new EndpointNodeMapper(workUidBySysFlowName, sysInstName, flowName, symEnv), epItems), FSharpList<FSharpList<ModelNode>>.Empty);
    }
  }

  // Member: ParseSystemBody
  internal static FSharpFunc<Unit, FSharpList<ModelNode>> ParseSystemBody(AasToken[] tokens, AasToken eof, string projectName, Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string, string>, string> compilerWorkUids, Dictionary<string, string> workQidsByUid, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, Dictionary<Tuple<string, string>, string> apiUidBySysAndName, Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, Dictionary<Tuple<string, string, string>, FSharpList<AstDim>> workArrayDimsBySysFlowBase, FSharpRef<int> pos, string sysBase, string sysInstName, FSharpMap<string, int> sysBindings, string flowName) {
    List<FSharpFunc<Unit, FSharpList<ModelNode>>> flatNodes = new List<FSharpFunc<Unit, FSharpList<ModelNode>>>();
    // These operators link groups of endpoints in a chained flow statement.
    FSharpSet<string> endpointOps = new FSharpSet<string>(FSharpList<string>.Cons(">", FSharpList<string>.Cons("|>", FSharpList<string>.Cons("->", FSharpList<string>.Cons("=>", FSharpList<string>.Cons("=|>", FSharpList<string>.Empty))))));
    // The loop stops at a closing brace without consuming it, so the caller has to consume the
    // brace that closes the body.
    while (!(pos.contents >= tokens.Length || IsTokenText(tokens, pos, "}"))) {
      if (IsTokenText(tokens, pos, "zone_mutex")) {
        // The owner prefix is project.system.flow, with ", " in the system instance name collapsed
        // to ",".
        string ownerForZm = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")).Invoke(projectName).Invoke(sysInstName.Replace(", ", ",")).Invoke(flowName);
        flatNodes.Add(ParseZoneMutex(tokens, eof, workUidBySysFlowName, pos, sysInstName, ownerForZm, FSharpOption<string>.Some(flowName), sysBindings));
      } else {
        // Lookahead decides whether "work" starts a declaration. The next token must be of kind
        // IDENT or STR, and the token after it must be "[", "finished", "{" or ";". Otherwise the
        // statement is parsed as endpoints.
        bool isWork = false;
        if (IsTokenText(tokens, pos, "work")) {
          string nameKind = PeekTokenAhead(tokens, eof, pos, 1).Text3;
          if (nameKind == "IDENT" || nameKind == "STR") {
            string afterName = PeekTokenAhead(tokens, eof, pos, 2).Category;
            if (afterName == "[" || afterName == "finished" || afterName == "{" || afterName == ";") {
              isWork = true;
            }
          }
        }
        if (isWork) {
          ExpectToken(tokens, eof, pos, "work");
          string baseName = ExpectName(tokens, eof, pos, null);
          FSharpList<AstDim> arrayDims = ParseArrayDims(tokens, eof, pos, null);
          bool isInstFinished;
          if (IsTokenText(tokens, pos, "finished")) {
            ExpectToken(tokens, eof, pos, "finished");
            isInstFinished = true;
          } else {
            isInstFinished = false;
          }
          // The body is not parsed here. Its tokens are skipped by counting brace depth, and
          // bodyStart and bodyEnd mark its range so it can be parsed again later for each
          // instance.
          int bodyStart = pos.contents;
          if (IsTokenText(tokens, pos, "{")) {
            ExpectToken(tokens, eof, pos, "{");
            int depth = 1;
            // The loop also stops at the end of the tokens, so an unclosed body ends the skip
            // without an error here.
            while ((pos.contents < tokens.Length) && ((depth > 0))) {
              AasToken tt = PeekToken(tokens, eof, pos, null);
              pos.contents = pos.contents + 1;
              if (tt.Category == "{") {
                depth = depth + 1;
              } else if (tt.Category == "}") {
                depth = depth - 1;
              }
            }
          } else {
            ExpectToken(tokens, eof, pos, ";");
          }
          int bodyEnd = pos.contents;
          FSharpList<Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>> instList;
          // Without dimensions there is one instance: empty coordinates, no bindings, the base
          // name as its raw name and no exports.
          if (arrayDims.TailOrNull == null) {
            instList = FSharpList<Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>>.Cons(new Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>(FSharpList<int>.Empty, "", MapModule.Empty<string, int>(), baseName, FSharpList<Tuple<string, ModelValue>>.Empty), FSharpList<Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>>.Empty);
          } else {
            // With dimensions, the dims are recorded for this system, flow and base, and
            // expandCoords produces one tuple per index combination, which ArrayIndexTupleMapper
            // maps.
            workArrayDimsBySysFlowBase[new Tuple<string, string, string>(sysInstName, flowName, baseName)] = arrayDims;
            string instNameForSuffix = formatDims(arrayDims);
            instList = ListModule.Map<Tuple<FSharpList<int>, string, FSharpMap<string, int>>, Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>>(new ArrayIndexTupleMapper(baseName, instNameForSuffix), expandCoords(arrayDims));
          }
          FSharpList<Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>> remainingInsts = instList;
          while (remainingInsts.TailOrNull != null) {
            Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>> tempInst = remainingInsts.HeadOrDefault;
            string finalRawNameForBind = tempInst.Item4;
            FSharpMap<string, int> finalSymForBind = tempInst.Item3;
            FSharpList<Tuple<string, ModelValue>> finalExports = tempInst.Item5;
            string projectOwnedSysInstName = sysInstName.Replace(", ", ",");
            string projectOwnedRawName = finalRawNameForBind.Replace(", ", ",");
            // Two candidate qualified IDs are built, one with the flow and one without. For
            // project P, system S, flow F and raw name W they are "P.S.F.W" and "P.S.W".
            string projectOwnedWorkQid = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s.%s.%s.%s")).Invoke(projectName).Invoke(projectOwnedSysInstName).Invoke(flowName).Invoke(projectOwnedRawName);
            string projectRetroWorkQid = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")).Invoke(projectName).Invoke(projectOwnedSysInstName).Invoke(projectOwnedRawName);
            string finalWorkUid = null;
            string knownUid;
            // The lookup tries the flow-qualified ID first, then the one without the flow, and
            // only if both miss does it compute a UID from the flow-qualified ID.
            if (compilerWorkUids.TryGetValue(new Tuple<string, string, string>(sysBase, flowName, projectOwnedWorkQid), out knownUid)) {
              finalWorkUid = knownUid;
            } else {
              if (compilerWorkUids.TryGetValue(new Tuple<string, string, string>(sysBase, flowName, projectRetroWorkQid), out knownUid)) {
                finalWorkUid = knownUid;
              } else {
                finalWorkUid = CoreEngine.computeUid("work", projectOwnedWorkQid);
              }
            }
            string finalUid = finalWorkUid;
            // The UID is stored under the instance's raw name, so later statements in this flow
            // can find this work through the shared dictionary.
            workUidBySysFlowName[new Tuple<string, string, string>(sysInstName, flowName, finalRawNameForBind)] = finalUid;
            // Each instance binding is folded into sysBindings through MapAddFolder, which gives
            // the bindings used to parse this instance's body.
            FSharpMap<string, int> finalSymForBody = MapModule.Fold<string, int, FSharpMap<string, int>>(MapAddFolder.Instance, sysBindings, finalSymForBind);
            // The cursor is saved and rewound to bodyStart, so the same body tokens are parsed
            // again for every instance with that instance's UID and bindings; it is then restored.
            int savedPos = pos.contents;
            pos.contents = bodyStart;
            FSharpFunc<Unit, FSharpList<ModelNode>> bodyL;
            if (IsTokenText(tokens, pos, "{")) {
              ExpectToken(tokens, eof, pos, "{");
              FSharpFunc<Unit, FSharpList<ModelNode>> parsedB = ParseFlowNodes(tokens, eof, projectName, tokenFieldTypes, workQidsByUid, varUidBySysAndName, obsUidBySysAndName, apiUidBySysAndName, pos, true, sysInstName, FSharpOption<string>.Some(flowName), FSharpOption<string>.Some(finalUid), finalSymForBody);
              ExpectToken(tokens, eof, pos, "}");
              bodyL = parsedB;
            } else {
              ExpectToken(tokens, eof, pos, ";");
              bodyL = EmptyNodeListFactory.Instance;
            }
            FSharpFunc<Unit, FSharpList<ModelNode>> finalBodyL = bodyL;
            pos.contents = savedPos;
            flatNodes.Add(new WorkBodyNode(isInstFinished, finalRawNameForBind, finalExports, finalUid, finalBodyL));
            remainingInsts = remainingInsts.TailOrNull;
          }
          // After all instances, the cursor jumps past the body and continue skips the endpoint
          // parsing below.
          pos.contents = bodyEnd;
          continue;
        }
        // Any other statement begins with endpoint items, and the token after them picks one of
        // three forms.
        FSharpList<AstEndpointItem> lhsEndpointItems = ParseEndpointItems(tokens, eof, pos, null);
        if (IsTokenText(tokens, pos, ";")) {
          ExpectToken(tokens, eof, pos, ";");
          // In the single-item form only the first parsed item is used; a qualified name with a
          // segment that matches SegmentHasTagTwoPredicate gets a CausalLinkBuilder instead of an
          // EndpointNode.
          AstEndpointItem firstItem = lhsEndpointItems.Head;
          if (ListModule.Exists<QuerySegment>(SegmentHasTagTwoPredicate.Instance, firstItem.QNameSegments)) {
            flatNodes.Add(new CausalLinkBuilder(workUidBySysFlowName, sysInstName, sysBindings, flowName, firstItem));
          } else {
            flatNodes.Add(new EndpointNode(workUidBySysFlowName, sysInstName, sysBindings, flowName, firstItem));
          }
        } else if (IsTokenText(tokens, pos, "<|>")) {
          // In a "<|>" chain the names of the first left-hand item come first, followed by each
          // qualified name after a separator; "A <|> B <|> C;" gives three segment lists.
          List<FSharpList<QuerySegment>> listSegs0 = new List<FSharpList<QuerySegment>>();
          listSegs0.Add(lhsEndpointItems.Head.QNameSegments);
          while (IsTokenText(tokens, pos, "<|>")) {
            ExpectToken(tokens, eof, pos, "<|>");
            listSegs0.Add(ParseQualifiedName(tokens, eof, pos, null));
          }
          ExpectToken(tokens, eof, pos, ";");
          FSharpList<FSharpList<QuerySegment>> listSegs = SeqModule.ToList(listSegs0);
          flatNodes.Add(new ChainListBuilder(workUidBySysFlowName, sysInstName, sysBindings, flowName, listSegs));
        } else {
          List<Tuple<string, FSharpList<AstEndpointItem>>> rhsItems0 = new List<Tuple<string, FSharpList<AstEndpointItem>>>();
          // Each operator is stored together with the endpoint items that follow it, in order; "A
          // > B -> C;" gives [(">", [B]), ("->", [C])].
          while (endpointOps.Contains(PeekToken(tokens, eof, pos, null).Category)) {
            AasToken op = PeekToken(tokens, eof, pos, null);
            pos.contents = pos.contents + 1;
            string opText = op.Category;
            FSharpList<AstEndpointItem> epItems = ParseEndpointItems(tokens, eof, pos, null);
            rhsItems0.Add(new Tuple<string, FSharpList<AstEndpointItem>>(opText, epItems));
          }
          ExpectToken(tokens, eof, pos, ";");
          FSharpList<Tuple<string, FSharpList<AstEndpointItem>>> rhsItems = SeqModule.ToList(rhsItems0);
          flatNodes.Add(new FlowGroupNode(workUidBySysFlowName, workArrayDimsBySysFlowBase, sysInstName, sysBindings, flowName, lhsEndpointItems, rhsItems));
        }
      }
    }
    // The deferred producers are wrapped in source order.
    return new FlowBuilderList(flatNodes);
  }

  // Member: CollectEndpointNodes
  internal static FSharpList<ModelNode> CollectEndpointNodes(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, FSharpList<AstEndpointItem> epItems) {
    // Each endpoint item is expanded through EndpointListContext, and all results are joined into
    // one flat list.
    return ListModule.Collect<AstEndpointItem, ModelNode>(new EndpointListContext(workUidBySysFlowName, sysInstName, sysBindings), epItems);
  }
}
}
