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
  internal sealed partial class UserFbInstanceMatcher { internal UserFbInstanceMatcher(XgiXgwxScanRunner @this) { this.@this = @this; } }

  /// <summary>
  /// Runs one 2D XGI rung. Power enters every row at the left rail and is carried column by
  /// column: a wire (1) passes it on, a contact (6 open, 7 closed) ANDs its operand in, a vertical
  /// link (0, right edge of the cell) joins the rows it spans, a coil (14) writes its operand, and
  /// a box (102) runs when power reaches its left side, reading its input terms (70) one column to
  /// its left and writing its output terms one column to its right. A cell without an element
  /// carries no power.
  /// </summary>
  internal static FSharpOption<ArtifactScanFault> execXgiRung(FSharpMap<string, XgiUserFbDef> ufbDefs, Dictionary<string, ScalarValue> env, FSharpMap<string, string> envTypes, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, string scope, List<string> written, XgiParsedRung rung)
  {
    Dictionary<Tuple<int, int>, XgiElem> cells = new Dictionary<Tuple<int, int>, XgiElem>();
    HashSet<Tuple<int, int>> links = new HashSet<Tuple<int, int>>();
    SortedSet<int> rows = new SortedSet<int>();
    int maxCol = 0;
    foreach (XgiElem e in rung.Elements)
    {
      if (e.ElementTypeValue == 0) links.Add(new Tuple<int, int>(e.ColValue, e.RowValue));
      else if (e.ElementTypeValue != 62) cells[new Tuple<int, int>(e.ColValue, e.RowValue)] = e;
      rows.Add(e.RowValue);
      if (e.ColValue > maxCol) maxCol = e.ColValue;
    }
    Dictionary<Tuple<int, int>, XgiBoxCall> boxes = new Dictionary<Tuple<int, int>, XgiBoxCall>();
    foreach (XgiBoxCall b in rung.Boxes) boxes[new Tuple<int, int>(b.ColValue, b.Row2)] = b;
    FSharpOption<ArtifactScanFault> Fault(ArtifactScanFault f) => FSharpOption<ArtifactScanFault>.Some(f);
    FSharpOption<ArtifactScanFault> Write(string sym, ScalarValue v)
    {
      if (!env.ContainsKey(sym)) return Fault(ArtifactScanFault.NewMissingSymbolFault("Undefined XGI target: " + sym));
      env[sym] = coerceToType(MapModule.TryFind(sym, envTypes), v);
      if (scope.Length == 0) written.Add(sym);
      return null;
    }
    Dictionary<int, bool> left = new Dictionary<int, bool>();
    foreach (int r in rows) left[r] = true;
    for (int c = 0; c <= maxCol; c++)
    {
      Dictionary<int, bool> right = new Dictionary<int, bool>();
      foreach (int r in rows)
      {
        bool pin = left[r];
        bool pout = false;
        if (cells.TryGetValue(new Tuple<int, int>(c, r), out XgiElem e))
        {
          switch (e.ElementTypeValue)
          {
            case 1:
              pout = pin;
              break;
            case 6:
            case 7:
            {
              FSharpResult<ScalarValue, ArtifactScanFault> v = ResolveXgiOperand(env, "BOOL", e.TextValue);
              if (v.IsError) return Fault(v.ErrorValue);
              if (!(v.ResultValue is ScalarValue.BooleanValue bv)) return Fault(ArtifactScanFault.NewTypeMismatchFault("XGI contact operand is not BOOL: " + e.TextValue));
              pout = pin && (e.ElementTypeValue == 6 ? bv.Item : !bv.Item);
              break;
            }
            case 14:
            {
              FSharpOption<ArtifactScanFault> f = Write(e.TextValue, ScalarValue.NewBooleanValue(pin));
              if (f != null) return f;
              pout = pin;
              break;
            }
            case 102:
            {
              if (!boxes.TryGetValue(new Tuple<int, int>(c, r), out XgiBoxCall box)) break;
              if (pin)
              {
                FSharpOption<ArtifactScanFault> f = execXgiBox(ufbDefs, env, insts, scope, rung, box, Write);
                if (f != null) return f;
              }
              pout = pin;
              break;
            }
          }
        }
        right[r] = pout;
      }
      // Vertical links join the right edges of consecutive rows into one node.
      foreach (int r in rows)
      {
        if (!links.Contains(new Tuple<int, int>(c, r))) continue;
        int top = r;
        while (links.Contains(new Tuple<int, int>(c, top - 1))) top--;
        if (top != r) continue;
        int bottom = r + 1;
        while (links.Contains(new Tuple<int, int>(c, bottom))) bottom++;
        bool any = false;
        for (int k = top; k <= bottom; k++) any = any || right.TryGetValue(k, out bool p) && p;
        for (int k = top; k <= bottom; k++) if (right.ContainsKey(k)) right[k] = any;
      }
      left = right;
    }
    return null;
  }

  /// <summary>
  /// One box: a user FB call runs the instance's rungs between copying its input terms in and its
  /// output terms out; MOVE, arithmetic and comparison functions compute OUT from IN / IN1, IN2.
  /// </summary>
  internal static FSharpOption<ArtifactScanFault> execXgiBox(FSharpMap<string, XgiUserFbDef> ufbDefs, Dictionary<string, ScalarValue> env, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, string scope, XgiParsedRung rung, XgiBoxCall box, Func<string, ScalarValue, FSharpOption<ArtifactScanFault>> write)
  {
    FSharpOption<ArtifactScanFault> Fault(ArtifactScanFault f) => FSharpOption<ArtifactScanFault>.Some(f);
    List<ScalarValue> ins = new List<ScalarValue>();
    int i = 0;
    foreach (Tuple<string, string> pin in box.InPinTypesValue)
    {
      FSharpOption<string> term = MapModule.TryFind(new Tuple<int, int>(box.ColValue - 1, box.Row2 + 1 + i), rung.TermLookup);
      i++;
      if (term == null) return Fault(ArtifactScanFault.NewXmlStructureFault("XGI box " + box.BoxType + " has no term for input " + pin.Item1));
      FSharpResult<ScalarValue, ArtifactScanFault> v = ResolveXgiOperand(env, pin.Item2, term.Value);
      if (v.IsError) return Fault(v.ErrorValue);
      ins.Add(coerceToType(FSharpOption<string>.Some(pin.Item2), v.ResultValue));
    }
    List<ScalarValue> outs = new List<ScalarValue>();
    if (box.IsNegated)
    {
      string key = scope.Length == 0 ? box.Argument : scope + "." + box.Argument;
      if (!insts.TryGetValue(key, out Tuple<string, Dictionary<string, ScalarValue>> inst) || !ufbDefs.ContainsKey(inst.Item1))
        return Fault(ArtifactScanFault.NewMissingSymbolFault("Undefined XGI FB instance: " + box.Argument));
      XgiUserFbDef def = ufbDefs[inst.Item1];
      i = 0;
      foreach (Tuple<string, string> pin in box.InPinTypesValue) inst.Item2[pin.Item1] = ins[i++];
      FSharpMap<string, string> types = MapModule.Empty<string, string>();
      foreach (Tuple<string, string, ScalarValue> d in ListModule.Concat(new[] { def.InPins, def.OutPins, def.Internals })) types = types.Add(d.Item1, d.Item2);
      foreach (XgiParsedRung r in def.Rungs)
      {
        FSharpOption<ArtifactScanFault> f = execXgiRung(ufbDefs, inst.Item2, types, insts, key, new List<string>(), r);
        if (f != null) return f;
      }
      foreach (Tuple<string, string> pin in box.OutPinTypesValue)
      {
        if (!inst.Item2.TryGetValue(pin.Item1, out ScalarValue v)) return Fault(ArtifactScanFault.NewMissingSymbolFault("Undefined XGI FB pin " + box.Argument + "." + pin.Item1));
        outs.Add(v);
      }
    }
    else
    {
      string fn = box.BoxType.Trim().ToUpperInvariant();
      string op = fn switch { "ADD" => "+", "SUB" => "-", "MUL" => "*", "DIV" => "/", "MOD" => "%", "EQ" => "==", "NE" => "!=", "LT" => "<", "LE" => "<=", "GT" => ">", "GE" => ">=", _ => null };
      if (fn == "MOVE" && ins.Count == 1) outs.Add(ins[0]);
      else if (op != null && ins.Count == 2)
      {
        FSharpResult<ScalarValue, ArtifactScanFault> r = ArtifactScanSt.evalBinaryOp(op, ins[0], ins[1]);
        if (r.IsError) return Fault(r.ErrorValue);
        outs.Add(r.ResultValue);
      }
      else return Fault(ArtifactScanFault.NewXmlStructureFault("Unsupported XGI function: " + box.BoxType));
    }
    i = 0;
    foreach (Tuple<string, string> pin in box.OutPinTypesValue)
    {
      FSharpOption<string> term = MapModule.TryFind(new Tuple<int, int>(box.ColValue + 1, box.Row2 + 1 + i), rung.TermLookup);
      ScalarValue v = outs[i++];
      if (term == null) continue;
      FSharpOption<ArtifactScanFault> f = write(term.Value, coerceToType(FSharpOption<string>.Some(pin.Item2), v));
      if (f != null) return f;
    }
    return null;
  }

  internal partial class XgiXgwxScanRunner
  {
    /// <summary>
    /// Reads the global symbols, the user FB definitions, the program's FB instances and its rungs.
    /// </summary>
    public XgiXgwxScanRunner(string xgwxXml)
    {
      XDocument doc = XDocument.Parse(xgwxXml);
      List<XElement> globalContainers = new List<XElement>();
      foreach (XElement el in doc.Descendants())
        if (el.Name.LocalName.StartsWith("GlobalVariable", StringComparison.Ordinal)) globalContainers.Add(el);
      FSharpList<Tuple<string, string, ScalarValue>> globals = ListModule.Map(VariableDeclParser.Instance, ListModule.Collect(SymbolsSelector.Instance, SeqModule.ToList(globalContainers)));
      globalTypes = MapModule.OfList(ListModule.Map(TupleDropValue.Instance, globals));
      committedGlobals = MapModule.OfList(ListModule.Map(TupleNameValueMapper.Instance, globals));
      ufbDefs = MapModule.OfList(ListModule.Map(UserFbDefParser.Instance, xDesc(doc, "UserFunctionBlock")));
      FSharpOption<XElement> program = ListModule.TryHead(xDesc(doc, "Program"));
      if (program == null) throw new InvalidOperationException("XGI_XGWX_PARSE_ERROR: no Program in project");
      FSharpOption<string> pn = xAttr(program.Value, "Name");
      progName = pn != null ? pn.Value : "DS2_XGI_MAIN";
      FSharpList<XElement> locals = ListModule.Collect(VarSymbolsSelector.Instance, xChildren(program.Value, "LocalVariables"));
      FSharpList<Tuple<string, string>> mainInsts = ListModule.Choose(new UserFbInstanceMatcher(this), locals);
      mainRungs = ListModule.Map(XgiRungLoader.Instance, xDesc(program.Value, "Rung"));
      Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts = new Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>>(StringComparer.Ordinal);
      foreach (Tuple<string, string> inst in mainInsts) addInstance(inst.Item1, inst.Item2, insts);
      committedInsts = MapModule.OfSeq(SeqModule.Map(InstanceMapConverter.Instance, insts));
      pendingInstSnap = null;
      scanIdx = 0L;
      gate = new object();
    }

    internal void addInstance(string key, string fbType, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> acc)
    {
      XgiUserFbDef def = ufbDefs[fbType];
      Dictionary<string, ScalarValue> vals = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
      foreach (Tuple<string, string, ScalarValue> d in ListModule.Concat(new[] { def.InPins, def.OutPins, def.Internals }))
      {
        if (ufbDefs.ContainsKey(d.Item2) && !string.Equals(d.Item2, fbType)) addInstance(key + "." + d.Item1, d.Item2, acc);
        else vals[d.Item1] = d.Item3;
      }
      acc[key] = new Tuple<string, Dictionary<string, ScalarValue>>(fbType, vals);
    }

    FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState()
    {
      lock (gate) return committedGlobals;
    }

    /// <summary>
    /// Every name must be a declared global that may be driven from outside, of its declared type
    /// and finite; nothing is written unless all pass.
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
          if (!isAllowedExternalInputName(kv.Key))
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
        FSharpOption<ArtifactScanFault> fault = null;
        foreach (XgiParsedRung rung in mainRungs)
        {
          fault = execXgiRung(ufbDefs, env, globalTypes, insts, "", written, rung);
          if (fault != null) break;
        }
        FSharpMap<string, ScalarValue> candidate = committedGlobals;
        pendingInstSnap = null;
        if (fault == null)
        {
          foreach (KeyValuePair<string, ScalarValue> kv in committedGlobals) candidate = candidate.Add(kv.Key, env[kv.Key]);
          pendingInstSnap = FSharpOption<FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>.Some(MapModule.OfSeq(SeqModule.Map(InstanceMapConverter.Instance, insts)));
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
        if (pendingInstSnap != null && scan.ScanIndex == scanIdx) committedInsts = pendingInstSnap.Value;
        pendingInstSnap = null;
        scanIdx++;
        return committedGlobals;
      }
    }
  }
}
