using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    /// <summary>
    /// Structural equality, ordering and hashing over a record's fields in declaration order, the
    /// way an F# record compares: field by field, the first difference decides.
    /// </summary>
    internal static class GrafcetRecordFields
    {
        internal static int Compare(object[] left, object[] right, IComparer comp)
        {
            for (int i = 0; i < left.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left[i], right[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        internal static bool Equal(object[] left, object[] right, IEqualityComparer comp)
        {
            for (int i = 0; i < left.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left[i], right[i])) return false;
            }
            return true;
        }

        internal static int Hash(object[] fields, IEqualityComparer comp)
        {
            int hash = 0;
            for (int i = fields.Length - 1; i >= 0; i--)
            {
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fields[i]) + ((hash << 6) + (hash >> 2)));
            }
            return hash;
        }
    }

    /// <summary>Base of the GRAFCET records below: equality, ordering and hashing over Fields.</summary>
    [Serializable]
    public abstract class GrafcetRecord<T> : IEquatable<T>, IStructuralEquatable, IComparable<T>, IComparable, IStructuralComparable where T : GrafcetRecord<T>
    {
        internal abstract object[] Fields { get; }

        public int CompareTo(T obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => CompareTo((T)obj);
        public int CompareTo(object obj, IComparer comp) => obj == null ? 1 : GrafcetRecordFields.Compare(Fields, ((T)obj).Fields, comp);
        public bool Equals(T obj) => obj != null && GrafcetRecordFields.Equal(Fields, obj.Fields, LanguagePrimitives.GenericEqualityERComparer);
        public bool Equals(object obj, IEqualityComparer comp) => obj is T other && GrafcetRecordFields.Equal(Fields, other.Fields, comp);
        public override bool Equals(object obj) => obj is T other && Equals(other);
        public int GetHashCode(IEqualityComparer comp) => GrafcetRecordFields.Hash(Fields, comp);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<T, string>, Unit, string, string, T>("%+A")).Invoke((T)this);
    }

    /// <summary>An axis-aligned box on the sheet in millimetres: top-left corner, width, height.</summary>
    [Serializable]
    public sealed class GrafcetRectMm : GrafcetRecord<GrafcetRectMm>
    {
        internal double x;
        internal double y;
        internal double width;
        internal double height;

        public GrafcetRectMm(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public double X => x;
        public double Y => y;
        public double Width => width;
        public double Height => height;

        internal override object[] Fields => new object[] { x, y, width, height };
    }

    /// <summary>One end of an off-sheet connector pair; both ends carry the same id.</summary>
    [Serializable]
    public sealed class GrafcetConnectorEnd : GrafcetRecord<GrafcetConnectorEnd>
    {
        internal string connectorId;

        public GrafcetConnectorEnd(string connectorId)
        {
            this.connectorId = connectorId;
        }

        public string ConnectorId => connectorId;

        internal override object[] Fields => new object[] { connectorId };
    }

    /// <summary>
    /// How an element maps to IEC 61131-3 SFC: directly, or lowered from an IEC 60848 construct
    /// that SFC has no element for (the text names the construct).
    /// </summary>
    [Serializable]
    public sealed class PlcopenSfcClass : GrafcetRecord<PlcopenSfcClass>
    {
        internal int tag;
        internal string loweredFrom;

        internal PlcopenSfcClass(int tag, string loweredFrom)
        {
            this.tag = tag;
            this.loweredFrom = loweredFrom;
        }

        public static PlcopenSfcClass DirectSfc61131_10 { get; } = new PlcopenSfcClass(0, null);
        public static PlcopenSfcClass NewLoweredFrom60848(string construct) => new PlcopenSfcClass(1, construct);

        public int Tag => tag;
        public bool IsDirectSfc61131_10 => tag == 0;
        public bool IsLoweredFrom60848 => tag == 1;
        public string Item => loweredFrom;

        internal override object[] Fields => new object[] { tag, loweredFrom };
    }

    /// <summary>An action qualified by a step (IEC 60848 action box).</summary>
    [Serializable]
    public sealed class GrafcetAction : GrafcetRecord<GrafcetAction>
    {
        internal string actionId;
        internal string stepId;
        internal GrafcetActionKind action;
        internal string note;
        internal FSharpOption<string> text;
        internal FSharpOption<string> target_dur_ms;

        public GrafcetAction(string actionId, string stepId, GrafcetActionKind action, string note, FSharpOption<string> text, FSharpOption<string> target_dur_ms)
        {
            this.actionId = actionId;
            this.stepId = stepId;
            this.action = action;
            this.note = note;
            this.text = text;
            this.target_dur_ms = target_dur_ms;
        }

        public string ActionId => actionId;
        public string StepId => stepId;
        public GrafcetActionKind Action => action;
        public string Note => note;
        public FSharpOption<string> Text => text;
        public FSharpOption<string> TargetDurMs => target_dur_ms;

        internal override object[] Fields => new object[] { actionId, stepId, action, note, text, target_dur_ms };
    }

    /// <summary>A transition between steps, with its receptivity and traceability to the source.</summary>
    [Serializable]
    public sealed class GrafcetTransition : GrafcetRecord<GrafcetTransition>
    {
        internal string transitionIdValue;
        internal string chartIdValue;
        internal GrafcetTransitionTopology topologyValue;
        internal FSharpList<string> fromStepsValue;
        internal FSharpList<string> toStepsValue;
        internal GrafcetTerm receptivityValue;
        internal FSharpList<Tuple<string, string>> actionsValue;
        internal bool isLoopBackValue;
        internal FSharpOption<int> priorityOptValue;
        internal FSharpOption<string> edgeUidOptValue;
        internal FSharpOption<int> edgeIndexOptValue;
        internal FSharpOption<string> workUidOptValue;
        internal FSharpList<string> notes;
        internal string aasScdPath;
        internal string internalElementId;
        internal PlcopenSfcClass plcopenSfc;

        public GrafcetTransition(string transitionId, string chartId, GrafcetTransitionTopology topology, FSharpList<string> fromSteps, FSharpList<string> toSteps, GrafcetTerm receptivity, FSharpList<Tuple<string, string>> actions, bool isLoopBack, FSharpOption<int> priorityOpt, FSharpOption<string> edgeUidOpt, FSharpOption<int> edgeIndexOpt, FSharpOption<string> workUidOpt, FSharpList<string> notes, string aasScdPath, string amlInternalElementId, PlcopenSfcClass plcopenSfc)
        {
            transitionIdValue = transitionId;
            chartIdValue = chartId;
            topologyValue = topology;
            fromStepsValue = fromSteps;
            toStepsValue = toSteps;
            receptivityValue = receptivity;
            actionsValue = actions;
            isLoopBackValue = isLoopBack;
            priorityOptValue = priorityOpt;
            edgeUidOptValue = edgeUidOpt;
            edgeIndexOptValue = edgeIndexOpt;
            workUidOptValue = workUidOpt;
            this.notes = notes;
            this.aasScdPath = aasScdPath;
            internalElementId = amlInternalElementId;
            this.plcopenSfc = plcopenSfc;
        }

        public string Id => transitionIdValue;
        public string ChartId => chartIdValue;
        public GrafcetTransitionTopology Topology => topologyValue;
        public FSharpList<string> FromSteps => fromStepsValue;
        public FSharpList<string> ToSteps => toStepsValue;
        public GrafcetTerm Receptivity => receptivityValue;
        public FSharpList<Tuple<string, string>> Actions => actionsValue;
        public bool IsLoopBack => isLoopBackValue;
        public FSharpOption<int> PriorityOpt => priorityOptValue;
        public FSharpOption<string> EdgeUid => edgeUidOptValue;
        public FSharpOption<int> EdgeIndexOpt => edgeIndexOptValue;
        public FSharpOption<string> WorkUid => workUidOptValue;
        public FSharpList<string> Notes => notes;
        public string AasScdPath => aasScdPath;
        public string AmlInternalElementId => internalElementId;
        public PlcopenSfcClass PlcopenSfc => plcopenSfc;

        internal override object[] Fields => new object[] { transitionIdValue, chartIdValue, topologyValue, fromStepsValue, toStepsValue, receptivityValue, actionsValue, isLoopBackValue, priorityOptValue, edgeUidOptValue, edgeIndexOptValue, workUidOptValue, notes, aasScdPath, internalElementId, plcopenSfc };
    }

    /// <summary>Options of the semantic model build: notation language and GEMMA notes.</summary>
    [Serializable]
    public sealed class GrafcetModelOptions : GrafcetRecord<GrafcetModelOptions>
    {
        internal string language;
        internal bool includeGemmaNotes;

        public GrafcetModelOptions(string language, bool includeGemmaNotes)
        {
            this.language = language;
            this.includeGemmaNotes = includeGemmaNotes;
        }

        public string Language => language;
        public bool IncludeGemmaNotes => includeGemmaNotes;

        internal override object[] Fields => new object[] { language, includeGemmaNotes };
    }

    /// <summary>The IEC 60848 static check of a model: passed when every issue list is empty.</summary>
    [Serializable]
    public sealed class GrafcetStaticCheckReport : GrafcetRecord<GrafcetStaticCheckReport>
    {
        internal bool passed;
        internal FSharpList<string> stepIssues;
        internal FSharpList<string> transitionIssues;
        internal FSharpList<string> actionIssues;
        internal FSharpList<string> linkIssues;
        internal string ruleSetId;

        public GrafcetStaticCheckReport(bool passed, FSharpList<string> stepIssues, FSharpList<string> transitionIssues, FSharpList<string> actionIssues, FSharpList<string> linkIssues, string ruleSetId)
        {
            this.passed = passed;
            this.stepIssues = stepIssues;
            this.transitionIssues = transitionIssues;
            this.actionIssues = actionIssues;
            this.linkIssues = linkIssues;
            this.ruleSetId = ruleSetId;
        }

        public bool Passed => passed;
        public FSharpList<string> StepIssues => stepIssues;
        public FSharpList<string> TransitionIssues => transitionIssues;
        public FSharpList<string> ActionIssues => actionIssues;
        public FSharpList<string> LinkIssues => linkIssues;
        public string RuleSetId => ruleSetId;

        internal override object[] Fields => new object[] { passed, stepIssues, transitionIssues, actionIssues, linkIssues, ruleSetId };
    }
}
