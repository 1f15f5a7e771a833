using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  // -------------------------
  // Siemens TIA LAD (FlgNet v4) + global DBs + PLC tag table
  // -------------------------
  public static IArtifactScanRunner createTiaFlgNet(string ladXml, string globalDbXml, string tagsXml)
  {
    return new TiaFlgNetScanRunner(ladXml, globalDbXml, tagsXml);
  }

  /// <summary>
  /// Reads the children of a Parts element: Access elements become access specs (a constant, or a
  /// symbol whose components are joined with '.', a leading data block qualifier dropped), Part
  /// and Call elements become part specs in document order. Any other element with children is
  /// searched in turn.
  /// </summary>
  internal static void collectPartsRecursive(FSharpOption<XElement> partsOpt, Dictionary<int, TiaAccessSpec> accessMap, List<TiaPartSpec> parts, Unit unitVar)
  {
    foreach (XElement el in partsOpt.Value.Elements())
    {
      string kind = el.Name.LocalName;
      FSharpOption<string> uidOpt = xAttr(el, "UId");
      int uid = LanguagePrimitives.ParseInt32(uidOpt != null ? uidOpt.Value : "0");
      if (string.Equals(kind, "Access"))
      {
        FSharpOption<string> scope = xAttr(el, "Scope");
        string sc = scope != null ? scope.Value : "";
        if (sc.EndsWith("Constant", StringComparison.Ordinal))
        {
          FSharpOption<XElement> ct = ListModule.TryHead(xDesc(el, "ConstantType"));
          FSharpOption<XElement> cv = ListModule.TryHead(xDesc(el, "ConstantValue"));
          accessMap[uid] = TiaAccessSpec.NewTiaConst(ct != null ? normType(ct.Value.Value) : "", cv != null ? cv.Value.Value.Trim() : "");
        }
        else
        {
          FSharpList<string> comps = ListModule.Choose(ElementNameGetter.Instance, xDesc(el, "Component"));
          if (comps.TailOrNull != null && comps.Tail.TailOrNull != null && IsSelfQualifier(comps.Head)) comps = comps.Tail;
          accessMap[uid] = TiaAccessSpec.NewTiaSymbol(string.Join(".", comps));
        }
      }
      else if (string.Equals(kind, "Part"))
      {
        FSharpOption<string> nm = xAttr(el, "Name");
        FSharpSet<string> negated = SetModule.OfList(ListModule.Choose(NameAttributeSelector.Instance, xChildren(el, "Negated")));
        FSharpOption<XElement> srcType = ListModule.TryHead(ListModule.Filter(SrcTypeAttributeTest.Instance, xChildren(el, "TemplateValue")));
        parts.Add(new TiaPartSpec(uid, nm != null ? nm.Value : "", negated, "", "", "", srcType != null ? FSharpOption<string>.Some(srcType.Value.Value.Trim()) : null));
      }
      else if (string.Equals(kind, "Call"))
      {
        FSharpOption<XElement> info = ListModule.TryHead(xDesc(el, "CallInfo"));
        FSharpOption<string> fbName = info != null ? xAttr(info.Value, "Name") : null;
        FSharpOption<XElement> inst = ListModule.TryHead(xDesc(el, "Instance"));
        FSharpOption<string> scope = inst != null ? xAttr(inst.Value, "Scope") : null;
        string instName = inst != null ? string.Join(".", ListModule.Choose(ElementNameSelector.Instance, xDesc(inst.Value, "Component"))) : "";
        parts.Add(new TiaPartSpec(uid, "Call", SetModule.Empty<string>(), fbName != null ? fbName.Value : "", scope != null ? scope.Value : "", instName, null));
      }
      else if (el.HasElements)
      {
        collectPartsRecursive(FSharpOption<XElement>.Some(el), accessMap, parts, null);
      }
    }
  }

  /// <summary>Members of one interface section: name, declared type and start value.</summary>
  internal static FSharpList<Tuple<string, string, ScalarValue>> tiaSectionMembers(XElement block, string section)
  {
    List<Tuple<string, string, ScalarValue>> acc = new List<Tuple<string, string, ScalarValue>>();
    foreach (XElement sec in xDesc(block, "Section"))
    {
      FSharpOption<string> nm = xAttr(sec, "Name");
      if (nm == null || !string.Equals(nm.Value, section)) continue;
      foreach (XElement m in xChildren(sec, "Member"))
      {
        FSharpOption<string> name = xAttr(m, "Name");
        FSharpOption<string> dt = xAttr(m, "Datatype");
        FSharpOption<XElement> sv = ListModule.TryHead(xChildren(m, "StartValue"));
        string dtText = dt != null ? dt.Value : "DInt";
        acc.Add(new Tuple<string, string, ScalarValue>(name != null ? name.Value : "", dtText,
          dtText.StartsWith("\"", StringComparison.Ordinal) ? null
          : parseOptionalInitScalar(dtText, MapModule.Empty<string, int>(), sv != null ? FSharpOption<string>.Some(sv.Value.Value.Trim()) : null)));
      }
    }
    return SeqModule.ToList(acc);
  }

  /// <summary>
  /// One FB of the LAD document: its interface (a static member typed "FbName" is a multi-instance)
  /// and its networks in order.
  /// </summary>
  internal static TiaBlockDef parseTiaBlock(XElement fbEl)
  {
    FSharpOption<XElement> nameEl = ListModule.TryHead(xDesc(fbEl, "Name"));
    string name = nameEl != null ? nameEl.Value.Value.Trim() : "";
    FSharpList<Tuple<string, string, ScalarValue>> statics = tiaSectionMembers(fbEl, "Static");
    List<Tuple<string, string>> subs = new List<Tuple<string, string>>();
    List<Tuple<string, string, ScalarValue>> plain = new List<Tuple<string, string, ScalarValue>>();
    foreach (Tuple<string, string, ScalarValue> s in statics)
    {
      if (s.Item3 == null) subs.Add(new Tuple<string, string>(s.Item1, s.Item2.Trim('"')));
      else plain.Add(s);
    }
    FSharpList<TiaFlgNetUnit> units = ListModule.Map(new FlgNetParser(), xDesc(fbEl, "FlgNet"));
    return new TiaBlockDef(name, tiaSectionMembers(fbEl, "Input"), tiaSectionMembers(fbEl, "Output"), SeqModule.ToList(plain), SeqModule.ToList(subs), units);
  }

  /// <summary>
  /// Runs the TIA export as the PLC would: the PLC tags and global DB members are the globals, the
  /// FB that the cyclic OB calls is the program, and every multi-instance keeps its own values
  /// between scans. Parts of a network run once all parts feeding their pins have run.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  internal class TiaFlgNetScanRunner : IArtifactScanRunner
  {
    internal FSharpMap<string, TiaBlockDef> blocks;
    internal string progName;
    internal FSharpMap<string, string> globalTypes;
    internal FSharpSet<string> inputTags;
    internal FSharpMap<string, ScalarValue> committedGlobals;
    internal FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> committedInsts;
    internal FSharpOption<Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>> pendingInstSnap;
    internal long scanIdx;
    internal object gate;

    public TiaFlgNetScanRunner(string ladXml, string globalDbXml, string tagsXml)
    {
      XDocument lad = XDocument.Parse(ladXml);
      FSharpMap<string, TiaBlockDef> defs = MapModule.Empty<string, TiaBlockDef>();
      foreach (XElement fb in xDesc(lad, "SW.Blocks.FB"))
      {
        TiaBlockDef d = parseTiaBlock(fb);
        defs = defs.Add(d.Name, d);
      }
      blocks = defs;
      // The program is the FB the OB calls; without an OB, the last FB of the document.
      string main = null;
      foreach (XElement ob in xDesc(lad, "SW.Blocks.OB"))
        foreach (XElement info in xDesc(ob, "CallInfo"))
        {
          FSharpOption<string> n = xAttr(info, "Name");
          if (main == null && n != null && defs.ContainsKey(n.Value)) main = n.Value;
        }
      if (main == null)
      {
        FSharpOption<XElement> last = ListModule.TryLast(xDesc(lad, "SW.Blocks.FB"));
        if (last == null) throw new InvalidOperationException("TIA_LAD_PARSE_ERROR: no FB in LAD document");
        main = parseTiaBlock(last.Value).Name;
      }
      progName = main;
      FSharpMap<string, string> types = MapModule.Empty<string, string>();
      FSharpMap<string, ScalarValue> globals = MapModule.Empty<string, ScalarValue>();
      FSharpSet<string> inputs = SetModule.Empty<string>();
      foreach (XElement tag in xDesc(XDocument.Parse(tagsXml), "SW.Tags.PlcTag"))
      {
        FSharpOption<XElement> n = ListModule.TryHead(xDesc(tag, "Name"));
        FSharpOption<XElement> dt = ListModule.TryHead(xDesc(tag, "DataTypeName"));
        FSharpOption<XElement> addr = ListModule.TryHead(xDesc(tag, "LogicalAddress"));
        if (n == null) continue;
        string name = n.Value.Value.Trim();
        string dtText = dt != null ? dt.Value.Value.Trim() : "Bool";
        types = types.Add(name, normType(dtText));
        globals = globals.Add(name, defaultScalar(dtText));
        if (addr != null && addr.Value.Value.Trim().StartsWith("%I", StringComparison.OrdinalIgnoreCase)) inputs = inputs.Add(name);
      }
      foreach (XElement db in xDesc(XDocument.Parse(globalDbXml), "SW.Blocks.GlobalDB"))
        foreach (Tuple<string, string, ScalarValue> m in tiaSectionMembers(db, "Static"))
        {
          if (m.Item3 == null) continue;
          types = types.Add(m.Item1, normType(m.Item2));
          globals = globals.Add(m.Item1, m.Item3);
        }
      globalTypes = types;
      inputTags = inputs;
      committedGlobals = globals;
      Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>> insts = new Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>>(StringComparer.Ordinal);
      addInstance("", main, FSharpList<string>.Empty, insts);
      FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> instMap = MapModule.Empty<string, Tuple<string, FSharpMap<string, ScalarValue>>>();
      foreach (KeyValuePair<string, Tuple<string, FSharpMap<string, ScalarValue>>> kv in insts) instMap = instMap.Add(kv.Key, kv.Value);
      committedInsts = instMap;
      pendingInstSnap = null;
      scanIdx = 0L;
      gate = new object();
    }

    /// <summary>The program's own statics stand under "", its multi-instances under their path.</summary>
    internal void addInstance(string key, string fbType, FSharpList<string> typePath, Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>> acc)
    {
      FSharpOption<TiaBlockDef> def = MapModule.TryFind(fbType, blocks);
      if (def == null)
        throw new InvalidOperationException("TIA_LAD_PARSE_ERROR: Unknown FB '" + fbType + "' for instance '" + key + "'");
      if (ListModule.Contains(fbType, typePath))
        throw new InvalidOperationException("TIA_LAD_PARSE_ERROR: Recursive FB '" + fbType + "'");
      FSharpMap<string, ScalarValue> vars = MapModule.Empty<string, ScalarValue>();
      foreach (Tuple<string, string, ScalarValue> d in ListModule.Concat(new[] { def.Value.Inputs, def.Value.Outputs, def.Value.Statics }))
        vars = vars.Add(d.Item1, d.Item3);
      foreach (Tuple<string, string> sub in def.Value.SubInstances)
        addInstance(key.Length == 0 ? sub.Item1 : key + "." + sub.Item1, sub.Item2, FSharpList<string>.Cons(fbType, typePath), acc);
      acc[key] = new Tuple<string, FSharpMap<string, ScalarValue>>(fbType, vars);
    }

    string IArtifactScanRunner.ProgramName => progName;

    string IArtifactScanRunner.BackendKind => "TIA_FLGNET_LAD_SCAN";

    int IArtifactScanRunner.UsesModelStep => 0;

    FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState()
    {
      lock (gate) return committedGlobals;
    }

    /// <summary>
    /// Every name must be a declared global that may be driven from outside (an allowed external
    /// name or an input-address PLC tag), of its declared type and finite; nothing is written
    /// unless all pass.
    /// </summary>
    void IArtifactScanRunner.SetInputs(FSharpMap<string, ScalarValue> inputs)
    {
      lock (gate)
      {
        foreach (KeyValuePair<string, ScalarValue> kv in inputs)
        {
          FSharpOption<string> dt = MapModule.TryFind(kv.Key, globalTypes);
          if (dt == null)
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_UNKNOWN: Symbol {0} is not declared", kv.Key));
          if (!(isAllowedExternalInputName(kv.Key) || inputTags.Contains(kv.Key)))
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_NOT_WRITABLE: Symbol {0} is not an external input", kv.Key));
          if (!scalarMatchesDeclType(dt.Value, kv.Value))
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_TYPE: Symbol {0} expects {1}", kv.Key, dt.Value));
          if (!isFiniteScalar(kv.Value))
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_TYPE: Symbol {0} value is not finite", kv.Key));
        }
        FSharpMap<string, ScalarValue> next = committedGlobals;
        foreach (KeyValuePair<string, ScalarValue> kv in inputs) next = next.Add(kv.Key, kv.Value);
        committedGlobals = next;
      }
    }

    PreparedArtifactScan IArtifactScanRunner.PrepareScan()
    {
      lock (gate)
      {
        Dictionary<string, ScalarValue> env = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, ScalarValue> kv in committedGlobals) env[kv.Key] = kv.Value;
        Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts = new Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, Tuple<string, FSharpMap<string, ScalarValue>>> kv in committedInsts)
        {
          Dictionary<string, ScalarValue> vals = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
          foreach (KeyValuePair<string, ScalarValue> v in kv.Value.Item2) vals[v.Key] = v.Value;
          insts[kv.Key] = new Tuple<string, Dictionary<string, ScalarValue>>(kv.Value.Item1, vals);
        }
        List<string> written = new List<string>();
        FSharpOption<ArtifactScanFault> fault = execBlock(env, insts, "", true, FSharpOption<List<string>>.Some(written));
        FSharpMap<string, ScalarValue> candidate = committedGlobals;
        pendingInstSnap = null;
        if (fault == null)
        {
          foreach (KeyValuePair<string, ScalarValue> kv in committedGlobals) candidate = candidate.Add(kv.Key, env[kv.Key]);
          FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> snap = MapModule.Empty<string, Tuple<string, FSharpMap<string, ScalarValue>>>();
          foreach (KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>> kv in insts)
          {
            FSharpMap<string, ScalarValue> vals = MapModule.Empty<string, ScalarValue>();
            foreach (KeyValuePair<string, ScalarValue> v in kv.Value.Item2) vals = vals.Add(v.Key, v.Value);
            snap = snap.Add(kv.Key, new Tuple<string, FSharpMap<string, ScalarValue>>(kv.Value.Item1, vals));
          }
          pendingInstSnap = FSharpOption<Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>>.Some(new Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>(scanIdx, snap));
        }
        ArtifactScanTrace trace = new ArtifactScanTrace(scanIdx, MapModule.Empty<int, ScalarValue>(), SeqModule.ToList(written), fault);
        return new PreparedArtifactScan(scanIdx, candidate, trace);
      }
    }

    FSharpMap<string, ScalarValue> IArtifactScanRunner.CommitPreparedScan(PreparedArtifactScan scan)
    {
      lock (gate)
      {
        FSharpMap<string, ScalarValue> next = committedGlobals;
        foreach (KeyValuePair<string, ScalarValue> kv in scan.CandidateState)
          if (next.ContainsKey(kv.Key)) next = next.Add(kv.Key, kv.Value);
        committedGlobals = next;
        if (pendingInstSnap != null && pendingInstSnap.Value.Item1 == scan.ScanIndex) committedInsts = pendingInstSnap.Value.Item2;
        pendingInstSnap = null;
        scanIdx++;
        return committedGlobals;
      }
    }

    /// <summary>Runs every network of the instance's FB; the program runs in global scope.</summary>
    internal FSharpOption<ArtifactScanFault> execBlock(Dictionary<string, ScalarValue> env, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, string instKey, bool isGlobalScope, FSharpOption<List<string>> written)
    {
      Tuple<string, Dictionary<string, ScalarValue>> inst = insts[instKey];
      TiaBlockDef def = blocks[inst.Item1];
      FSharpMap<string, string> localTypes = MapModule.Empty<string, string>();
      foreach (Tuple<string, string, ScalarValue> d in ListModule.Concat(new[] { def.Inputs, def.Outputs, def.Statics })) localTypes = localTypes.Add(d.Item1, normType(d.Item2));
      foreach (TiaFlgNetUnit u in def.Units)
      {
        FSharpOption<ArtifactScanFault> fault = execUnit(env, inst.Item2, localTypes, insts, instKey, isGlobalScope, written, u);
        if (fault != null) return fault;
      }
      return null;
    }

    /// <summary>
    /// Runs the parts of one network. A part is ready once every part wired into one of its pins
    /// has run; a network where no part gets ready is a structure fault.
    /// </summary>
    internal FSharpOption<ArtifactScanFault> execUnit(Dictionary<string, ScalarValue> env, Dictionary<string, ScalarValue> local, FSharpMap<string, string> localTypes, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, string instKey, bool isGlobalScope, FSharpOption<List<string>> written, TiaFlgNetUnit u)
    {
      Dictionary<Tuple<int, string>, ScalarValue> pinOut = new Dictionary<Tuple<int, string>, ScalarValue>();
      HashSet<int> done = new HashSet<int>();
      List<TiaPartSpec> pending = new List<TiaPartSpec>(u.PartsInOrder);
      while (pending.Count > 0)
      {
        TiaPartSpec ready = null;
        foreach (TiaPartSpec p in pending)
        {
          bool ok = true;
          foreach (KeyValuePair<Tuple<int, string>, TiaWireSrc> kv in u.PinSources)
            if (kv.Key.Item1 == p.UId && kv.Value is TiaWireSrc.WPin w && w._uid != p.UId && !done.Contains(w._uid)) { ok = false; break; }
          if (ok) { ready = p; break; }
        }
        if (ready == null)
          return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewXmlStructureFault("TIA network wiring has a cycle"));
        pending.Remove(ready);
        FSharpOption<ArtifactScanFault> fault = execPart(env, local, localTypes, insts, instKey, isGlobalScope, written, u, pinOut, ready);
        if (fault != null) return fault;
        done.Add(ready.UId);
      }
      return null;
    }

    internal static FSharpOption<ArtifactScanFault> faultOf<T>(FSharpResult<T, ArtifactScanFault> r) => r.IsError ? FSharpOption<ArtifactScanFault>.Some(r.ErrorValue) : null;

    internal FSharpOption<ArtifactScanFault> execPart(Dictionary<string, ScalarValue> env, Dictionary<string, ScalarValue> local, FSharpMap<string, string> localTypes, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, string instKey, bool isGlobalScope, FSharpOption<List<string>> written, TiaFlgNetUnit u, Dictionary<Tuple<int, string>, ScalarValue> pinOut, TiaPartSpec p)
    {
      int uid = p.UId;
      FSharpOption<string> hint = p.SrcTypeOpt != null ? FSharpOption<string>.Some(normType(p.SrcTypeOpt.Value)) : null;
      FSharpResult<ScalarValue, ArtifactScanFault> Read(string pin, FSharpOption<string> h)
      {
        FSharpOption<TiaWireSrc> src = MapModule.TryFind(new Tuple<int, string>(uid, pin), u.PinSources);
        if (src == null)
          return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewXmlStructureFault(string.Format(CultureInfo.InvariantCulture, "TIA part {0} ({1}) has no source on pin {2}", uid, p.PartKind, pin)));
        return ResolveTiaWireSource(env, local, isGlobalScope, u, pinOut, src.Value, h);
      }
      void Write(string pin, ScalarValue v) => WritePinAndPropagate(env, globalTypes, local, localTypes, isGlobalScope, written, u, pinOut, uid, pin, v);
      // Power flows in on "in" (contacts, coils), "pre" (compare boxes) or "en" (boxes, calls).
      string powerPin = p.PartKind == "Contact" || p.PartKind.EndsWith("Coil", StringComparison.Ordinal) ? "in"
        : p.PartKind is "Eq" or "Ne" or "Lt" or "Le" or "Gt" or "Ge" ? "pre" : "en";
      FSharpResult<bool, ArtifactScanFault> powerR = ReadBoolPin(env, local, isGlobalScope, u, pinOut, uid, powerPin, !(powerPin == "in"));
      if (powerR.IsError) return FSharpOption<ArtifactScanFault>.Some(powerR.ErrorValue);
      bool power = powerR.ResultValue;
      switch (p.PartKind)
      {
        case "Contact":
        {
          FSharpResult<bool, ArtifactScanFault> op = ReadBoolPin(env, local, isGlobalScope, u, pinOut, uid, "operand", false);
          if (op.IsError) return FSharpOption<ArtifactScanFault>.Some(op.ErrorValue);
          bool bit = p.NegatedPins.Contains("operand") ? !op.ResultValue : op.ResultValue;
          Write("out", ScalarValue.NewBooleanValue(power && bit));
          return null;
        }
        case "Coil":
        case "SCoil":
        case "RCoil":
        {
          FSharpOption<TiaWireSrc> target = MapModule.TryFind(new Tuple<int, string>(uid, "operand"), u.PinSources);
          if (target == null || !(target.Value is TiaWireSrc.WIdent ident) || !(MapModule.TryFind(ident._uid, u.AccessSpecs) is var spec && spec != null && spec.Value is TiaAccessSpec.TiaSymbol sym))
            return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewXmlStructureFault(string.Format(CultureInfo.InvariantCulture, "TIA coil {0} has no symbol operand", uid)));
          bool value = p.NegatedPins.Contains("operand") ? !power : power;
          if (p.PartKind == "Coil") AssignTiaSymbol(env, globalTypes, local, localTypes, isGlobalScope, written, sym._symName, ScalarValue.NewBooleanValue(value));
          else if (power) AssignTiaSymbol(env, globalTypes, local, localTypes, isGlobalScope, written, sym._symName, ScalarValue.NewBooleanValue(p.PartKind == "SCoil"));
          Write("out", ScalarValue.NewBooleanValue(power));
          return null;
        }
        case "O":
        {
          bool any = false;
          foreach (KeyValuePair<Tuple<int, string>, TiaWireSrc> kv in u.PinSources)
          {
            if (kv.Key.Item1 != uid || !kv.Key.Item2.StartsWith("in", StringComparison.Ordinal)) continue;
            FSharpResult<bool, ArtifactScanFault> b = ReadBoolPin(env, local, isGlobalScope, u, pinOut, uid, kv.Key.Item2, false);
            if (b.IsError) return FSharpOption<ArtifactScanFault>.Some(b.ErrorValue);
            any = any || b.ResultValue;
          }
          Write("out", ScalarValue.NewBooleanValue(any));
          return null;
        }
        case "Eq":
        case "Ne":
        case "Lt":
        case "Le":
        case "Gt":
        case "Ge":
        {
          FSharpResult<ScalarValue, ArtifactScanFault> a = Read("in1", hint);
          if (a.IsError) return faultOf(a);
          FSharpResult<ScalarValue, ArtifactScanFault> b = Read("in2", hint);
          if (b.IsError) return faultOf(b);
          string op = p.PartKind switch { "Eq" => "==", "Ne" => "!=", "Lt" => "<", "Le" => "<=", "Gt" => ">", _ => ">=" };
          FSharpResult<ScalarValue, ArtifactScanFault> c = ArtifactScanSt.evalBinaryOp(op, a.ResultValue, b.ResultValue);
          if (c.IsError) return faultOf(c);
          Write("out", ScalarValue.NewBooleanValue(power && c.ResultValue is ScalarValue.BooleanValue cb && cb.Item));
          return null;
        }
        case "Move":
        {
          if (power)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> v = Read("in", null);
            if (v.IsError) return faultOf(v);
            Write("out1", v.ResultValue);
          }
          Write("eno", ScalarValue.NewBooleanValue(power));
          return null;
        }
        case "Add":
        case "Sub":
        case "Mul":
        case "Div":
        case "Mod":
        {
          if (power)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> a = Read("in1", hint);
            if (a.IsError) return faultOf(a);
            FSharpResult<ScalarValue, ArtifactScanFault> b = Read("in2", hint);
            if (b.IsError) return faultOf(b);
            string op = p.PartKind switch { "Add" => "+", "Sub" => "-", "Mul" => "*", "Div" => "/", _ => "%" };
            FSharpResult<ScalarValue, ArtifactScanFault> c = ArtifactScanSt.evalBinaryOp(op, a.ResultValue, b.ResultValue);
            if (c.IsError) return faultOf(c);
            Write("out", c.ResultValue);
          }
          Write("eno", ScalarValue.NewBooleanValue(power));
          return null;
        }
        case "Call":
        {
          string key = instKey.Length == 0 ? p.CallInstanceName : instKey + "." + p.CallInstanceName;
          if (!insts.TryGetValue(key, out Tuple<string, Dictionary<string, ScalarValue>> callee))
            return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault("Undefined TIA FB instance: " + key));
          if (power)
          {
            TiaBlockDef def = blocks[callee.Item1];
            foreach (Tuple<string, string, ScalarValue> pin in def.Inputs)
            {
              if (!u.PinSources.ContainsKey(new Tuple<int, string>(uid, pin.Item1))) continue;
              FSharpResult<ScalarValue, ArtifactScanFault> v = Read(pin.Item1, FSharpOption<string>.Some(normType(pin.Item2)));
              if (v.IsError) return faultOf(v);
              callee.Item2[pin.Item1] = coerceToType(FSharpOption<string>.Some(pin.Item2), v.ResultValue);
            }
            FSharpOption<ArtifactScanFault> fault = execBlock(env, insts, key, false, written);
            if (fault != null) return fault;
            foreach (Tuple<string, string, ScalarValue> pin in def.Outputs) Write(pin.Item1, callee.Item2[pin.Item1]);
          }
          Write("eno", ScalarValue.NewBooleanValue(power));
          return null;
        }
      }
      return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewXmlStructureFault("Unsupported TIA part: " + p.PartKind));
    }
  }
}
