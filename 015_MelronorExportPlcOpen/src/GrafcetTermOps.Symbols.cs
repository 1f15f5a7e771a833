using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetTermOps
{
    /// <summary>
    /// The variable symbols a term reads, in first-use order without repeats: boolean variables and
    /// the identifier operands of numeric comparisons (not the words true, false and MOD). Step
    /// variables are not symbols.
    /// </summary>
    public static FSharpList<string> collectReferencedSymbols(GrafcetTerm term)
    {
        var acc = new List<string>();
        void Walk(GrafcetTerm t)
        {
            switch (t)
            {
                case GrafcetTerm.GtBoolVar v: acc.Add(v._symbol); break;
                case GrafcetTerm.GtNumericCompare c:
                    foreach (string operand in new[] { c._lhsText, c._rhsText })
                    {
                        foreach (Match m in Regex.Matches(operand ?? "", "[A-Za-z_][A-Za-z0-9_.]*"))
                        {
                            if (IdentifierFilter.SharedIdentifierFilter.Invoke(m.Value)) acc.Add(m.Value);
                        }
                    }
                    break;
                case GrafcetTerm.GtNot n: Walk(n.item); break;
                case GrafcetTerm.GtAnd a: foreach (GrafcetTerm x in a.item) Walk(x); break;
                case GrafcetTerm.GtOr o: foreach (GrafcetTerm x in o.item) Walk(x); break;
                case GrafcetTerm.GtRisingEdge r: Walk(r.item); break;
                case GrafcetTerm.GtFallingEdge f: Walk(f.item); break;
                case GrafcetTerm.GtTimeDelay d: Walk(d._condition); break;
            }
        }
        Walk(term);
        return ListModule.Distinct(SeqModule.ToList(acc));
    }
}
