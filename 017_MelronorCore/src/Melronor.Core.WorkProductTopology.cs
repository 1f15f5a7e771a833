/*
 * Gives WorkProductTopology structural equality and hashing over five members: ByWork,
 * DeclaredFieldNames, ProductFieldNames, TokenFields and Products. The overloads that take a
 * comparer serve IStructuralEquatable and pass that comparer down to each member. The
 * parameterless overrides use F#'s generic comparer for hashing and equivalence-relation equality
 * for Equals. Equality checks the members one at a time and returns false at the first mismatch,
 * so two topologies are equal only when all five agree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;


namespace Melronor.Core{
    public static partial class CoreEngine
    {
        public sealed partial class WorkProductTopology : IEquatable<WorkProductTopology>, IStructuralEquatable
        {
            /// <summary>
            /// Folds the member hashes in a fixed order, ByWork first and Products last. Each step
            /// adds the member hash, the running value shifted left by six and right by two, and a
            /// fixed constant, so the same values in different members give a different result.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    // Since num starts at 0, both shift terms are 0 here, and the first value is
                    // just the constant plus the ByWork hash.
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<Tuple<string, FSharpOption<string>, string>, WorkProductInfo>>(comp, ByWork) + (num << 6) + (num >> 2));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, DeclaredFieldNames) + (num << 6) + (num >> 2));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpSet<string>>>(comp, ProductFieldNames) + (num << 6) + (num >> 2));
                    num = -1640531527 + (TokenFields.GetHashCode(comp) + (num << 6) + (num >> 2));
                    return -1640531527 + (Products.GetHashCode(comp) + (num << 6) + (num >> 2));
                }
                return 0;
            }

            /// <summary>
            /// Delegates to the comparer overload with F#'s generic equality comparer, so maps,
            /// sets and lists are hashed by content rather than by reference.
            /// </summary>
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares Products, then TokenFields, ProductFieldNames, DeclaredFieldNames and
            /// finally ByWork, each with the supplied comparer. It stops at the first member that
            /// differs, so later members are not compared.
            /// </summary>
            public bool Equals(WorkProductTopology obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    // A null argument never equals an existing instance.
                    if (obj != null)
                    {
                        FSharpList<ProductSummary> other = Products;
                        FSharpList<ProductSummary> other2 = obj.Products;
                        if (other.Equals(other2, comp))
                        {
                            FSharpList<TokenFieldSummary> other3 = TokenFields;
                            FSharpList<TokenFieldSummary> other4 = obj.TokenFields;
                            if (other3.Equals(other4, comp))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ProductFieldNames, obj.ProductFieldNames))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, DeclaredFieldNames, obj.DeclaredFieldNames))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ByWork, obj.ByWork);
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
                return obj == null;
            }

            /// <summary>
            /// Any object that is not a WorkProductTopology, including null, compares unequal
            /// instead of throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is WorkProductTopology right)
                {
                    return Equals(right, comp);
                }
                return false;
            }

            /// <summary>
            /// Uses the same member order as the comparer overload, but with F#'s
            /// equivalence-relation equality instead of a caller's comparer; under that equality a
            /// NaN, for example, equals itself.
            /// </summary>
            public bool Equals(WorkProductTopology obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Products, obj.Products))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(TokenFields, obj.TokenFields))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ProductFieldNames, obj.ProductFieldNames))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(DeclaredFieldNames, obj.DeclaredFieldNames))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ByWork, obj.ByWork);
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
                return obj == null;
            }

            /// <summary>
            /// Sends typed arguments to Equals(WorkProductTopology); everything else gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is WorkProductTopology right)
                {
                    return Equals(right);
                }
                return false;
            }
        }
    }
}
