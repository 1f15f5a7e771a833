using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ir
{
    public partial class CoilCondition
    {
        /// <summary>
        /// Structural comparison with a given comparer: cases order by tag, same cases by their
        /// field (names ordinal, operand arrays element by element, Not by its operand).
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            CoilCondition other = (CoilCondition)obj;
            if (other == null)
                return 1;
            if (_tag != other._tag)
                return _tag - other._tag;
            return global::Patterns.CoilConditionSupport.CompareConditions(this, other, null);
        }

        /// <summary>Same case and equal field; operand arrays and Not operands compare element-wise through comp.</summary>
        public bool Equals(CoilCondition obj, IEqualityComparer comp)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null || _tag != obj._tag)
                return false;
            switch (_tag)
            {
                case 0: return string.Equals(((Var)this)._name, ((Var)obj)._name);
                case 1: return string.Equals(((NegVar)this)._name, ((NegVar)obj)._name);
                case 4: return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ((And)this)._operands, ((And)obj)._operands);
                case 5: return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ((Or)this)._operands, ((Or)obj)._operands);
                case 6: return ((Not)this)._operand.Equals(((Not)obj)._operand, comp);
                case 7: return string.Equals(((Rising)this)._name, ((Rising)obj)._name);
                case 8: return string.Equals(((Falling)this)._name, ((Falling)obj)._name);
                case 9: return string.Equals(((Raw)this)._expr, ((Raw)obj)._expr);
                default: return true;
            }
        }

        public bool Equals(CoilCondition obj)
        {
            return Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        }
    }
}
