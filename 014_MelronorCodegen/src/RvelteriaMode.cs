using System;
using Melronor.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
    public sealed partial class RvelteriaMode : System.IEquatable<RvelteriaMode>, System.Collections.IStructuralEquatable, System.IComparable<RvelteriaMode>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Any object that is not a RvelteriaMode, including null, is unequal. Otherwise this
        /// defers to the typed Equals.
        /// </summary>
        public override bool Equals(System.Object obj) {
            if (obj is RvelteriaMode)
                return Equals ((RvelteriaMode) obj);
            else
                return false;

        }

    }
}
