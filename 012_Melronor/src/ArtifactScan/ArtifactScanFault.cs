/*
 * Models a closed set of six artifact-scan fault kinds, each carrying one detail string, as an
 * abstract base class with one nested subclass per kind. Callers build faults through the New*
 * factories and tell them apart through Tag or the Is* properties rather than by type tests. The
 * integer tag set by each nested constructor drives CaseName, Code and Detail through parallel
 * switches. Equality is implemented here as same tag plus equal detail, while ordering and hashing
 * are handed to ArtifactScanComparers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.ArtifactScan
{
    [Serializable]
    public abstract class ArtifactScanFault : IEquatable<ArtifactScanFault>, IStructuralEquatable, IComparable<ArtifactScanFault>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Holds 0 to 5, one value per nested case; it is readonly and assigned only through the
        /// base constructor.
        /// </summary>
        internal readonly int _tag;

        /// <summary>
        /// Being internal, this constructor lets only code in the same assembly derive new cases,
        /// which keeps the six-case set closed to outside callers.
        /// </summary>
        internal ArtifactScanFault(int tag)
        {
            _tag = tag;
        }

        /// <summary>
        /// Each factory returns the base type, so callers inspect Tag or the Is* flags to learn the
        /// kind.
        /// </summary>
        public static ArtifactScanFault NewDivByZeroFault(string detail)
        {
            return new DivByZeroFault(detail);
        }

        public bool IsDivByZeroFault
        {
            get { return Tag == 0; }
        }

        public static ArtifactScanFault NewIntOverflowFault(string detail)
        {
            return new IntOverflowFault(detail);
        }

        public bool IsIntOverflowFault
        {
            get { return Tag == 1; }
        }

        public static ArtifactScanFault NewRealNonFiniteFault(string detail)
        {
            return new RealNonFiniteFault(detail);
        }

        public bool IsRealNonFiniteFault
        {
            get { return Tag == 2; }
        }

        public static ArtifactScanFault NewTypeMismatchFault(string detail)
        {
            return new TypeMismatchFault(detail);
        }

        public bool IsTypeMismatchFault
        {
            get { return Tag == 3; }
        }

        public static ArtifactScanFault NewMissingSymbolFault(string detail)
        {
            return new MissingSymbolFault(detail);
        }

        public bool IsMissingSymbolFault
        {
            get { return Tag == 4; }
        }

        public static ArtifactScanFault NewXmlStructureFault(string detail)
        {
            return new XmlStructureFault(detail);
        }

        public bool IsXmlStructureFault
        {
            get { return Tag == 5; }
        }

        public int Tag
        {
            get { return _tag; }
        }

        /// <summary>
        /// Tag 0 is served by the default branch, so a tag outside 1 to 5 would also read as
        /// "DivByZeroFault".
        /// </summary>
        private string CaseName
        {
            get
            {
                switch (Tag)
                {
                    case 1: return "IntOverflowFault";
                    case 2: return "RealNonFiniteFault";
                    case 3: return "TypeMismatchFault";
                    case 4: return "MissingSymbolFault";
                    case 5: return "XmlStructureFault";
                    default: return "DivByZeroFault";
                }
            }
        }

        /// <summary>
        /// For example, NewIntOverflowFault("x").ToString() yields IntOverflowFault "x".
        /// </summary>
        public override string ToString()
        {
            return CaseName + " \"" + Detail + "\"";
        }

        /// <summary>
        /// A null argument returns 1, so any fault sorts after null.
        /// </summary>
        public int CompareTo(ArtifactScanFault obj)
        {
            if (obj != null)
            {
                return ArtifactScanComparers.CompareFaults(this, obj, null);
            }
            return 1;
        }

        /// <summary>
        /// A non-null object that is not a fault makes the cast throw InvalidCastException, while
        /// null casts cleanly and reaches the 1 result above.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ArtifactScanFault)obj);
        }

        /// <summary>
        /// The comp argument is not consulted; the ordinal comparison helper is always used.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ArtifactScanFault other = (ArtifactScanFault)obj;
            if (other != null)
            {
                return ArtifactScanComparers.CompareFaultsOrdinal(this, other, null);
            }
            return 1;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            return ArtifactScanComparers.FaultHashCode(this, null);
        }

        /// <summary>
        /// Sealed so no case can change hashing, which keeps GetHashCode consistent with the sealed
        /// Equals below.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ArtifactScanFault obj, IEqualityComparer comp)
        {
            return ArtifactScanComparers.FaultEquals(this, obj, null);
        }

        /// <summary>
        /// Null or any non-fault object yields false rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ArtifactScanFault other = obj as ArtifactScanFault;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Gives a fixed machine-readable code per case, e.g. tag 5 gives
        /// "ARTIFACT_SCAN_XML_INVALID" and tag 0 gives "ARTIFACT_SCAN_DIV0".
        /// </summary>
        public string Code
        {
            get
            {
                switch (Tag)
                {
                    case 1: return "ARTIFACT_SCAN_INT_OVERFLOW";
                    case 2: return "ARTIFACT_SCAN_REAL_NONFINITE";
                    case 3: return "ARTIFACT_SCAN_TYPE_MISMATCH";
                    case 4: return "ARTIFACT_SCAN_MISSING_SYMBOL";
                    case 5: return "ARTIFACT_SCAN_XML_INVALID";
                    default: return "ARTIFACT_SCAN_DIV0";
                }
            }
        }

        /// <summary>
        /// Reads the detail by casting this to the subclass that matches Tag, which depends on each
        /// constructor pairing its class with the right tag number; a mismatch would throw
        /// InvalidCastException here.
        /// </summary>
        public string Detail
        {
            get
            {
                switch (Tag)
                {
                    case 1: return ((IntOverflowFault)this)._detail;
                    case 2: return ((RealNonFiniteFault)this)._detail;
                    case 3: return ((TypeMismatchFault)this)._detail;
                    case 4: return ((MissingSymbolFault)this)._detail;
                    case 5: return ((XmlStructureFault)this)._detail;
                    default: return ((DivByZeroFault)this)._detail;
                }
            }
        }

        /// <summary>
        /// Two faults are equal only when both tag and detail match. Detail is compared ordinally
        /// with the static string.Equals, so two null details count as equal. For example,
        /// NewMissingSymbolFault("a") equals another NewMissingSymbolFault("a") but not
        /// NewTypeMismatchFault("a").
        /// </summary>
        public bool Equals(ArtifactScanFault obj)
        {
            if (obj == null)
            {
                return false;
            }
            return _tag == obj._tag && string.Equals(Detail, obj.Detail);
        }

        /// <summary>
        /// Sealed so that every case shares the tag-and-detail equality above.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            ArtifactScanFault other = obj as ArtifactScanFault;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// Tag 0 case; its lowercase detail property returns the same value as the base Detail.
        /// </summary>
        [Serializable]
        public class DivByZeroFault : ArtifactScanFault
        {
            internal readonly string _detail;

            internal DivByZeroFault(string detail) : base(0)
            {
                _detail = detail;
            }

            public string detail
            {
                get { return _detail; }
            }
        }

        /// <summary>
        /// Tag 1 case, created only through NewIntOverflowFault.
        /// </summary>
        [Serializable]
        public class IntOverflowFault : ArtifactScanFault
        {
            internal readonly string _detail;

            internal IntOverflowFault(string detail) : base(1)
            {
                _detail = detail;
            }

            public string detail
            {
                get { return _detail; }
            }
        }

        /// <summary>
        /// Tag 2 case, created only through NewRealNonFiniteFault.
        /// </summary>
        [Serializable]
        public class RealNonFiniteFault : ArtifactScanFault
        {
            internal readonly string _detail;

            internal RealNonFiniteFault(string detail) : base(2)
            {
                _detail = detail;
            }

            public string detail
            {
                get { return _detail; }
            }
        }

        /// <summary>
        /// Tag 3 case, created only through NewTypeMismatchFault.
        /// </summary>
        [Serializable]
        public class TypeMismatchFault : ArtifactScanFault
        {
            internal readonly string _detail;

            internal TypeMismatchFault(string detail) : base(3)
            {
                _detail = detail;
            }

            public string detail
            {
                get { return _detail; }
            }
        }

        /// <summary>
        /// Tag 4 case, created only through NewMissingSymbolFault.
        /// </summary>
        [Serializable]
        public class MissingSymbolFault : ArtifactScanFault
        {
            internal readonly string _detail;

            internal MissingSymbolFault(string detail) : base(4)
            {
                _detail = detail;
            }

            public string detail
            {
                get { return _detail; }
            }
        }

        /// <summary>
        /// Tag 5 case, whose Code is "ARTIFACT_SCAN_XML_INVALID".
        /// </summary>
        [Serializable]
        public class XmlStructureFault : ArtifactScanFault
        {
            internal readonly string _detail;

            internal XmlStructureFault(string detail) : base(5)
            {
                _detail = detail;
            }

            public string detail
            {
                get { return _detail; }
            }
        }
    }
}
