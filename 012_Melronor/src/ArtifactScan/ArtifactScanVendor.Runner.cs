using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  // -------------------------
  // Vendor ST / SCL (parsed bundle)
  // -------------------------
  public static IArtifactScanRunner createVendorSt(string stText)
  {
    return new VendorStRunner("VENDOR_ST_SCAN", parseVendorStOrScl(stText, MapModule.Empty<string, int>()));
  }

  public static IArtifactScanRunner createXgiXgwx(string xgwxXml)
  {
    return new XgiXgwxScanRunner(xgwxXml);
  }

  public static IArtifactScanRunner createRockwellL5x(string l5xXml)
  {
    return new RockwellL5xScanRunner(l5xXml);
  }

  /// <summary>
  /// Runs a parsed vendor ST bundle: the main statements work on the globals, and every FB
  /// instance (and, under "instance.name", the FB instances declared inside it) keeps its own
  /// pin values between scans.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  internal class VendorStRunner : IArtifactScanRunner
  {
    internal string backendKind;
    internal ParsedVendorStBundle prepared;
    internal FSharpMap<string, string> globalTypes;
    internal FSharpMap<string, ScalarValue> committedGlobals;
    internal FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> committedInsts;
    internal FSharpOption<Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>> pendingInstSnap;
    internal long scanIdx;
    internal object gate;

    public VendorStRunner(string backendKind, ParsedVendorStBundle prepared)
    {
      this.backendKind = backendKind;
      this.prepared = prepared;
      FSharpMap<string, string> types = MapModule.Empty<string, string>();
      FSharpMap<string, ScalarValue> globals = MapModule.Empty<string, ScalarValue>();
      foreach (Tuple<string, string, ScalarValue> g in prepared.Globals)
      {
        types = types.Add(g.Item1, g.Item2);
        globals = globals.Add(g.Item1, g.Item3);
      }
      globalTypes = types;
      committedGlobals = globals;
      Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>> insts = new Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>>(StringComparer.Ordinal);
      foreach (Tuple<string, string> inst in prepared.MainInstances)
        addInstance(inst.Item1, inst.Item2, FSharpList<string>.Empty, insts);
      FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> instMap = MapModule.Empty<string, Tuple<string, FSharpMap<string, ScalarValue>>>();
      foreach (KeyValuePair<string, Tuple<string, FSharpMap<string, ScalarValue>>> kv in insts) instMap = instMap.Add(kv.Key, kv.Value);
      committedInsts = instMap;
      pendingInstSnap = null;
      scanIdx = 0L;
      gate = new object();
    }

    internal void addInstance(string key, string fbType, FSharpList<string> typePath, Dictionary<string, Tuple<string, FSharpMap<string, ScalarValue>>> acc)
    {
      FSharpOption<VUserFbDef> def = MapModule.TryFind(fbType, prepared.FbDefs);
      if (def == null)
        throw new InvalidOperationException("VENDOR_ST_PARSE_ERROR: Unknown function block type '" + fbType + "' for '" + key + "'");
      if (ListModule.Contains(fbType, typePath))
        throw new InvalidOperationException("VENDOR_ST_PARSE_ERROR: Recursive function block '" + fbType + "'");
      FSharpMap<string, ScalarValue> vars = MapModule.Empty<string, ScalarValue>();
      foreach (Tuple<string, string, ScalarValue> d in ListModule.Concat(new[] { def.Value.Inputs, def.Value.Outputs, def.Value.Locals }))
        vars = vars.Add(d.Item1, d.Item3);
      foreach (Tuple<string, string> sub in def.Value.SubFbInstances)
        addInstance(key + "." + sub.Item1, sub.Item2, FSharpList<string>.Cons(fbType, typePath), acc);
      acc[key] = new Tuple<string, FSharpMap<string, ScalarValue>>(fbType, vars);
    }

    string IArtifactScanRunner.ProgramName => prepared.ProgramName;

    string IArtifactScanRunner.BackendKind => backendKind;

    int IArtifactScanRunner.UsesModelStep => 0;

    FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState()
    {
      lock (gate) return committedGlobals;
    }

    /// <summary>
    /// Every name must be a declared global that may be driven from outside (an allowed external
    /// name or one the bundle lists as an input), of its declared type and finite; nothing is
    /// written unless all pass.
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
          if (!(isAllowedExternalInputName(kv.Key) || prepared.ExternalInputs.Contains(kv.Key) || prepared.ProgramInputs.Contains(kv.Key)))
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

    /// <summary>
    /// Runs the main statements once over copies of the committed globals and instances without
    /// committing them. A fault stops the scan and leaves the candidate equal to the committed
    /// state.
    /// </summary>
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
        Dictionary<string, Dictionary<string, ScalarValue>> mainView = new Dictionary<string, Dictionary<string, ScalarValue>>(StringComparer.Ordinal);
        foreach (Tuple<string, string> inst in prepared.MainInstances) mainView[inst.Item1] = insts[inst.Item1].Item2;
        FSharpOption<ArtifactScanFault> fault = execStmts(env, globalTypes, "", mainView, insts, written, prepared.MainStmts);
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

    /// <summary>
    /// Adopts the candidate globals and, when it belongs to the same scan, the instance state
    /// held back by PrepareScan; the scan index advances by one.
    /// </summary>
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

    /// <summary>
    /// Writes v to a plain variable of env (coerced to its declared type) or to "instance.pin";
    /// an undeclared target is a fault.
    /// </summary>
    internal FSharpOption<ArtifactScanFault> assign(Dictionary<string, ScalarValue> env, FSharpMap<string, string> types, string scope, Dictionary<string, Dictionary<string, ScalarValue>> view, List<string> written, string target, ScalarValue v)
    {
      if (env.ContainsKey(target))
      {
        env[target] = coerceToType(MapModule.TryFind(target, types), v);
        if (scope.Length == 0) written.Add(target);
        return null;
      }
      int dot = target.IndexOf('.');
      if (dot > 0 && view.TryGetValue(target.Substring(0, dot), out Dictionary<string, ScalarValue> inst) && inst.ContainsKey(target.Substring(dot + 1)))
      {
        inst[target.Substring(dot + 1)] = v;
        return null;
      }
      return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault("Undefined ST/SCL symbol: " + target));
    }

    /// <summary>
    /// Runs statements in order and stops at the first fault. scope is "" for the main program
    /// and the instance key inside a function block.
    /// </summary>
    internal FSharpOption<ArtifactScanFault> execStmts(Dictionary<string, ScalarValue> env, FSharpMap<string, string> types, string scope, Dictionary<string, Dictionary<string, ScalarValue>> view, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, List<string> written, FSharpList<StructuredTextStatement> stmts)
    {
      foreach (StructuredTextStatement stmt in stmts)
      {
        FSharpOption<ArtifactScanFault> fault = null;
        switch (stmt)
        {
          case StructuredTextStatement.SAssign a:
          {
            FSharpResult<ScalarValue, ArtifactScanFault> r = evalVStExpr(env, view, a.expr);
            fault = r.IsError ? FSharpOption<ArtifactScanFault>.Some(r.ErrorValue) : assign(env, types, scope, view, written, a.target, r.ResultValue);
            break;
          }
          case StructuredTextStatement.IfStatement s:
          {
            FSharpList<StructuredTextStatement> body = s.elseBody;
            foreach (Tuple<VStExpr, FSharpList<StructuredTextStatement>> br in s.branches)
            {
              FSharpResult<ScalarValue, ArtifactScanFault> c = evalVStExpr(env, view, br.Item1);
              if (c.IsError) { fault = FSharpOption<ArtifactScanFault>.Some(c.ErrorValue); break; }
              if (!(c.ResultValue is ScalarValue.BooleanValue b)) { fault = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewTypeMismatchFault("ST/SCL IF condition is not BOOL")); break; }
              if (b.Item) { body = br.Item2; break; }
            }
            if (fault == null) fault = execStmts(env, types, scope, view, insts, written, body);
            break;
          }
          case StructuredTextStatement.SFbCall c:
            fault = execFbCall(env, types, scope, view, insts, written, c);
            break;
        }
        if (fault != null) return fault;
      }
      return null;
    }

    /// <summary>
    /// Inputs are evaluated in the caller's scope and stored on the instance, the block body runs
    /// on the instance's own variables, then outputs are copied to their targets.
    /// </summary>
    internal FSharpOption<ArtifactScanFault> execFbCall(Dictionary<string, ScalarValue> env, FSharpMap<string, string> types, string scope, Dictionary<string, Dictionary<string, ScalarValue>> view, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> insts, List<string> written, StructuredTextStatement.SFbCall call)
    {
      string key = scope.Length == 0 ? call.instName : scope + "." + call.instName;
      if (!insts.TryGetValue(key, out Tuple<string, Dictionary<string, ScalarValue>> inst))
        return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault("Undefined FB instance: " + call.instName));
      VUserFbDef def = prepared.FbDefs[inst.Item1];
      FSharpMap<string, string> fbTypes = MapModule.Empty<string, string>();
      foreach (Tuple<string, string, ScalarValue> d in ListModule.Concat(new[] { def.Inputs, def.Outputs, def.Locals })) fbTypes = fbTypes.Add(d.Item1, d.Item2);
      foreach (Tuple<string, VStExpr> arg in call.inArgs)
      {
        FSharpResult<ScalarValue, ArtifactScanFault> r = evalVStExpr(env, view, arg.Item2);
        if (r.IsError) return FSharpOption<ArtifactScanFault>.Some(r.ErrorValue);
        if (!inst.Item2.ContainsKey(arg.Item1))
          return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault("Undefined FB pin " + call.instName + "." + arg.Item1));
        inst.Item2[arg.Item1] = coerceToType(MapModule.TryFind(arg.Item1, fbTypes), r.ResultValue);
      }
      Dictionary<string, Dictionary<string, ScalarValue>> subView = new Dictionary<string, Dictionary<string, ScalarValue>>(StringComparer.Ordinal);
      foreach (Tuple<string, string> sub in def.SubFbInstances) subView[sub.Item1] = insts[key + "." + sub.Item1].Item2;
      FSharpOption<ArtifactScanFault> fault = execStmts(inst.Item2, fbTypes, key, subView, insts, written, def.Body);
      if (fault != null) return fault;
      foreach (Tuple<string, string> outArg in call._outArgs)
      {
        if (!inst.Item2.TryGetValue(outArg.Item1, out ScalarValue v))
          return FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault("Undefined FB pin " + call.instName + "." + outArg.Item1));
        fault = assign(env, types, scope, view, written, outArg.Item2, v);
        if (fault != null) return fault;
      }
      return null;
    }
  }
}
