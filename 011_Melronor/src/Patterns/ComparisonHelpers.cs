using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse;

namespace Patterns
{
    /// <summary>
    /// Field-by-field equality and hashing that the PlcReverse records hand on to.
    /// </summary>
    internal static partial class ComparisonHelpers
    {
        /// <summary>
        /// Hash over every field of the parse result, last field first. The two dictionaries
        /// hash by reference, as F# does for a Dictionary.
        /// </summary>
        internal static int GetPlcParseResultHash(IEqualityComparer comp, LsplcParseResult r, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + ((r.AnnotationMap == null ? 0 : r.AnnotationMap.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (r.UndeterminedCount + ((num << 6) + (num >> 2)));
            num = -1640531527 + (r.ErrorList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((r.FbTypeMap == null ? 0 : r.FbTypeMap.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (r.RungList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (r.GlobalTagList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (r.PouList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((r.PanelNameText == null ? 0 : r.PanelNameText.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((r.VendorName == null ? 0 : r.VendorName.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>The fields after vendor and panel name, under comp.</summary>
        internal static bool PlcParseResultEqualsWithComparer(LsplcParseResult a, LsplcParseResult b, IEqualityComparer comp, Unit unitVar)
        {
            return a.PouList.Equals((object)b.PouList, comp)
                && a.GlobalTagList.Equals((object)b.GlobalTagList, comp)
                && a.RungList.Equals((object)b.RungList, comp)
                && ReferenceEquals(a.FbTypeMap, b.FbTypeMap)
                && a.ErrorList.Equals((object)b.ErrorList, comp)
                && a.UndeterminedCount == b.UndeterminedCount
                && ReferenceEquals(a.AnnotationMap, b.AnnotationMap);
        }

        /// <summary>Every field; a null b is equal only to a null a.</summary>
        internal static bool PlcParseResultEquals(LsplcParseResult a, LsplcParseResult b, Unit unitVar)
        {
            if (b == null)
                return a == null;
            return string.Equals(a.VendorName, b.VendorName)
                && string.Equals(a.PanelNameText, b.PanelNameText)
                && PlcParseResultEqualsWithComparer(a, b, LanguagePrimitives.GenericEqualityERComparer, null);
        }
    }
}
