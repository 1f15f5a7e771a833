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
  internal sealed partial class InputParameterReader { internal InputParameterReader(RockwellL5xScanRunner @this) { this.@this = @this; } }
  internal sealed partial class OutputParameterReader { internal OutputParameterReader(RockwellL5xScanRunner @this) { this.@this = @this; } }
  internal sealed partial class LocalTagReader { internal LocalTagReader(RockwellL5xScanRunner @this) { this.@this = @this; } }
  internal sealed partial class AoiDefBuilder { internal AoiDefBuilder(RockwellL5xScanRunner @this) { this.@this = @this; } }
  internal sealed partial class AoiTagMatcher { internal AoiTagMatcher(RockwellL5xScanRunner @this) { this.@this = @this; } }

  /// <summary>Parses one rung text; a stray ',' or ']' at top level is skipped.</summary>
  internal static FSharpList<RllNode> parseRllRung(string text)
  {
    FSharpRef<int> pos = new FSharpRef<int>(0);
    List<RllNode> nodes = new List<RllNode>();
    while (pos.contents < text.Length)
    {
      nodes.AddRange(ParseRllNodes(text, text.Length, pos, null));
      if (pos.contents < text.Length) pos.contents = pos.contents + 1;
    }
    return SeqModule.ToList(nodes);
  }

  /// <summary>
  /// Reads an operand: a tag of env, a member "instance.Param" of an AOI instance, or a literal.
  /// </summary>
  internal static FSharpResult<ScalarValue, ArtifactScanFault> readRllOperand(Dictionary<string, ScalarValue> env, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> aoiInstances, bool isInsideAoi, string owner, FSharpOption<string> hint, string raw)
  {
    string op = raw.Trim();
    int dot = op.IndexOf('.');
    if (!env.ContainsKey(op) && dot > 0 && aoiInstances.TryGetValue(op.Substring(0, dot), out Tuple<string, Dictionary<string, ScalarValue>> inst)
        && inst.Item2.TryGetValue(op.Substring(dot + 1), out ScalarValue member))
      return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(member);
    return ResolveOperand(env, isInsideAoi, owner, hint, op);
  }

  internal static FSharpResult<bool, ArtifactScanFault> rllBool(FSharpResult<ScalarValue, ArtifactScanFault> r, string op)
  {
    if (r.IsError) return FSharpResult<bool, ArtifactScanFault>.NewError(r.ErrorValue);
    if (r.ResultValue is ScalarValue.BooleanValue b) return FSharpResult<bool, ArtifactScanFault>.NewOk(b.Item);
    if (r.ResultValue is ScalarValue.IntegerValue i) return FSharpResult<bool, ArtifactScanFault>.NewOk(i.Item != 0);
    return FSharpResult<bool, ArtifactScanFault>.NewError(ArtifactScanFault.NewTypeMismatchFault("Logix RLL bit operand is not BOOL: " + op));
  }

  /// <summary>
  /// Runs one rung (or branch) from the rung-in condition and returns the rung-out condition.
  /// Contacts and compares narrow the condition, parallel branches OR their outputs; outputs,
  /// moves, math, JSR and AOI calls act on the condition as Logix does. The first fault is stored
  /// in fault and stops the rung.
  /// </summary>
  internal static bool ExecRllRung(FSharpMap<string, RllAoiDef> aoiDefs, FSharpMap<string, FSharpList<FSharpList<RllNode>>> routines, Dictionary<string, ScalarValue> env, FSharpMap<string, string> envTypes, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> aoiInstances, bool isInsideAoi, string aoiOwnerName, FSharpOption<List<string>> writtenOpt, FSharpRef<FSharpOption<ArtifactScanFault>> fault, bool rungIn, FSharpList<RllNode> rung)
  {
    bool cond = rungIn;
    bool Fail(ArtifactScanFault f) { fault.contents = FSharpOption<ArtifactScanFault>.Some(f); return false; }
    foreach (RllNode node in rung)
    {
      if (fault.contents != null) return false;
      if (node is RllNode.RBranch br)
      {
        bool any = false;
        foreach (FSharpList<RllNode> b in br.branches)
          any = ExecRllRung(aoiDefs, routines, env, envTypes, aoiInstances, isInsideAoi, aoiOwnerName, writtenOpt, fault, cond, b) || any;
        cond = any;
        continue;
      }
      RllNode.RInstr ins = (RllNode.RInstr)node;
      string[] args = SeqModule.ToArray(ins.args);
      string mn = ins.op.ToUpperInvariant();
      if (args.Length < (mn is "XIC" or "XIO" or "OTE" or "OTL" or "OTU" or "ONS" or "JSR" ? 1 : mn is "MOV" or "EQU" or "NEQ" or "LES" or "LEQ" or "GRT" or "GEQ" ? 2 : mn is "ADD" or "SUB" or "MUL" or "DIV" or "MOD" ? 3 : 0))
        return Fail(ArtifactScanFault.NewXmlStructureFault("Logix RLL instruction " + mn + " has too few operands"));
      FSharpResult<ScalarValue, ArtifactScanFault> Read(string a, FSharpOption<string> hint) => readRllOperand(env, aoiInstances, isInsideAoi, aoiOwnerName, hint, a);
      FSharpOption<string> TypeOf(string a) => MapModule.TryFind(a.Trim(), envTypes);
      bool Write(string tag, ScalarValue v)
      {
        FSharpResult<Unit, ArtifactScanFault> w = WriteTag(env, envTypes, isInsideAoi, aoiOwnerName, writtenOpt, tag, v);
        return !w.IsError || Fail(w.ErrorValue);
      }
      switch (mn)
      {
        case "XIC":
        case "XIO":
        {
          FSharpResult<bool, ArtifactScanFault> b = rllBool(Read(args[0], FSharpOption<string>.Some("BOOL")), args[0]);
          if (b.IsError) return Fail(b.ErrorValue);
          cond = cond && (mn == "XIC" ? b.ResultValue : !b.ResultValue);
          break;
        }
        case "OTE":
          if (!Write(args[0], ScalarValue.NewBooleanValue(cond))) return false;
          break;
        case "OTL":
        case "OTU":
          if (cond && !Write(args[0], ScalarValue.NewBooleanValue(mn == "OTL"))) return false;
          break;
        case "ONS":
        {
          FSharpResult<bool, ArtifactScanFault> st = rllBool(Read(args[0], FSharpOption<string>.Some("BOOL")), args[0]);
          if (st.IsError) return Fail(st.ErrorValue);
          if (!Write(args[0], ScalarValue.NewBooleanValue(cond))) return false;
          cond = cond && !st.ResultValue;
          break;
        }
        case "MOV":
          if (cond)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> v = Read(args[0], TypeOf(args[1]));
            if (v.IsError) return Fail(v.ErrorValue);
            if (!Write(args[1], v.ResultValue)) return false;
          }
          break;
        case "ADD":
        case "SUB":
        case "MUL":
        case "DIV":
        case "MOD":
          if (cond)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> a = Read(args[0], TypeOf(args[2]));
            if (a.IsError) return Fail(a.ErrorValue);
            FSharpResult<ScalarValue, ArtifactScanFault> b = Read(args[1], TypeOf(args[2]));
            if (b.IsError) return Fail(b.ErrorValue);
            string op = mn switch { "ADD" => "+", "SUB" => "-", "MUL" => "*", "DIV" => "/", _ => "%" };
            FSharpResult<ScalarValue, ArtifactScanFault> r = ArtifactScanSt.evalBinaryOp(op, a.ResultValue, b.ResultValue);
            if (r.IsError) return Fail(r.ErrorValue);
            if (!Write(args[2], r.ResultValue)) return false;
          }
          break;
        case "EQU":
        case "NEQ":
        case "LES":
        case "LEQ":
        case "GRT":
        case "GEQ":
        {
          FSharpResult<ScalarValue, ArtifactScanFault> a = Read(args[0], TypeOf(args[1]));
          if (a.IsError) return Fail(a.ErrorValue);
          FSharpResult<ScalarValue, ArtifactScanFault> b = Read(args[1], TypeOf(args[0]));
          if (b.IsError) return Fail(b.ErrorValue);
          string op = mn switch { "EQU" => "==", "NEQ" => "!=", "LES" => "<", "LEQ" => "<=", "GRT" => ">", _ => ">=" };
          FSharpResult<ScalarValue, ArtifactScanFault> r = ArtifactScanSt.evalBinaryOp(op, a.ResultValue, b.ResultValue);
          if (r.IsError) return Fail(r.ErrorValue);
          cond = cond && r.ResultValue is ScalarValue.BooleanValue rb && rb.Item;
          break;
        }
        case "NOP":
          break;
        case "AFI":
          cond = false;
          break;
        case "JSR":
          if (cond)
          {
            FSharpOption<FSharpList<FSharpList<RllNode>>> routine = MapModule.TryFind(args[0].Trim(), routines);
            if (routine == null) return Fail(ArtifactScanFault.NewMissingSymbolFault("Undefined Logix routine: " + args[0].Trim()));
            FSharpOption<ArtifactScanFault> f = execRllRoutine(aoiDefs, routines, env, envTypes, aoiInstances, isInsideAoi, aoiOwnerName, writtenOpt, routine.Value);
            if (f != null) return Fail(f.Value);
          }
          break;
        default:
        {
          FSharpOption<RllAoiDef> def = MapModule.TryFind(ins.op, aoiDefs);
          if (def == null) return Fail(ArtifactScanFault.NewXmlStructureFault("Unsupported Logix RLL instruction: " + ins.op));
          // AOI call: instance, then the inputs, then the outputs, in parameter order.
          RllAoiDef aoi = def.Value;
          if (args.Length != 1 + aoi.InParams.Length + aoi.OutParams.Length)
            return Fail(ArtifactScanFault.NewXmlStructureFault(string.Format(CultureInfo.InvariantCulture, "AOI {0} call expects {1} operands, got {2}", ins.op, 1 + aoi.InParams.Length + aoi.OutParams.Length, args.Length)));
          if (!aoiInstances.TryGetValue(args[0].Trim(), out Tuple<string, Dictionary<string, ScalarValue>> inst))
            return Fail(ArtifactScanFault.NewMissingSymbolFault("Undefined AOI instance: " + args[0].Trim()));
          if (!cond) break;
          FSharpMap<string, string> aoiTypes = MapModule.Empty<string, string>();
          foreach (Tuple<string, string, ScalarValue> p in ListModule.Concat(new[] { aoi.InParams, aoi.OutParams, aoi.LocalTags })) aoiTypes = aoiTypes.Add(p.Item1, p.Item2);
          int i = 1;
          foreach (Tuple<string, string, ScalarValue> p in aoi.InParams)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> v = Read(args[i++], FSharpOption<string>.Some(p.Item2));
            if (v.IsError) return Fail(v.ErrorValue);
            inst.Item2[p.Item1] = coerceToType(FSharpOption<string>.Some(p.Item2), v.ResultValue);
          }
          FSharpOption<ArtifactScanFault> f = execRllRoutine(aoiDefs, routines, inst.Item2, aoiTypes, aoiInstances, true, ins.op, null, aoi.Rungs);
          if (f != null) return Fail(f.Value);
          foreach (Tuple<string, string, ScalarValue> p in aoi.OutParams)
          {
            string target = args[i++].Trim();
            if (target.Length > 0 && !Write(target, inst.Item2[p.Item1])) return false;
          }
          break;
        }
      }
    }
    return cond;
  }

  internal partial class RockwellL5xScanRunner
  {
    /// <summary>
    /// Reads the AOI definitions, the controller and program tags (an AOI-typed tag is an
    /// instance), the program's routines and its main routine.
    /// </summary>
    public RockwellL5xScanRunner(string l5xXml)
    {
      XDocument doc = XDocument.Parse(l5xXml);
      aoiDefs = MapModule.OfList(ListModule.Map(new AoiDefBuilder(this), xDesc(doc, "AddOnInstructionDefinition")));
      FSharpOption<XElement> program = ListModule.TryHead(xDesc(doc, "Program"));
      FSharpOption<string> pn = program != null ? xAttr(program.Value, "Name") : null;
      progName = pn != null ? pn.Value : "MainProgram";
      List<XElement> tagEls = new List<XElement>();
      foreach (XElement ctl in xDesc(doc, "Controller"))
        tagEls.AddRange(ListModule.Collect(TagChildSelector.TagChildSelectorInstance, xChildren(ctl, "Tags")));
      if (program != null) tagEls.AddRange(ListModule.Collect(TagChildSelector.TagChildSelectorInstance, xChildren(program.Value, "Tags")));
      FSharpMap<string, string> types = MapModule.Empty<string, string>();
      FSharpMap<string, ScalarValue> globals = MapModule.Empty<string, ScalarValue>();
      FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> aois = MapModule.Empty<string, Tuple<string, FSharpMap<string, ScalarValue>>>();
      logixPtToValidTags = new Dictionary<string, List<string>>(StringComparer.Ordinal);
      foreach (XElement t in tagEls)
      {
        FSharpOption<Tuple<string, string>> inst = new AoiTagMatcher(this).Invoke(t);
        if (inst != null)
        {
          RllAoiDef def = aoiDefs[inst.Value.Item2];
          FSharpMap<string, ScalarValue> vals = MapModule.OfList(ListModule.Map(TupleScalarProjector.TupleScalarProjectorInstance, ListModule.Concat(new[] { def.InParams, def.OutParams, def.LocalTags })));
          aois = aois.Add(inst.Value.Item1, new Tuple<string, FSharpMap<string, ScalarValue>>(inst.Value.Item2, vals));
          continue;
        }
        FSharpOption<string> nm = xAttr(t, "Name");
        FSharpOption<string> dt = xAttr(t, "DataType");
        if (nm == null) continue;
        string dtText = dt != null ? dt.Value : "DINT";
        types = types.Add(nm.Value, dtText);
        globals = globals.Add(nm.Value, parseDecoratedDefault(t, dtText));
        // "[LogixIO Local:1:I.Data.0] ..." in the description ties the tag to its physical point.
        FSharpOption<XElement> desc = ListModule.TryHead(xChildren(t, "Description"));
        string d = desc != null ? desc.Value.Value.Trim() : "";
        if (d.StartsWith("[LogixIO ", StringComparison.Ordinal) && d.IndexOf(']') > 9)
        {
          string pt = d.Substring(9, d.IndexOf(']') - 9).Trim();
          if (!logixPtToValidTags.TryGetValue(pt, out List<string> tags)) logixPtToValidTags[pt] = tags = new List<string>();
          tags.Add(nm.Value);
        }
      }
      globalTypes = types;
      committedGlobals = globals;
      committedAois = aois;
      routines = program != null ? MapModule.OfList(ListModule.Map(RoutineBuilder.RoutineBuilderInstance, xDesc(program.Value, "Routine"))) : MapModule.Empty<string, FSharpList<FSharpList<RllNode>>>();
      FSharpOption<string> mainName = program != null ? xAttr(program.Value, "MainRoutineName") : null;
      FSharpOption<FSharpList<FSharpList<RllNode>>> main = MapModule.TryFind(mainName != null ? mainName.Value : "MainRoutine", routines);
      if (main == null) throw new InvalidOperationException("L5X_PARSE_ERROR: main routine not found in program " + progName);
      mainRungs = main.Value;
      pendingAoiSnap = null;
      scanIdx = 0L;
      gate = new object();
    }

    FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState()
    {
      lock (gate) return committedGlobals;
    }

    /// <summary>
    /// Every name must be a declared tag that may be driven from outside (an allowed external name,
    /// an input-named tag or a tag tied to a physical input point), of its declared type and
    /// finite; nothing is written unless all pass.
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
          bool tiedToInput = false;
          foreach (KeyValuePair<string, List<string>> pt in logixPtToValidTags)
            if (pt.Key.Contains(":I.", StringComparison.Ordinal) && pt.Value.Contains(kv.Key)) tiedToInput = true;
          if (!(isAllowedExternalInputName(kv.Key) || IoTagNameFilter.IoTagNameFilterInstance.Invoke(new Tuple<string, string>(kv.Key, dt.Value)) != null || tiedToInput))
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
        foreach (KeyValuePair<string, Tuple<string, FSharpMap<string, ScalarValue>>> kv in committedAois)
        {
          Dictionary<string, ScalarValue> vals = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
          foreach (KeyValuePair<string, ScalarValue> v in kv.Value.Item2) vals[v.Key] = v.Value;
          insts[kv.Key] = new Tuple<string, Dictionary<string, ScalarValue>>(kv.Value.Item1, vals);
        }
        List<string> written = new List<string>();
        FSharpOption<ArtifactScanFault> fault = execRllRoutine(aoiDefs, routines, env, globalTypes, insts, false, "", FSharpOption<List<string>>.Some(written), mainRungs);
        FSharpMap<string, ScalarValue> candidate = committedGlobals;
        pendingAoiSnap = null;
        if (fault == null)
        {
          foreach (KeyValuePair<string, ScalarValue> kv in committedGlobals) candidate = candidate.Add(kv.Key, env[kv.Key]);
          pendingAoiSnap = FSharpOption<FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>.Some(MapModule.OfSeq(SeqModule.Map(TagMapConverter.TagMapConverterInstance, insts)));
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
        if (pendingAoiSnap != null && scan.ScanIndex == scanIdx) committedAois = pendingAoiSnap.Value;
        pendingAoiSnap = null;
        scanIdx++;
        return committedGlobals;
      }
    }
  }
}
