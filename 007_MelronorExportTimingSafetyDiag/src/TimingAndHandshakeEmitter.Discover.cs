using System;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>The zone and flow-arm segment closures of discover, and the trace time filter of valueAt.</summary>
public static partial class TimingAndHandshakeEmitter
{
    [Serializable]
    internal sealed class ZoneMutexSegmentMapper : FSharpFunc<IrZoneMutex, Segment>
    {
        public ControlProjectIr ir;

        internal ZoneMutexSegmentMapper(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        /// <summary>One segment per zone; its works are the declared members found in the IR, in IR order.</summary>
        public override Segment Invoke(IrZoneMutex z)
        {
            var members = new FSharpSet<string>(z.Members);
            var works = ListModule.Filter(FuncConvert.FromFunc((IrWork w) => members.Contains(w.Id) || members.Contains(w.QualifiedId)), ir.Works);
            return new Segment("ZONE:" + z.Scope + ":" + z.Name, "ZONE_MUTEX_HS", z.Name + " capacity=" + z.Capacity, works, null, FSharpOption<IrZoneMutex>.Some(z),
                "Zone mutual-exclusion capacity=" + z.Capacity + " schedule across " + works.Length + " member(s); runtime and physical acceptance NOT_RUN.");
        }
    }

    [Serializable]
    internal sealed class WorkGroupKey : FSharpFunc<IrWork, Tuple<string, string>>
    {
        internal static readonly WorkGroupKey WorkNamePairSelectorInstance = new WorkGroupKey();

        public override Tuple<string, string> Invoke(IrWork w) => Tuple.Create(w.SystemName, w.FlowName);
    }

    [Serializable]
    internal sealed class FlowKeySelector : FSharpFunc<Tuple<Tuple<string, string>, FSharpList<IrWork>>, Tuple<string, string>>
    {
        internal static readonly FlowKeySelector FlowKeySelectorInstance = new FlowKeySelector();

        public override Tuple<string, string> Invoke(Tuple<Tuple<string, string>, FSharpList<IrWork>> group) => group.Item1;
    }

    [Serializable]
    internal sealed class FlowSegmentFactory : FSharpFunc<Tuple<Tuple<string, string>, FSharpList<IrWork>>, Segment>
    {
        internal static readonly FlowSegmentFactory FlowSegmentFactoryInstance = new FlowSegmentFactory();

        /// <summary>One flow-cycle segment per (system, flow) with the flow's works in IR order.</summary>
        public override Segment Invoke(Tuple<Tuple<string, string>, FSharpList<IrWork>> group)
        {
            string name = group.Item1.Item1 + "." + group.Item1.Item2;
            return new Segment("FLOW:" + name, "FLOW_CYCLE_HS", name, group.Item2, null, null,
                "Flow cycle handshake across " + group.Item2.Length + " work(s); runtime and physical acceptance NOT_RUN.");
        }
    }

    [Serializable]
    internal sealed class TimeNotAfterFilter : FSharpFunc<Tuple<double, bool>, bool>
    {
        public double time;

        internal TimeNotAfterFilter(double time)
        {
            this.time = time;
        }

        public override bool Invoke(Tuple<double, bool> e) => e.Item1 <= time;
    }
}
