using System;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>The FlowName property of a flow collection; blank values give None.</summary>
    [Serializable]
    internal sealed class FlowNameFinder : FSharpFunc<AasElementNode, FSharpOption<string>>
    {
        internal static readonly FlowNameFinder Instance = new FlowNameFinder();

        public override FSharpOption<string> Invoke(AasElementNode n)
        {
            return n is AasElementNode.AasProp p && string.Equals(p._idShort, "FlowName") && !string.IsNullOrWhiteSpace(p._valueStr)
                ? FSharpOption<string>.Some(p._valueStr)
                : null;
        }
    }

    /// <summary>
    /// Walks the sequence-control elements: a collection that names a flow sets the flow for
    /// everything below it, and a work collection (WorkId or WorkName) gets its hot scan
    /// properties through AppendHotScanProperties.
    /// </summary>
    [Serializable]
    internal sealed class ScanElementMapper : FSharpFunc<AasElementNode, AasElementNode>
    {
        public ScanSnapshot snap;
        public string sysName;
        public FSharpOption<string> flowNameOpt;

        internal ScanElementMapper(ScanSnapshot snap, string sysName, FSharpOption<string> flowNameOpt)
        {
            this.snap = snap;
            this.sysName = sysName;
            this.flowNameOpt = flowNameOpt;
        }

        public override AasElementNode Invoke(AasElementNode n)
        {
            switch (n)
            {
                case AasElementNode.AasSmc smc:
                {
                    FSharpOption<string> flowOpt = ListModule.TryPick(FlowNameFinder.Instance, smc._children) ?? flowNameOpt;
                    FSharpList<AasElementNode> children = ListModule.Map(new ScanElementMapper(snap, sysName, flowOpt), smc._children);
                    bool isWork = ListModule.TryPick(TagValuePicker.Instance, children) != null || ListModule.TryPick(FallbackNamePicker.Instance, children) != null;
                    return AasElementNode.NewAasSmc(smc._idShort, smc._displayLabel, isWork ? AppendHotScanProperties(snap, sysName, flowOpt, children) : children);
                }
                case AasElementNode.AasSmcQual q:
                {
                    FSharpOption<string> flowOpt = ListModule.TryPick(FlowNameFinder.Instance, q._children) ?? flowNameOpt;
                    FSharpList<AasElementNode> children = ListModule.Map(new ScanElementMapper(snap, sysName, flowOpt), q._children);
                    bool isWork = ListModule.TryPick(TagValuePicker.Instance, children) != null || ListModule.TryPick(FallbackNamePicker.Instance, children) != null;
                    return AasElementNode.NewAasSmcQual(q._idShort, q._displayLabel, q._qualifiers, isWork ? AppendHotScanProperties(snap, sysName, flowOpt, children) : children);
                }
                case AasElementNode.AasSml l:
                    return AasElementNode.NewAasSml(l._idShort, l._displayLabel, l._semanticIdOpt, l._qualifiers, l._orderRelevant, l._semanticIdListElementOpt, l._typeValueListElement, l._valueTypeListElementOpt, ListModule.Map(this, l._children));
                default:
                    return n;
            }
        }
    }
}
