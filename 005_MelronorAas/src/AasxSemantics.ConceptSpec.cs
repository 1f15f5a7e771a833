/*
 * Gives ConceptSpec value equality over idShort, names, definitions, dataTypeOpt, unitOpt and
 * isCaseOf, with the object overload forwarding to the typed check. It also declares a
 * serializable function type that takes unit and yields a list of string and ConceptSpec pairs.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Melronor.Aas
{
    public static partial class AasxSemantics
    {
        public sealed partial class ConceptSpec : IEquatable<ConceptSpec>, IStructuralEquatable, IComparable<ConceptSpec>, IComparable, IStructuralComparable
        {
            public bool Equals(ConceptSpec obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // string.Equals is ordinal and accepts nulls, so two null idShort values
                        // count as equal.
                        if (string.Equals(idShort, obj.idShort))
                        {
                            // Each remaining field is compared structurally with
                            // equivalence-relation semantics, under which NaN equals NaN; the
                            // first field that differs returns false.
                            if (HashCompare.GenericEqualityERIntrinsic(names, obj.names))
                            {
                                if (HashCompare.GenericEqualityERIntrinsic(definitions, obj.definitions))
                                {
                                    if (HashCompare.GenericEqualityERIntrinsic(dataTypeOpt, obj.dataTypeOpt))
                                    {
                                        if (HashCompare.GenericEqualityERIntrinsic(unitOpt, obj.unitOpt))
                                        {
                                            return HashCompare.GenericEqualityERIntrinsic(isCaseOf, obj.isCaseOf);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                // Reached only when this is null: the result is true just when obj is also null.
                return !(obj != null);
            }

            public sealed override bool Equals(object obj)
            {
                // The type pattern fails for null and for any other type, so both give false.
                if (obj is ConceptSpec right)
                {
                    return Equals(right);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed partial class ConceptSpecListProvider : FSharpFunc<Unit, FSharpList<Tuple<string, ConceptSpec>>>
        {
            /// <summary>
            /// Debuggers step over this constructor.
            /// </summary>
            [DebuggerNonUserCode]
            internal ConceptSpecListProvider()
            {
            }
        }
    }
}
