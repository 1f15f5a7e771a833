/*
 * Defines value types that sort, hash and compare structurally: an input connection pairing an
 * integer id with a parameter string, two three-case kinds whose cases are shared static
 * instances, and the base of a tagged element hierarchy whose right-rail case is built from an F#
 * list of those connections. Every type orders and tests equality by its data alone, so instances
 * can serve as keys in sets and maps and sort the same way on every run. For the kinds, equality
 * goes by tag, so a freshly built instance with the same tag equals the shared one.
 */
namespace Melronor.ArtifactScan
{
    using System;
    using System.Collections;
    using Microsoft.FSharp.Collections;

    public static partial class ArtifactScanLd
    {
        internal sealed partial class InConn : IEquatable<InConn>, IStructuralEquatable, IComparable<InConn>, IComparable, IStructuralComparable
        {
            internal int RefLocalId
            {
                get { return LocalIdValue; }
            }

            internal string FormalParam
            {
                get { return ParamText; }
            }

            /// <summary>
            /// No argument is checked; a null formalParam is accepted, and the string-formatting,
            /// ordering, hashing and equality members below all handle it.
            /// </summary>
            internal InConn(int refLocalId, string formalParam)
            {
                LocalIdValue = refLocalId;
                ParamText = formalParam;
            }

            public override string ToString()
            {
                // A null parameter prints as bare null while the text "null" prints in quotes, so
                // the two stay distinguishable in output.
                string param = ParamText == null ? "null" : "\"" + ParamText + "\"";
                return "{ RefLocalId = " + LocalIdValue + "\n  FormalParam = " + param + " }";
            }

            public int CompareTo(InConn obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                // Gives the sign of the id difference without subtracting, so extreme ids cannot
                // overflow; ids 3 and 5 give 0 - 1 = -1, and int.MinValue against 1 also gives -1.
                int result = (LocalIdValue > obj.LocalIdValue ? 1 : 0) - (LocalIdValue < obj.LocalIdValue ? 1 : 0);
                if (result != 0)
                {
                    return result;
                }
                // Ties on id fall back to an ordinal, culture-independent string order in which a
                // null parameter sorts before any non-null one.
                return string.CompareOrdinal(ParamText, obj.ParamText);
            }

            public int CompareTo(object obj)
            {
                // A null argument casts to null and reaches the null branch, returning 1; an
                // argument of any other type throws InvalidCastException.
                return CompareTo((InConn)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // The supplied comparer is ignored, so structural comparison matches the plain
                // ordering.
                return CompareTo((InConn)obj);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Both fields that decide equality feed the hash, so equal connections always hash
                // alike; the comparer argument is not used.
                int hash = 0;
                int paramHash = ParamText == null ? 0 : ParamText.GetHashCode();
                // Folds the parameter hash in first, with null counting as 0; the id is folded in
                // next, mixed with shifted copies of the running value so that swapped inputs tend
                // to give different hashes.
                hash = -1640531527 + (paramHash + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LocalIdValue + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(null);
            }

            internal bool Equals(InConn obj, IEqualityComparer comp)
            {
                // The comparer is ignored, so structural and plain equality always agree.
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                InConn other = obj as InConn;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(InConn obj)
            {
                if (obj == null)
                {
                    return false;
                }
                // The static string.Equals compares ordinally and treats two null parameters as
                // equal, which matches the null handling in the hash.
                return LocalIdValue == obj.LocalIdValue && string.Equals(ParamText, obj.ParamText);
            }

            public override bool Equals(object obj)
            {
                InConn other = obj as InConn;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// A three-case kind with cases 0, 1 and 2, each exposed as a shared static instance with a
        /// matching Is test; ordering, equality and hashing all use the integer tag alone.
        /// </summary>
        [Serializable]
        internal sealed class ContactEdgeKind : IEquatable<ContactEdgeKind>, IStructuralEquatable, IComparable<ContactEdgeKind>, IComparable, IStructuralComparable
        {
            internal readonly int _tag;

            private static readonly ContactEdgeKind levelContact = new ContactEdgeKind(0);
            private static readonly ContactEdgeKind risingEdgeContact = new ContactEdgeKind(1);
            private static readonly ContactEdgeKind fallingEdgeContact = new ContactEdgeKind(2);

            /// <summary>
            /// The constructor takes any integer, which lets callers build cases directly as well
            /// as through the static properties.
            /// </summary>
            internal ContactEdgeKind(int tag)
            {
                _tag = tag;
            }

            internal static ContactEdgeKind LevelContact
            {
                get { return levelContact; }
            }

            internal bool IsLevelContact
            {
                get { return Tag == 0; }
            }

            internal static ContactEdgeKind RisingEdgeContact
            {
                get { return risingEdgeContact; }
            }

            internal bool IsRisingEdgeContact
            {
                get { return Tag == 1; }
            }

            internal static ContactEdgeKind FallingEdgeContact
            {
                get { return fallingEdgeContact; }
            }

            internal bool IsFallingEdgeContact
            {
                get { return Tag == 2; }
            }

            internal int Tag
            {
                get { return _tag; }
            }

            public override string ToString()
            {
                // Tags 1 and 2 get their own names, and every other tag, 0 included, prints as
                // "LevelContact".
                switch (_tag)
                {
                    case 1:
                        return "RisingEdgeContact";
                    case 2:
                        return "FallingEdgeContact";
                    default:
                        return "LevelContact";
                }
            }

            public int CompareTo(ContactEdgeKind obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                if (_tag == obj._tag)
                {
                    return 0;
                }
                // Returns the raw tag difference, which ranges from -2 to 2; FallingEdgeContact
                // against LevelContact gives 2, so callers should test only the sign.
                return _tag - obj._tag;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((ContactEdgeKind)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((ContactEdgeKind)obj);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // The tag is its own hash, so the three cases hash to 0, 1 and 2.
                return _tag;
            }

            public override int GetHashCode()
            {
                return GetHashCode(null);
            }

            internal bool Equals(ContactEdgeKind obj, IEqualityComparer comp)
            {
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                ContactEdgeKind other = obj as ContactEdgeKind;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(ContactEdgeKind obj)
            {
                if (obj == null)
                {
                    return false;
                }
                // Because only tags are compared, new ContactEdgeKind(1) equals RisingEdgeContact
                // even though they are different objects.
                return _tag == obj._tag;
            }

            public override bool Equals(object obj)
            {
                ContactEdgeKind other = obj as ContactEdgeKind;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Follows the same tag pattern as the contact kind: NormalCoil is 0, SetCoil 1 and
        /// ResetCoil 2, each with a shared instance and an Is test.
        /// </summary>
        [Serializable]
        internal sealed class CoilStorageKind : IEquatable<CoilStorageKind>, IStructuralEquatable, IComparable<CoilStorageKind>, IComparable, IStructuralComparable
        {
            internal readonly int _tag;

            private static readonly CoilStorageKind normalCoil = new CoilStorageKind(0);
            private static readonly CoilStorageKind setCoil = new CoilStorageKind(1);
            private static readonly CoilStorageKind resetCoil = new CoilStorageKind(2);

            internal CoilStorageKind(int tag)
            {
                _tag = tag;
            }

            internal static CoilStorageKind NormalCoil
            {
                get { return normalCoil; }
            }

            internal bool IsNormalCoil
            {
                get { return Tag == 0; }
            }

            internal static CoilStorageKind SetCoil
            {
                get { return setCoil; }
            }

            internal bool IsSetCoil
            {
                get { return Tag == 1; }
            }

            internal static CoilStorageKind ResetCoil
            {
                get { return resetCoil; }
            }

            internal bool IsResetCoil
            {
                get { return Tag == 2; }
            }

            internal int Tag
            {
                get { return _tag; }
            }

            public override string ToString()
            {
                // Tags 1 and 2 get their own names, and every other tag prints as "NormalCoil".
                switch (_tag)
                {
                    case 1:
                        return "SetCoil";
                    case 2:
                        return "ResetCoil";
                    default:
                        return "NormalCoil";
                }
            }

            public int CompareTo(CoilStorageKind obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                if (_tag == obj._tag)
                {
                    return 0;
                }
                // Returns the raw tag difference, so ResetCoil against NormalCoil gives 2 rather
                // than 1; only the sign is meaningful.
                return _tag - obj._tag;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((CoilStorageKind)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((CoilStorageKind)obj);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Tag-only hashing stays consistent with the tag-only equality check below.
                return _tag;
            }

            public override int GetHashCode()
            {
                return GetHashCode(null);
            }

            internal bool Equals(CoilStorageKind obj, IEqualityComparer comp)
            {
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                CoilStorageKind other = obj as CoilStorageKind;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(CoilStorageKind obj)
            {
                if (obj == null)
                {
                    return false;
                }
                // Only tags are compared, so a coil kind built from tag 1 equals SetCoil.
                return _tag == obj._tag;
            }

            public override bool Equals(object obj)
            {
                CoilStorageKind other = obj as CoilStorageKind;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        [Serializable]
        internal abstract partial class LdElement : IEquatable<LdElement>, IStructuralEquatable, IComparable<LdElement>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The tag identifies which case an element is, letting Is tests such as IsLeftRail
            /// work on the base type without type checks; a left rail carries tag 0.
            /// </summary>
            internal readonly int _tag;

            internal LdElement(int tag)
            {
                _tag = tag;
            }

            /// <summary>
            /// Factories return the base type, so callers hold every case as LdElement and branch
            /// on the tag.
            /// </summary>
            internal static LdElement NewLeftRail(int localId, int networkOrd)
            {
                return new LdElement.LeftRail(localId, networkOrd);
            }

            internal bool IsLeftRail
            {
                get { return Tag == 0; }
            }

            /// <summary>
            /// The connection list goes to the right-rail constructor as given; the factory
            /// performs no copying or checks.
            /// </summary>
            internal static LdElement NewRightRail(int localId, int networkOrd, FSharpList<InConn> conns)
            {
                return new LdElement.RightRail(localId, networkOrd, conns);
            }
        }
    }
}
