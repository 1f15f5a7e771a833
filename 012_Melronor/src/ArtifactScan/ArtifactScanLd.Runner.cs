using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanLd
  {
    /// <summary>
    /// The declarations of one interface group (inputVars, outputVars, ...), in document order;
    /// a missing interface or group gives the empty list.
    /// </summary>
    internal static FSharpList<VarDeclInfo> ParseVarDeclGroup(XNamespace ns, XElement ifEl, string dir, string groupName)
    {
      if (ifEl == null) return FSharpList<VarDeclInfo>.Empty;
      List<VarDeclInfo> decls = new List<VarDeclInfo>();
      foreach (XElement v in SeqModule.Collect<XElement, IEnumerable<XElement>, XElement>(new VariableElementsSelector(ns), ifEl.Elements(ns + groupName)))
        decls.Add(parseVarDecl(ns, dir, v));
      return SeqModule.ToList(decls);
    }

    internal static FSharpList<InConn> parseConnections(XNamespace ns, XElement el)
    {
      XElement cpi = el.Element(ns + "connectionPointIn");
      if (cpi == null) return FSharpList<InConn>.Empty;
      List<InConn> conns = new List<InConn>();
      foreach (XElement c in cpi.Elements(ns + "connection"))
      {
        XAttribute refId = c.Attribute("refLocalId");
        if (refId == null) throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: <connection> missing refLocalId");
        // Only block and rail pins are named; an unnamed connection reads the source's OUT pin.
        FSharpOption<string> formal = FormalParameterReader.Instance.Invoke(c);
        conns.Add(new InConn(parseLocalId(refId.Value), formal == null ? "OUT" : formal.Value));
      }
      return SeqModule.ToList(conns);
    }

    internal static int parseLocalId(string text)
    {
      if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)) return id;
      throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: invalid localId " + text);
    }

    internal static string childText(XNamespace ns, XElement el, string child)
    {
      XElement c = el.Element(ns + child);
      return c == null ? "" : c.Value.Trim();
    }

    internal static FSharpOption<LdElement> parseLdElement(XNamespace ns, XElement el, int net, HashSet<string> connectorNames)
    {
      string kind = el.Name.LocalName;
      if (string.Equals(kind, "comment") || string.Equals(kind, "addData")) return null;
      XAttribute idAt = el.Attribute("localId");
      if (idAt == null) throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: <" + kind + "> missing localId");
      int id = parseLocalId(idAt.Value);
      XAttribute negAt = el.Attribute("negated");
      bool negated = negAt != null && negAt.Value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
      XAttribute nameAt = el.Attribute("name");
      string label = nameAt == null ? "" : nameAt.Value;
      switch (kind)
      {
        case "leftPowerRail":
          return FSharpOption<LdElement>.Some(LdElement.NewLeftRail(id, net));
        case "rightPowerRail":
          return FSharpOption<LdElement>.Some(LdElement.NewRightRail(id, net, parseConnections(ns, el)));
        case "inVariable":
          return FSharpOption<LdElement>.Some(LdElement.NewInVar(id, net, childText(ns, el, "expression")));
        case "outVariable":
        case "inOutVariable":
          return FSharpOption<LdElement>.Some(LdElement.NewOutVar(id, net, childText(ns, el, "expression"), parseConnections(ns, el)));
        case "contact":
        {
          XAttribute edgeAt = el.Attribute("edge");
          string edge = edgeAt == null ? "none" : edgeAt.Value.Trim().ToLowerInvariant();
          ContactEdgeKind kindOfEdge = string.Equals(edge, "rising") ? ContactEdgeKind.RisingEdgeContact : string.Equals(edge, "falling") ? ContactEdgeKind.FallingEdgeContact : ContactEdgeKind.LevelContact;
          return FSharpOption<LdElement>.Some(LdElement.NewContactNode(id, net, negated, kindOfEdge, childText(ns, el, "variable"), parseConnections(ns, el)));
        }
        case "coil":
        {
          XAttribute storageAt = el.Attribute("storage");
          string storage = storageAt == null ? "none" : storageAt.Value.Trim().ToLowerInvariant();
          CoilStorageKind kindOfStorage = string.Equals(storage, "set") ? CoilStorageKind.SetCoil : string.Equals(storage, "reset") ? CoilStorageKind.ResetCoil : CoilStorageKind.NormalCoil;
          return FSharpOption<LdElement>.Some(LdElement.NewCoilNode(id, net, negated, kindOfStorage, childText(ns, el, "variable"), parseConnections(ns, el)));
        }
        case "connector":
          connectorNames.Add(label);
          return FSharpOption<LdElement>.Some(LdElement.NewConnectorNode(id, net, label, parseConnections(ns, el)));
        case "continuation":
          return FSharpOption<LdElement>.Some(LdElement.NewContinuationNode(id, net, label));
        case "block":
        {
          XAttribute typeAt = el.Attribute("typeName");
          if (typeAt == null) throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: <block> missing typeName");
          XAttribute instAt = el.Attribute("instanceName");
          FSharpOption<string> instanceName = instAt == null || string.IsNullOrWhiteSpace(instAt.Value) ? null : FSharpOption<string>.Some(instAt.Value.Trim());
          List<Tuple<string, FSharpList<InConn>>> inputs = new List<Tuple<string, FSharpList<InConn>>>();
          List<string> outputs = new List<string>();
          XElement inVars = el.Element(ns + "inputVariables");
          if (inVars != null)
            foreach (XElement v in inVars.Elements(ns + "variable"))
            {
              FSharpOption<string> formal = FormalParameterReader.Instance.Invoke(v);
              inputs.Add(new Tuple<string, FSharpList<InConn>>(formal == null ? "" : formal.Value, parseConnections(ns, v)));
            }
          XElement outVars = el.Element(ns + "outputVariables");
          if (outVars != null)
            foreach (XElement v in outVars.Elements(ns + "variable"))
            {
              FSharpOption<string> formal = FormalParameterReader.Instance.Invoke(v);
              outputs.Add(formal == null ? "" : formal.Value);
            }
          return FSharpOption<LdElement>.Some(LdElement.NewBlockNode(id, net, typeAt.Value.Trim(), instanceName, SeqModule.ToList(inputs), SeqModule.ToList(outputs)));
        }
        default:
          throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: unsupported LD element <" + kind + ">");
      }
    }

    /// <summary>
    /// Parses an &lt;LD&gt; body into networks ordered by network ordinal, each network's elements
    /// in dependency order (ConnectorNetworkMapper). An element takes the network of its own
    /// mapping (networkId net_N); without one it stays in the network of the element before it,
    /// and a left rail or &lt;network&gt; wrapper without a mapping opens the next ordinal from
    /// the counter. Item2 holds the connector names, Item3 the counter for the next POU.
    /// </summary>
    internal static Tuple<Tuple<int, LdElement[]>[], FSharpSet<string>, int> parseLdBody(XNamespace ns, XNamespace mapNs, XElement ld, int netOrdBase)
    {
      int counter = netOrdBase;
      int current = int.MinValue;
      List<LdElement> elements = new List<LdElement>();
      HashSet<string> connectorNames = new HashSet<string>(StringComparer.Ordinal);
      foreach (XElement top in ld.Elements())
      {
        bool wrapper = NetworkElementTest.Instance.Invoke(top);
        IEnumerable<XElement> members = wrapper ? top.Elements() : new XElement[] { top };
        if (wrapper) current = int.MinValue;
        foreach (XElement el in members)
        {
          FSharpOption<int> mapped = ParseNetworkId(mapNs, el);
          if (mapped == null && wrapper && current == int.MinValue) mapped = ParseNetworkId(mapNs, top);
          if (mapped != null)
          {
            current = mapped.Value;
            if (current >= counter) counter = current + 1;
          }
          else if (current == int.MinValue || string.Equals(el.Name.LocalName, "leftPowerRail"))
          {
            current = counter;
            counter++;
          }
          FSharpOption<LdElement> parsed = parseLdElement(ns, el, current, connectorNames);
          if (parsed != null) elements.Add(parsed.Value);
        }
      }
      Dictionary<string, int> connectorIdByName = new Dictionary<string, int>(StringComparer.Ordinal);
      foreach (LdElement e in elements)
        if (e is LdElement.ConnectorNode c) connectorIdByName[c._labelName] = c._localId;
      Tuple<int, LdElement[]>[] networks = SeqModule.ToArray(SeqModule.Map(new ConnectorNetworkMapper(connectorIdByName), SeqModule.SortBy(TupleKeySelector.Instance, SeqModule.GroupBy(NetworkOrdSelector.Instance, elements))));
      return new Tuple<Tuple<int, LdElement[]>[], FSharpSet<string>, int>(networks, new FSharpSet<string>(connectorNames), counter);
    }

    /// <summary>
    /// Depth-first walk from one element through its input connections: every element an element
    /// reads from is appended before it, each at most once.
    /// </summary>
    internal static void kqf(Dictionary<string, int> connectorIdByName, IDictionary<int, LdElement> byId, HashSet<int> visited, List<LdElement> acc, int id)
    {
      if (!visited.Add(id) || !byId.TryGetValue(id, out LdElement e)) return;
      foreach (int dep in GetInputConnectionIds(connectorIdByName, byId, e))
        kqf(connectorIdByName, byId, visited, acc, dep);
      acc.Add(e);
    }

    internal static FSharpResult<ScalarValue, ArtifactScanFault> foldStandardBlock(string opLower, FSharpList<ScalarValue> args)
    {
      FSharpResult<ScalarValue, ArtifactScanFault> acc = FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(args.HeadOrDefault);
      for (FSharpList<ScalarValue> rest = args.TailOrNull; !rest.IsEmpty && acc.IsOk; rest = rest.TailOrNull)
        acc = ArtifactScanSt.evalBinaryOp(opLower, acc.ResultValue, rest.HeadOrDefault);
      return acc;
    }

    /// <summary>
    /// Evaluates a standard LD block on its formal-ordered inputs with the ST operator tables:
    /// ADD, MUL, AND, OR, XOR take two or more inputs; SUB, DIV, MOD and the comparisons two; NOT,
    /// ABS and REAL_TO_LREAL one. Anything else is a type-mismatch fault.
    /// </summary>
    internal static FSharpResult<ScalarValue, ArtifactScanFault> evalStandardBlock(string tyUpper, FSharpList<ScalarValue> args)
    {
      int n = args.Length;
      switch (tyUpper)
      {
        case "ADD": if (n >= 2) return foldStandardBlock("+", args); break;
        case "MUL": if (n >= 2) return foldStandardBlock("*", args); break;
        case "AND": if (n >= 2) return foldStandardBlock("and", args); break;
        case "OR": if (n >= 2) return foldStandardBlock("or", args); break;
        case "XOR": if (n >= 2) return foldStandardBlock("xor", args); break;
        case "SUB": if (n == 2) return foldStandardBlock("-", args); break;
        case "DIV": if (n == 2) return foldStandardBlock("/", args); break;
        case "MOD": if (n == 2) return foldStandardBlock("%", args); break;
        case "EQ": if (n == 2) return foldStandardBlock("==", args); break;
        case "NE": if (n == 2) return foldStandardBlock("!=", args); break;
        case "LT": if (n == 2) return foldStandardBlock("<", args); break;
        case "LE": if (n == 2) return foldStandardBlock("<=", args); break;
        case "GT": if (n == 2) return foldStandardBlock(">", args); break;
        case "GE": if (n == 2) return foldStandardBlock(">=", args); break;
        case "NOT": if (n == 1) return ArtifactScanSt.evalUnaryOp("not", args.HeadOrDefault); break;
        case "ABS": if (n == 1) return ArtifactScanSt.evalUnaryOp("abs", args.HeadOrDefault); break;
        case "REAL_TO_LREAL": if (n == 1) return ArtifactScanSt.evalUnaryOp("real_to_lreal", args.HeadOrDefault); break;
      }
      return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewTypeMismatchFault(string.Format(CultureInfo.InvariantCulture, "Unsupported LD block {0} with {1} inputs", tyUpper, n)));
    }

    /// <summary>
    /// One FB instance and, under "key.name", every FB instance declared inside it; each starts
    /// with the declared initial values.
    /// </summary>
    internal static void addFbInstance(FSharpMap<string, ParsedPouDef> fbDefs, string key, ParsedPouDef def, FSharpList<string> typePath, Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>> acc)
    {
      if (ListModule.Contains(def.pouName, typePath))
        throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: recursive function block " + def.pouName);
      FSharpMap<string, ScalarValue> vars = MapModule.Empty<string, ScalarValue>();
      foreach (VarDeclInfo d in ListModule.Concat(new[] { def.inputDecls, def.inOutDecls, def.outputDecls, def.localDecls, def.externalDecls }))
      {
        FSharpOption<ParsedPouDef> nested = d.isDerivedFunctionBlock ? MapModule.TryFind(d.typeName2, fbDefs) : null;
        if (nested != null) addFbInstance(fbDefs, key + "." + d.variableName, nested.Value, FSharpList<string>.Cons(def.pouName, typePath), acc);
        else if (!d.isDerivedFunctionBlock) vars = vars.Add(d.variableName, d.initialScalarValue);
      }
      acc[key] = new Tuple<string, FSharpMap<string, ScalarValue>>(def.pouName, vars);
    }

    public partial class LdXmlScanRunner
    {
      /// <summary>
      /// Loads a PLCopen TC6 document: every POU with an LD body is parsed, function blocks are
      /// kept by type name, and the programs scheduled by pouInstance elements of the tasks and
      /// resources run in that order, each under its instance name. Variables of all scheduled
      /// programs share one state; FB instances are keyed "instance.name".
      /// </summary>
      public LdXmlScanRunner(string xmlText)
      {
        XDocument doc;
        try
        {
          doc = XDocument.Parse(xmlText);
        }
        catch (XmlException ex)
        {
          throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: " + ex.Message, ex);
        }
        XNamespace ns = doc.Root.Name.Namespace;
        XNamespace mapNs = XNamespace.Get("urn:melronor:plc-program:1");
        Dictionary<string, ParsedPouDef> progDefs = new Dictionary<string, ParsedPouDef>(StringComparer.Ordinal);
        FSharpMap<string, ParsedPouDef> fbs = MapModule.Empty<string, ParsedPouDef>();
        int counter = 1;
        foreach (XElement pou in doc.Descendants(ns + "pou"))
        {
          Tuple<ParsedPouDef, int> parsed = parsePouDef(ns, mapNs, pou, counter);
          counter = parsed.Item2;
          if (string.Equals(parsed.Item1.pouKindText, "functionBlock")) fbs = fbs.Add(parsed.Item1.pouName, parsed.Item1);
          else if (string.Equals(parsed.Item1.pouKindText, "program")) progDefs[parsed.Item1.pouName] = parsed.Item1;
        }
        IEnumerable<XElement> schedulers = SeqModule.Append(doc.Descendants(ns + "task"), doc.Descendants(ns + "resource"));
        scheduledPrograms = SeqModule.ToList(SeqModule.Choose(new ProgramInstanceMapper(progDefs), SeqModule.Collect<XElement, IEnumerable<XElement>, XElement>(new PouInstanceSelector(ns), schedulers)));
        if (scheduledPrograms.IsEmpty) throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: no pouInstance schedules an LD program");
        progName = scheduledPrograms.HeadOrDefault.Item2.pouName;
        fbDefs = fbs;
        FSharpMap<string, ScalarValue> vars = MapModule.Empty<string, ScalarValue>();
        FSharpMap<string, Tuple<string, string>> meta = MapModule.Empty<string, Tuple<string, string>>();
        Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>> instances = new Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>>(StringComparer.Ordinal);
        foreach (Tuple<string, ParsedPouDef> prog in scheduledPrograms)
        {
          ParsedPouDef def = prog.Item2;
          foreach (VarDeclInfo d in ListModule.Concat(new[] { def.inputDecls, def.inOutDecls, def.outputDecls, def.localDecls, def.externalDecls }))
          {
            if (d.isDerivedFunctionBlock)
            {
              FSharpOption<ParsedPouDef> fb = MapModule.TryFind(d.typeName2, fbs);
              if (fb != null) addFbInstance(fbs, prog.Item1 + "." + d.variableName, fb.Value, FSharpList<string>.Empty, instances);
            }
            else if (!vars.ContainsKey(d.variableName))
            {
              vars = vars.Add(d.variableName, d.initialScalarValue);
              meta = meta.Add(d.variableName, new Tuple<string, string>(d.typeName2, d.directionText));
            }
          }
        }
        declMeta = meta;
        scratchVars = MapModule.Filter(BranchKeyPredicate.Default, vars);
        committed = MapModule.Filter(NonBranchKeyPredicate.Default, vars);
        committedFbInstances = MapModule.OfSeq(SeqModule.Map(FuncConvert.FromFunc<KeyValuePair<string, Tuple<string, FSharpMap<string, ScalarValue>>>, Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>>(kv => new Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>(kv.Key, kv.Value)), instances));
        committedEdgePrev = MapModule.Empty<Tuple<string, int>, bool>();
        pendingInternalState = null;
        scanIdx = 0L;
        gate = new object();
        sourceUtf8Sha256 = LazyExtensions.Create(new XmlHashProvider(xmlText));
      }

      FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState()
      {
        lock (gate) return committed;
      }

      /// <summary>
      /// Every name must be a declared external input (isExternalWritableInput) of its declared
      /// type and finite; nothing is written unless all pass.
      /// </summary>
      void IArtifactScanRunner.SetInputs(FSharpMap<string, ScalarValue> inputs)
      {
        lock (gate)
        {
          foreach (KeyValuePair<string, ScalarValue> kv in inputs)
          {
            FSharpOption<Tuple<string, string>> meta = MapModule.TryFind(kv.Key, declMeta);
            if (meta == null)
              throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_UNKNOWN: Symbol {0} is not declared", kv.Key));
            if (!isExternalWritableInput(kv.Key, meta.Value.Item2))
              throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_NOT_WRITABLE: Symbol {0} is not an external input", kv.Key));
            checkLdInputTypeMatch(kv.Key, meta.Value.Item1, kv.Value);
            if (!isFiniteInputValue(kv.Value))
              throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_TYPE: Symbol {0} value is not finite", kv.Key));
          }
          FSharpMap<string, ScalarValue> next = committed;
          foreach (KeyValuePair<string, ScalarValue> kv in inputs) next = next.Add(kv.Key, kv.Value);
          committed = next;
        }
      }

      /// <summary>
      /// Adopts the candidate state and, when it belongs to the same scan, the FB-instance and edge
      /// state held back by prepareScan; the scan index advances by one.
      /// </summary>
      FSharpMap<string, ScalarValue> IArtifactScanRunner.CommitPreparedScan(PreparedArtifactScan scan)
      {
        lock (gate)
        {
          FSharpMap<string, ScalarValue> next = committed;
          foreach (KeyValuePair<string, ScalarValue> kv in scan.CandidateState)
            if (next.ContainsKey(kv.Key)) next = next.Add(kv.Key, kv.Value);
          committed = next;
          if (pendingInternalState != null && pendingInternalState.Value.Item1 == scan.ScanIndex)
          {
            committedFbInstances = pendingInternalState.Value.Item2;
            committedEdgePrev = pendingInternalState.Value.Item3;
          }
          pendingInternalState = null;
          scanIdx++;
          return committed;
        }
      }

      /// <summary>
      /// Runs one scan of the scheduled programs over copies of the committed state without
      /// committing it. With a budget (record capacity, operand-read capacity) it also returns
      /// the network trace. A fault stops the scan and leaves the candidate equal to the
      /// committed state.
      /// </summary>
      internal Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>> prepareScan(FSharpOption<Tuple<int, int>> budget)
      {
        lock (gate)
        {
          Dictionary<string, ScalarValue> working = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
          foreach (KeyValuePair<string, ScalarValue> kv in committed) working[kv.Key] = kv.Value;
          foreach (KeyValuePair<string, ScalarValue> kv in scratchVars) working[kv.Key] = kv.Value;
          Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> workingFbs = new Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>>(StringComparer.Ordinal);
          foreach (KeyValuePair<string, Tuple<string, FSharpMap<string, ScalarValue>>> kv in committedFbInstances)
          {
            Dictionary<string, ScalarValue> inst = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, ScalarValue> v in kv.Value.Item2) inst[v.Key] = v.Value;
            workingFbs[kv.Key] = new Tuple<string, Dictionary<string, ScalarValue>>(kv.Value.Item1, inst);
          }
          Dictionary<Tuple<string, int>, bool> workingEdges = new Dictionary<Tuple<string, int>, bool>();
          foreach (KeyValuePair<Tuple<string, int>, bool> kv in committedEdgePrev) workingEdges[kv.Key] = kv.Value;
          Dictionary<int, ScalarValue> preOperands = new Dictionary<int, ScalarValue>();
          List<string> written = new List<string>();
          List<ArtifactInstructionObservation> records = new List<ArtifactInstructionObservation>();
          FSharpRef<int> readSequence = new FSharpRef<int>(0);
          FSharpRef<int> storedReads = new FSharpRef<int>(0);
          FSharpRef<int> droppedReads = new FSharpRef<int>(0);
          FSharpRef<int> droppedRecords = new FSharpRef<int>(0);
          FSharpRef<int> observedNets = new FSharpRef<int>(0);
          FSharpRef<FSharpOption<ArtifactScanFault>> faultOpt = new FSharpRef<FSharpOption<ArtifactScanFault>>(null);
          for (FSharpList<Tuple<string, ParsedPouDef>> rest = scheduledPrograms; !rest.IsEmpty && faultOpt.contents == null; rest = rest.TailOrNull)
            EvaluateNetworks(this, budget, working, workingFbs, workingEdges, preOperands, written, records, readSequence, storedReads, droppedReads, droppedRecords, observedNets, faultOpt, rest.HeadOrDefault.Item1, working, true, rest.HeadOrDefault.Item2.networkEntries);
          FSharpMap<string, ScalarValue> candidate = committed;
          pendingInternalState = null;
          if (faultOpt.contents == null)
          {
            foreach (KeyValuePair<string, ScalarValue> kv in committed) candidate = candidate.Add(kv.Key, working[kv.Key]);
            FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> fbs = MapModule.Empty<string, Tuple<string, FSharpMap<string, ScalarValue>>>();
            foreach (KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>> kv in workingFbs)
              fbs = fbs.Add(kv.Key, new Tuple<string, FSharpMap<string, ScalarValue>>(kv.Value.Item1, MapModule.OfSeq(SeqModule.Map(FuncConvert.FromFunc<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>(v => new Tuple<string, ScalarValue>(v.Key, v.Value)), kv.Value.Item2))));
            FSharpMap<Tuple<string, int>, bool> edges = MapModule.Empty<Tuple<string, int>, bool>();
            foreach (KeyValuePair<Tuple<string, int>, bool> kv in workingEdges) edges = edges.Add(kv.Key, kv.Value);
            pendingInternalState = FSharpOption<Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>, FSharpMap<Tuple<string, int>, bool>>>.Some(new Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>, FSharpMap<Tuple<string, int>, bool>>(scanIdx, fbs, edges));
          }
          ArtifactScanTrace trace = new ArtifactScanTrace(scanIdx, MapModule.OfSeq(SeqModule.Map(KeyValueToTuple.Instance, preOperands)), SeqModule.ToList(written), faultOpt.contents);
          FSharpOption<ArtifactInstructionTrace> observation = budget == null ? null : FSharpOption<ArtifactInstructionTrace>.Some(new ArtifactInstructionTrace("melronor-artifact-ld-local-observation/1", sourceUtf8Sha256.Value, "LD_NETWORK_ID", scanIdx, budget.Value.Item1, budget.Value.Item2, observedNets.contents, droppedRecords.contents, droppedReads.contents, droppedRecords.contents == 0 && droppedReads.contents == 0, SeqModule.ToList(records)));
          return new Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>>(new PreparedArtifactScan(scanIdx, candidate, trace), observation);
        }
      }
    }
  }
}

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanLd
  {
    /// <summary>
    /// The rest of ComparePouDef once name, kind, inputs and in-outs tie: outputs, locals,
    /// externals, connector names, then networks.
    /// </summary>
    internal static int kpr(ParsedPouDef @this, ParsedPouDef obj, Unit unitVar0)
    {
      return kpt(LanguagePrimitives.GenericComparer, @this, obj, null);
    }

    internal static int kpt(System.Collections.IComparer comp, ParsedPouDef @this, ParsedPouDef obj, Unit unitVar0)
    {
      int num = @this.outputDecls.CompareTo(obj.outputDecls, comp);
      if (num != 0) return num;
      num = @this.localDecls.CompareTo(obj.localDecls, comp);
      if (num != 0) return num;
      num = @this.externalDecls.CompareTo(obj.externalDecls, comp);
      if (num != 0) return num;
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.connectorNameSet, obj.connectorNameSet);
      if (num != 0) return num;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.networkEntries, obj.networkEntries);
    }

    /// <summary>
    /// Field-by-field equality after name and kind, with the given comparer.
    /// </summary>
    internal static bool PouDefEqualsWithComparer(ParsedPouDef @this, ParsedPouDef obj, System.Collections.IEqualityComparer comp, Unit unitVar0)
    {
      return @this.inputDecls.Equals(obj.inputDecls, comp)
        && @this.inOutDecls.Equals(obj.inOutDecls, comp)
        && @this.outputDecls.Equals(obj.outputDecls, comp)
        && @this.localDecls.Equals(obj.localDecls, comp)
        && @this.externalDecls.Equals(obj.externalDecls, comp)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.connectorNameSet, obj.connectorNameSet)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.networkEntries, obj.networkEntries);
    }
  }
}
