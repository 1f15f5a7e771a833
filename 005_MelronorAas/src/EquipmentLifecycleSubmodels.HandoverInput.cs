using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    /// <summary>
    /// Rest of HandoverDocumentInput.CompareTo after DocumentId: a positive DomainId order is
    /// returned as is, an equal one goes on field by field in record order.
    /// </summary>
    internal static int cwg(HandoverDocumentInput @this, HandoverDocumentInput obj, int domainOrder, Unit unitVar)
    {
        if (domainOrder != 0) return domainOrder;
        return @this.CompareTo(obj, LanguagePrimitives.GenericComparer, 2);
    }

    public sealed partial class HandoverDocumentInput
    {
        private object[] fieldsFrom(int start)
        {
            var all = new object[]
            {
                documentIdField, domainIdField, isPrimaryField, classIdField, classNameEnField, classNameKoField,
                classificationSystemField, versionField, languagesField, titleEnField, titleKoField, subTitleEnField,
                subTitleKoField, descriptionEnField, descriptionKoField, keywordsEnField, keywordsKoField,
                statusSetDateField, statusValueField, organizationShortNameField, organizationOfficialNameField,
                fileNameField, contentTypeField, bytesField,
            };
            return all[start..];
        }

        internal int CompareTo(HandoverDocumentInput obj, IComparer comp, int start)
        {
            object[] a = fieldsFrom(start), b = obj.fieldsFrom(start);
            for (int i = 0; i < a.Length; i++)
            {
                int c = a[i] is string sa
                    ? string.CompareOrdinal(sa, (string)b[i])
                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a[i], b[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var o = (HandoverDocumentInput)obj;
            if (o == null) return 1;
            return CompareTo(o, comp, 0);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            foreach (object f in fieldsFrom(0))
            {
                num = -1640531527 + ((f == null ? 0 : LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, f)) + ((num << 6) + (num >> 2)));
            }
            return num;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is not HandoverDocumentInput o) return false;
            object[] a = fieldsFrom(0), b = o.fieldsFrom(0);
            for (int i = 0; i < a.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, a[i], b[i])) return false;
            }
            return true;
        }

        public bool Equals(HandoverDocumentInput obj) => obj != null && Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => obj is HandoverDocumentInput o && Equals(o);
    }
}
