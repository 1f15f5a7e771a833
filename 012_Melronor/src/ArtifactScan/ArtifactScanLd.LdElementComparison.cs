/*
 * Gives value equality and hashing to LdElement, a tagged union whose integer tag picks which
 * subclass an instance is and which of its fields count. GetHashCode and both Equals forms switch
 * on Tag, cast to that subclass, and then fold or compare its fields. The overloads that take an
 * IEqualityComparer pass it down into nested lists, options and the edge and storage fields. The
 * plain overloads use FSharp.Core generic equality instead. The LocalId and NetworkOrd accessors
 * read the two fields every kind carries, and LeftRail and RightRail are declared here with the
 * tag they hand to the base constructor.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanLd
{
    internal abstract partial class LdElement : IEquatable<LdElement>, IStructuralEquatable, IComparable<LdElement>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The seed is the case's tag, so two kinds whose field values match still hash apart. Each
        /// field is then folded in with Combine, in reverse of constructor order: RightRail folds
        /// _conns, then _networkOrd, then _localId. For example, a LeftRail with networkOrd 3
        /// starts at 0, and its first step gives -1640531527 + (3 + 0) = -1640531524. Its localId
        /// is folded in after that. Nested lists and options are hashed with comp, but strings
        /// always go through HashOf, so comp never affects string hashing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            // Each step adds the new value to the running hash shifted left by 6 and
            // arithmetically right by 2, then adds the fixed offset. The order in which fields are
            // folded therefore changes the result.
            static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            // A null string hashes to 0 instead of throwing, matching Equals, where two null names
            // compare equal. String hashes on modern .NET are randomized per process, so these
            // hash codes must not be stored or compared across runs.
            static int HashOf(string text) => text == null ? 0 : text.GetHashCode();

            int hash;
            // Tags 1 to 8 each name one subclass. Every other tag value falls to the LeftRail
            // branch.
            switch (Tag)
            {
                case 1:
                {
                    var rail = (RightRail)this;
                    hash = 1;
                    hash = Combine(hash, rail._conns.GetHashCode(comp));
                    hash = Combine(hash, rail._networkOrd);
                    hash = Combine(hash, rail._localId);
                    return hash;
                }
                case 2:
                {
                    var inVar = (InVar)this;
                    hash = 2;
                    hash = Combine(hash, HashOf(inVar._exprText));
                    hash = Combine(hash, inVar._networkOrd);
                    hash = Combine(hash, inVar._localId);
                    return hash;
                }
                case 3:
                {
                    var outVar = (OutVar)this;
                    hash = 3;
                    hash = Combine(hash, outVar._conns.GetHashCode(comp));
                    hash = Combine(hash, HashOf(outVar._targetVar));
                    hash = Combine(hash, outVar._networkOrd);
                    hash = Combine(hash, outVar._localId);
                    return hash;
                }
                case 4:
                {
                    var contact = (ContactNode)this;
                    hash = 4;
                    hash = Combine(hash, contact._conns.GetHashCode(comp));
                    hash = Combine(hash, HashOf(contact._varName));
                    hash = Combine(hash, contact._edge.GetHashCode(comp));
                    hash = Combine(hash, contact._negated ? 1 : 0);
                    hash = Combine(hash, contact._networkOrd);
                    hash = Combine(hash, contact._localId);
                    return hash;
                }
                case 5:
                {
                    var coil = (CoilNode)this;
                    hash = 5;
                    hash = Combine(hash, coil._conns.GetHashCode(comp));
                    hash = Combine(hash, HashOf(coil._varName));
                    hash = Combine(hash, coil._storage.GetHashCode(comp));
                    hash = Combine(hash, coil._negated ? 1 : 0);
                    hash = Combine(hash, coil._networkOrd);
                    hash = Combine(hash, coil._localId);
                    return hash;
                }
                case 6:
                {
                    var connector = (ConnectorNode)this;
                    hash = 6;
                    hash = Combine(hash, connector._conns.GetHashCode(comp));
                    hash = Combine(hash, HashOf(connector._labelName));
                    hash = Combine(hash, connector._networkOrd);
                    hash = Combine(hash, connector._localId);
                    return hash;
                }
                case 7:
                {
                    var continuation = (ContinuationNode)this;
                    hash = 7;
                    hash = Combine(hash, HashOf(continuation._labelName));
                    hash = Combine(hash, continuation._networkOrd);
                    hash = Combine(hash, continuation._localId);
                    return hash;
                }
                case 8:
                {
                    var block = (BlockNode)this;
                    hash = 8;
                    hash = Combine(hash, block._outputs.GetHashCode(comp));
                    hash = Combine(hash, block._inputs.GetHashCode(comp));
                    // _instanceNameOpt is an option, so it is hashed through the generic comparer
                    // helper. That helper also copes with the None case, which a direct
                    // GetHashCode call could not.
                    hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, block._instanceNameOpt));
                    hash = Combine(hash, HashOf(block._typeName));
                    hash = Combine(hash, block._networkOrd);
                    hash = Combine(hash, block._localId);
                    return hash;
                }
                // LeftRail carries no connection list, so only its two integer fields are folded,
                // starting from seed 0. Reaching this branch with a tag that is not 0 makes the
                // cast throw InvalidCastException.
                default:
                {
                    var rail = (LeftRail)this;
                    hash = 0;
                    hash = Combine(hash, rail._networkOrd);
                    hash = Combine(hash, rail._localId);
                    return hash;
                }
            }
        }

        /// <summary>
        /// Routing through the F# generic equality comparer keeps this hash in step with the
        /// structural Equals overloads, which dictionaries and sets depend on.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The tag check runs first, so the casts below cannot fail and values of different kinds
        /// are never equal. In each case the cheap integer fields are compared before strings and
        /// lists, so a mismatch usually stops early. Strings use ordinal string.Equals, which
        /// ignores comp, and null equals only null.
        /// </summary>
        internal bool Equals(LdElement obj, IEqualityComparer comp)
        {
            if (obj == null || _tag != obj._tag)
            {
                return false;
            }

            switch (Tag)
            {
                case 1:
                {
                    var self = (RightRail)this;
                    var other = (RightRail)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && self._conns.Equals((object)other._conns, comp);
                }
                case 2:
                {
                    var self = (InVar)this;
                    var other = (InVar)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._exprText, other._exprText);
                }
                case 3:
                {
                    var self = (OutVar)this;
                    var other = (OutVar)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._targetVar, other._targetVar)
                        && self._conns.Equals((object)other._conns, comp);
                }
                // _negated and _edge are checked before the name and the list. The edge comparison
                // receives comp so that any nested values follow the same comparer.
                case 4:
                {
                    var self = (ContactNode)this;
                    var other = (ContactNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && self._negated == other._negated
                        && self._edge.Equals(other._edge, comp)
                        && string.Equals(self._varName, other._varName)
                        && self._conns.Equals((object)other._conns, comp);
                }
                case 5:
                {
                    var self = (CoilNode)this;
                    var other = (CoilNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && self._negated == other._negated
                        && self._storage.Equals(other._storage, comp)
                        && string.Equals(self._varName, other._varName)
                        && self._conns.Equals((object)other._conns, comp);
                }
                case 6:
                {
                    var self = (ConnectorNode)this;
                    var other = (ConnectorNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._labelName, other._labelName)
                        && self._conns.Equals((object)other._conns, comp);
                }
                case 7:
                {
                    var self = (ContinuationNode)this;
                    var other = (ContinuationNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._labelName, other._labelName);
                }
                // The type name, then the optional instance name, then the input and output lists
                // must all match. The option is compared with the comparer-aware generic helper,
                // so None equals only None.
                case 8:
                {
                    var self = (BlockNode)this;
                    var other = (BlockNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._typeName, other._typeName)
                        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self._instanceNameOpt, other._instanceNameOpt)
                        && self._inputs.Equals((object)other._inputs, comp)
                        && self._outputs.Equals((object)other._outputs, comp);
                }
                // Only identity and network position tell two LeftRail values apart, matching the
                // two fields its hash folds.
                default:
                {
                    var self = (LeftRail)this;
                    var other = (LeftRail)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd;
                }
            }
        }

        /// <summary>
        /// A null argument or one that is not an LdElement yields false rather than throwing.
        /// Otherwise the call goes to the typed comparer overload above.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as LdElement;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Every kind declares its own _localId field rather than inheriting one, so reading it
        /// generically has to dispatch on Tag and cast.
        /// </summary>
        internal int LocalId
        {
            get
            {
                switch (Tag)
                {
                    case 1:
                        return ((RightRail)this)._localId;
                    case 2:
                        return ((InVar)this)._localId;
                    case 3:
                        return ((OutVar)this)._localId;
                    case 4:
                        return ((ContactNode)this)._localId;
                    case 5:
                        return ((CoilNode)this)._localId;
                    case 6:
                        return ((ConnectorNode)this)._localId;
                    case 7:
                        return ((ContinuationNode)this)._localId;
                    case 8:
                        return ((BlockNode)this)._localId;
                    default:
                        return ((LeftRail)this)._localId;
                }
            }
        }

        /// <summary>
        /// Like LocalId, this dispatches on Tag because each subclass stores its own _networkOrd.
        /// The default branch again assumes LeftRail.
        /// </summary>
        internal int NetworkOrd
        {
            get
            {
                switch (Tag)
                {
                    case 1:
                        return ((RightRail)this)._networkOrd;
                    case 2:
                        return ((InVar)this)._networkOrd;
                    case 3:
                        return ((OutVar)this)._networkOrd;
                    case 4:
                        return ((ContactNode)this)._networkOrd;
                    case 5:
                        return ((CoilNode)this)._networkOrd;
                    case 6:
                        return ((ConnectorNode)this)._networkOrd;
                    case 7:
                        return ((ContinuationNode)this)._networkOrd;
                    case 8:
                        return ((BlockNode)this)._networkOrd;
                    default:
                        return ((LeftRail)this)._networkOrd;
                }
            }
        }

        /// <summary>
        /// This is the IEquatable path used by the plain Equals(object) override. It applies the
        /// same field rules as the comparer overload, but nested lists and options are compared
        /// with FSharp.Core equivalence-relation equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(LdElement obj)
        {
            if (obj == null || _tag != obj._tag)
            {
                return false;
            }

            switch (Tag)
            {
                case 1:
                {
                    var self = (RightRail)this;
                    var other = (RightRail)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._conns, other._conns);
                }
                case 2:
                {
                    var self = (InVar)this;
                    var other = (InVar)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._exprText, other._exprText);
                }
                case 3:
                {
                    var self = (OutVar)this;
                    var other = (OutVar)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._targetVar, other._targetVar)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._conns, other._conns);
                }
                case 4:
                {
                    var self = (ContactNode)this;
                    var other = (ContactNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && self._negated == other._negated
                        && self._edge.Equals(other._edge)
                        && string.Equals(self._varName, other._varName)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._conns, other._conns);
                }
                case 5:
                {
                    var self = (CoilNode)this;
                    var other = (CoilNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && self._negated == other._negated
                        && self._storage.Equals(other._storage)
                        && string.Equals(self._varName, other._varName)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._conns, other._conns);
                }
                case 6:
                {
                    var self = (ConnectorNode)this;
                    var other = (ConnectorNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._labelName, other._labelName)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._conns, other._conns);
                }
                case 7:
                {
                    var self = (ContinuationNode)this;
                    var other = (ContinuationNode)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._labelName, other._labelName);
                }
                case 8:
                {
                    var self = (BlockNode)this;
                    var other = (BlockNode)obj;
                    // The field order here matches the comparer overload. Cheap integer and string
                    // checks come before the option and the two lists.
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd
                        && string.Equals(self._typeName, other._typeName)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._instanceNameOpt, other._instanceNameOpt)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._inputs, other._inputs)
                        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._outputs, other._outputs);
                }
                default:
                {
                    var self = (LeftRail)this;
                    var other = (LeftRail)obj;
                    return self._localId == other._localId
                        && self._networkOrd == other._networkOrd;
                }
            }
        }

        /// <summary>
        /// Sealed, so no subclass can override equality. That keeps all nine kinds on the single
        /// tag-driven comparison. Any non-LdElement argument returns false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as LdElement;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// LeftRail is constructed with tag 0 and holds only an id and a network ordinal. The
        /// switches reach it through their default branches.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class LeftRail : LdElement
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _localId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _networkOrd;

            /// <summary>
            /// DynamicDependency keeps LdElement's public and non-public fields and properties when
            /// the app is trimmed, so reflection over them still finds them.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields, typeof(LdElement))]
            [DebuggerNonUserCode]
            internal LeftRail(int _localId, int _networkOrd) : base(0)
            {
                this._localId = _localId;
                this._networkOrd = _networkOrd;
            }

            /// <summary>
            /// The mapping attribute marks this accessor as field 0 of case 0, in the form
            /// FSharp.Core reflection reads.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            internal int localId
            {
                [DebuggerNonUserCode]
                get
                {
                    return _localId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            internal int networkOrd
            {
                [DebuggerNonUserCode]
                get
                {
                    return _networkOrd;
                }
            }
        }

        /// <summary>
        /// RightRail is constructed with tag 1 and, besides its id and network ordinal, carries a
        /// list of InConn values. That list takes part in both equality and hashing.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class RightRail : LdElement
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _localId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _networkOrd;

            /// <summary>
            /// Because the list is part of equality, two RightRail values with the same id and
            /// network ordinal differ if their connections differ in content or order.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<InConn> _conns;

            [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields, typeof(LdElement))]
            [DebuggerNonUserCode]
            internal RightRail(int _localId, int _networkOrd, FSharpList<InConn> _conns) : base(1)
            {
                this._localId = _localId;
                this._networkOrd = _networkOrd;
                this._conns = _conns;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            internal int localId
            {
                [DebuggerNonUserCode]
                get
                {
                    return _localId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            internal int networkOrd
            {
                [DebuggerNonUserCode]
                get
                {
                    return _networkOrd;
                }
            }

            /// <summary>
            /// The mapping index 2 matches the constructor's third parameter, just as localId and
            /// networkOrd carry indices 0 and 1 for case 1.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            internal FSharpList<InConn> conns
            {
                [DebuggerNonUserCode]
                get
                {
                    return _conns;
                }
            }
        }
    }
}
