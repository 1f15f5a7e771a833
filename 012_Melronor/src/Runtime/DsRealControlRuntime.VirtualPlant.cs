using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using XgtScalarValue = Melronor.Runtime.XgtFieldbus.XgtScalarValue;
using XgtHeaderDiag = Melronor.Runtime.XgtFieldbus.XgtHeaderDiag;
using XgtResolvedAddress = Melronor.Runtime.XgtFieldbus.XgtResolvedAddress;
using XgtDataSize = Melronor.Runtime.XgtFieldbus.XgtDataSize;

namespace Melronor.Runtime
{
  public static partial class DsRealControlRuntime
  {
    public partial class Xg5000VirtualPlantClient
    {
      /// <summary>
      /// Builds the simulated XG5000 kit for a compiled bundle: 10 cylinders (20 DO / 20 DI bits),
      /// the pallet loop, and one generic "output on -> input on" rule per call binding whose
      /// actuator and sensor addresses are both bits.
      /// </summary>
      public Xg5000VirtualPlantClient(ControlProjectIr ir, CompiledRealBundle compiled, int scanPeriodMs)
      {
        this.compiled = compiled;
        syncRoot = new object();
        effPeriodMs = scanPeriodMs > 0 ? scanPeriodMs : 1;
        dtSec = effPeriodMs / 1000.0;
        scalarState = new Dictionary<string, XgtScalarValue>(StringComparer.Ordinal);
        doBits = new bool[64];
        diBits = new bool[64];
        cylPos = new double[10];
        cylHoldMs = new double[10];
        isStandardXgtKit = ListModule.Exists(WorkFilter.Instance, ir.Works);
        isThreePallet = ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(w => (w.SourceName + " " + w.QualifiedId).Contains("3대동시", StringComparison.OrdinalIgnoreCase)), ir.Works);
        palletU = isThreePallet ? new double[] { 0.06, 0.29, 0.53 } : new double[] { 0.06 };
        genericRules = new List<Tuple<string, bool, string, bool, double>>();
        genericTimers = new Dictionary<int, double>();
        headerDiag = new XgtHeaderDiag(0, "XGI-VIRTUAL", 0x11, 0, 1, true, false, false, 0, "VIRTUAL", 0, 0);
        var lookup = new Dictionary<string, XgtResolvedAddress>(StringComparer.Ordinal);
        foreach (var bi in compiled.inputs)
        {
          lookup[bi.PlcSymbol2] = bi.AddressValue;
          lookup[bi.LogicalPath2] = bi.AddressValue;
        }
        foreach (var bo in compiled.outputs)
        {
          lookup[bo.PlcSymbolStore] = bo.AddressStore;
          lookup[bo.LogicalPathStore] = bo.AddressStore;
        }
        var seenRule = new HashSet<string>(StringComparer.Ordinal);
        foreach (var w in ir.Works)
        {
          foreach (var cb in w.CallBindings)
          {
            var oaOpt = ParseAddressOrLookup(lookup, cb.ActuatorOutputAddressOpt);
            var iaOpt = ParseAddressOrLookup(lookup, cb.SensorInputAddressOpt);
            if (oaOpt != null && iaOpt != null)
            {
              TryAddDiBitPairRule(this, seenRule, oaOpt.Value, iaOpt.Value);
            }
          }
        }
      }

      internal FSharpResult<XgtScalarValue[], string> ReadScalars(Tuple<XgtResolvedAddress, bool>[] items)
      {
        lock (syncRoot)
        {
          var result = new XgtScalarValue[items.Length];
          for (int i = 0; i < items.Length; i++)
          {
            var addr = items[i].Item1;
            var diOpt = tryExtractDiIndex(addr);
            var doOpt = tryExtractDoIndex(addr);
            XgtScalarValue v;
            if (diOpt != null)
            {
              v = XgtScalarValue.NewXgtBoolVal(diBits[diOpt.Value]);
            }
            else if (doOpt != null)
            {
              v = XgtScalarValue.NewXgtBoolVal(doBits[doOpt.Value]);
            }
            else if (!scalarState.TryGetValue(addr.bank, out v))
            {
              // A register never written reads as zero of its kind; Item2 asks for a real.
              v = addr.dataSize.Equals(XgtDataSize.XgtBit, LanguagePrimitives.GenericEqualityComparer)
                ? XgtScalarValue.NewXgtBoolVal(false)
                : (items[i].Item2 ? XgtScalarValue.NewXgtRealVal(0.0f) : XgtScalarValue.NewXgtIntVal(0));
            }
            result[i] = v;
          }
          Interlocked.Increment(ref readFramesSent);
          return FSharpResult<XgtScalarValue[], string>.NewOk(result);
        }
      }

      FSharpResult<XgtScalarValue[], string> XgtFieldbus.IXgtFieldbusClient.ReadScalars(Tuple<XgtResolvedAddress, bool>[] items) => ReadScalars(items);

      /// <summary>
      /// Latches the written outputs into the plant and advances the plant by one step, so each
      /// scan's output write is one physics step.
      /// </summary>
      internal FSharpResult<Unit, string> WriteScalars(Tuple<XgtResolvedAddress, XgtScalarValue>[] items)
      {
        lock (syncRoot)
        {
          foreach (var it in items)
          {
            var doOpt = tryExtractDoIndex(it.Item1);
            if (doOpt != null && it.Item2 is XgtScalarValue.XgtBoolVal b)
            {
              doBits[doOpt.Value] = b.item;
            }
            scalarState[it.Item1.bank] = it.Item2;
          }
          stepPhysicsUnlocked();
          Interlocked.Increment(ref writeFramesSent);
          return FSharpResult<Unit, string>.NewOk(null);
        }
      }

      FSharpResult<Unit, string> XgtFieldbus.IXgtFieldbusClient.WriteScalars(Tuple<XgtResolvedAddress, XgtScalarValue>[] items) => WriteScalars(items);

      /// <summary>Plant telemetry for the virtual-kit snapshot.</summary>
      internal JsonObject BuildTelemetryJson()
      {
        lock (syncRoot)
        {
          var cyl = new JsonArray();
          foreach (var p in cylPos) cyl.Add(JsonSerializer.SerializeToNode(p));
          var pallets = new JsonArray();
          foreach (var u in palletU) pallets.Add(JsonSerializer.SerializeToNode(u));
          return new JsonObject
          {
            ["kind"] = JsonSerializer.SerializeToNode("XG5000_VIRTUAL_KIT"),
            ["standardKit"] = JsonSerializer.SerializeToNode(isStandardXgtKit),
            ["threePallet"] = JsonSerializer.SerializeToNode(isThreePallet),
            ["periodMs"] = JsonSerializer.SerializeToNode(effPeriodMs),
            ["cylinderPositions"] = cyl,
            ["palletPositions"] = pallets,
            ["genericRuleCount"] = JsonSerializer.SerializeToNode(genericRules.Count),
            ["readFrames"] = JsonSerializer.SerializeToNode(Interlocked.Read(ref readFramesSent)),
            ["writeFrames"] = JsonSerializer.SerializeToNode(Interlocked.Read(ref writeFramesSent))
          };
        }
      }
    }
  }
}
