using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public partial class GrafcetTerm
    {
        /// <summary>Case tags, in the order the cases are declared.</summary>
        public static class Tags
        {
            public const int GtConstTrue = 0;
            public const int GtConstFalse = 1;
            public const int GtStepVar = 2;
            public const int GtBoolVar = 3;
            public const int GtNot = 4;
            public const int GtAnd = 5;
            public const int GtOr = 6;
            public const int GtRisingEdge = 7;
            public const int GtFallingEdge = 8;
            public const int GtTimeDelay = 9;
            public const int GtNumericCompare = 10;
        }

        /// <summary>The fields of this term's case in declaration order; empty for the constants.</summary>
        internal object[] CaseFields
        {
            get
            {
                switch (this)
                {
                    case GtStepVar s: return new object[] { s._stepId };
                    case GtBoolVar b: return new object[] { b._symbol, b._ioAddressOpt };
                    case GtNot n: return new object[] { n.item };
                    case GtAnd a: return new object[] { a.item };
                    case GtOr o: return new object[] { o.item };
                    case GtRisingEdge r: return new object[] { r.item };
                    case GtFallingEdge f: return new object[] { f.item };
                    case GtTimeDelay d: return new object[] { d._delayMs, d._resetDelayMsOpt, d._condition, d._noteOpt };
                    case GtNumericCompare c: return new object[] { c._op, c._lhsText, c._rhsText };
                    default: return new object[0];
                }
            }
        }

        public int CompareTo(object obj, IComparer comp)
        {
            GrafcetTerm other = (GrafcetTerm)obj;
            if (other == null) return 1;
            return _tag == other._tag ? GrafcetRecordFields.Compare(CaseFields, other.CaseFields, comp) : _tag - other._tag;
        }

        public bool Equals(GrafcetTerm obj, IEqualityComparer comp) =>
            obj != null && _tag == obj._tag && GrafcetRecordFields.Equal(CaseFields, obj.CaseFields, comp);

        public bool Equals(GrafcetTerm obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    }
}
