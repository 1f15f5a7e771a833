using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Closures of the real-control session: finding the work an HMI target names, the first active
/// fault slot of a work, and the prepared parameter writes of PARAM commands.
/// </summary>
public static partial class DsRealControlRuntime
{
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<WorkWatchSlots, bool>
    {
        public string target;
        internal WorkIdMatcher(string target) { this.target = target; }
        public override bool Invoke(WorkWatchSlots w) => string.Equals(w.WorkIdStore, target, StringComparison.Ordinal);
    }

    /// <summary>The qualified id ("System.Flow.Work") is the work's tag.</summary>
    [Serializable]
    internal sealed class WorkTagMatcher : FSharpFunc<WorkWatchSlots, bool>
    {
        public string target;
        internal WorkTagMatcher(string target) { this.target = target; }
        public override bool Invoke(WorkWatchSlots w) => string.Equals(w.QualifiedIdStore, target, StringComparison.Ordinal);
    }

    /// <summary>The authored source name is the work's label.</summary>
    [Serializable]
    internal sealed class WorkLabelMatcher : FSharpFunc<WorkWatchSlots, bool>
    {
        public string target;
        internal WorkLabelMatcher(string target) { this.target = target; }
        public override bool Invoke(WorkWatchSlots w) => string.Equals(w.SourceNameStore, target, StringComparison.Ordinal);
    }

    /// <summary>
    /// The first of a work's fault tags (HS01..HS05 order) whose PLC bit reads true, with the
    /// work's index; none when no fault bit is set.
    /// </summary>
    [Serializable]
    internal sealed class FirstMatchingSlot : FSharpFunc<Tuple<int, WorkWatchSlots>, FSharpOption<Tuple<int, WorkWatchSlots, string>>>
    {
        public RealControlSession session;
        internal FirstMatchingSlot(RealControlSession session) { this.session = session; }
        public override FSharpOption<Tuple<int, WorkWatchSlots, string>> Invoke(Tuple<int, WorkWatchSlots> entry)
        {
            foreach (Tuple<string, int> tagSlot in entry.Item2.FaultHsSlotsStore)
            {
                if (session.engine.ReadBoolSlot(tagSlot.Item2))
                    return FSharpOption<Tuple<int, WorkWatchSlots, string>>.Some(Tuple.Create(entry.Item1, entry.Item2, tagSlot.Item1));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class ParamNameMatcher : FSharpFunc<HmiWritableParamBinding, bool>
    {
        public string name;
        internal ParamNameMatcher(string name) { this.name = name; }
        public override bool Invoke(HmiWritableParamBinding p) => string.Equals(p.QualifiedName, name, StringComparison.Ordinal);
    }

    /// <summary>
    /// The write-request symbol a prepared write hands back to be pulsed once the value is in
    /// place; none when the parameter declares no request bit.
    /// </summary>
    internal static FSharpOption<string> writeRequestSymbol(HmiWritableParamBinding p) =>
        string.IsNullOrWhiteSpace(p.WriteReqSymbol) ? null : FSharpOption<string>.Some(p.WriteReqSymbol);

    [Serializable]
    internal sealed class FloatWriteClosure : FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>
    {
        public RealControlSession session;
        public HmiWritableParamBinding binding;
        public int slot;
        public FSharpRef<float> value;
        internal FloatWriteClosure(RealControlSession session, HmiWritableParamBinding binding, int slot, FSharpRef<float> value) { this.session = session; this.binding = binding; this.slot = slot; this.value = value; }
        public override Tuple<int, FSharpOption<string>> Invoke(Unit _)
        {
            session.engine.WriteRealSlot(slot, value.contents);
            return Tuple.Create(slot, writeRequestSymbol(binding));
        }
    }

    [Serializable]
    internal sealed class IntWriteAction : FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>
    {
        public RealControlSession session;
        public HmiWritableParamBinding binding;
        public int slot;
        public FSharpRef<int> value;
        internal IntWriteAction(RealControlSession session, HmiWritableParamBinding binding, int slot, FSharpRef<int> value) { this.session = session; this.binding = binding; this.slot = slot; this.value = value; }
        public override Tuple<int, FSharpOption<string>> Invoke(Unit _)
        {
            session.engine.WriteIntSlot(slot, value.contents);
            return Tuple.Create(slot, writeRequestSymbol(binding));
        }
    }

    [Serializable]
    internal sealed class BoolTrueWriteClosure : FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>
    {
        public RealControlSession session;
        public HmiWritableParamBinding binding;
        public int slot;
        internal BoolTrueWriteClosure(RealControlSession session, HmiWritableParamBinding binding, int slot) { this.session = session; this.binding = binding; this.slot = slot; }
        public override Tuple<int, FSharpOption<string>> Invoke(Unit _)
        {
            session.engine.WriteBoolSlot(slot, true);
            return Tuple.Create(slot, writeRequestSymbol(binding));
        }
    }

    [Serializable]
    internal sealed class BoolFalseWriteClosure : FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>
    {
        public RealControlSession session;
        public HmiWritableParamBinding binding;
        public int slot;
        internal BoolFalseWriteClosure(RealControlSession session, HmiWritableParamBinding binding, int slot) { this.session = session; this.binding = binding; this.slot = slot; }
        public override Tuple<int, FSharpOption<string>> Invoke(Unit _)
        {
            session.engine.WriteBoolSlot(slot, false);
            return Tuple.Create(slot, writeRequestSymbol(binding));
        }
    }
}
