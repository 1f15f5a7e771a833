/*
 * Provides ordering, equality and hashing for ArcI3Receipt and ArcI3FileAudit values, plus a
 * prebuilt list of address regexes. Each comparer walks fields in a fixed order and returns the
 * first nonzero result. Strings are compared by ordinal order, and F# lists are compared
 * structurally through an IComparer. CompareReceipts checks the scalar fields and then hands the
 * list fields to CompareReceiptLists, while CompareReceiptToObject takes the same path with a
 * comparer supplied by the caller. ReceiptsEqual and GetReceiptHashCode read the same eight
 * receipt fields, so receipts that are equal get equal hashes when comp's hashing agrees with its
 * equality.
 */
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Melronor.Export.HmiScada;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AlarmExport
{
    internal static class ReceiptComparers
    {
        /// <summary>
        /// Filled once by the static constructor and never reassigned, so every caller shares the
        /// same compiled Regex instances.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<Regex> AddressPatterns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int SharedCounter;

        /// <summary>
        /// Cons prepends, so the list ends up in reverse order of construction: the "%Q" pattern is
        /// at the head and the ":O" pattern is last.
        /// </summary>
        static ReceiptComparers()
        {
            const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Compiled;
            FSharpList<Regex> patterns = FSharpList<Regex>.Empty;
            // This pattern alone omits IgnoreCase, so it matches only an uppercase "O" after the
            // colon, followed by '.', '[' or the end of the string.
            patterns = FSharpList<Regex>.Cons(new Regex(":O(\\.|\\[|$)", RegexOptions.Compiled), patterns);
            patterns = FSharpList<Regex>.Cons(new Regex("(^|\\])Local:[0-9]+:O(\\.|\\[|$)", options), patterns);
            // Matches a Y followed by hex digits at the end of the string, optionally prefixed by
            // K1 to K8 and suffixed by a dot and more hex digits. For example, "K2Y1F.3" and
            // "Rack:Y20" both match.
            patterns = FSharpList<Regex>.Cons(new Regex("(^|:|\\])(K[1-8])?Y[0-9A-F]+(\\.[0-9A-F]+)?$", options), patterns);
            // Matches at the start or after ':' or ']', for example "QW12", "PQB3" or "Q7", and
            // must reach the end of the string.
            patterns = FSharpList<Regex>.Cons(new Regex("(^|:|\\])P?Q[BWDL]?[0-9]+$", options), patterns);
            patterns = FSharpList<Regex>.Cons(new Regex("(^|:|\\])P?Q[0-9]+\\.[0-9]+$", options), patterns);
            // Has no end anchor, so any text after "%Q", such as "%QX0.1", still matches.
            patterns = FSharpList<Regex>.Cons(new Regex("(^|:|\\])%Q", options), patterns);
            AddressPatterns = patterns;
        }

        /// <summary>
        /// A positive n is returned at once. Zero or a negative n falls through to compare name,
        /// tag count, writable count and read-only count in that order. The Unit argument is
        /// ignored.
        /// </summary>
        internal static int CompareFileAudits(ArcI3FileAudit @this, ArcI3FileAudit obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int num = string.CompareOrdinal(@this.AuditFileName, obj.AuditFileName);
            if (num != 0)
            {
                return num;
            }

            num = @this.AuditTagCount.CompareTo(obj.AuditTagCount);
            if (num != 0)
            {
                return num;
            }

            num = @this.AuditWritableCount.CompareTo(obj.AuditWritableCount);
            if (num != 0)
            {
                return num;
            }

            return @this.AuditReadOnlyCount.CompareTo(obj.AuditReadOnlyCount);
        }

        /// <summary>
        /// Uses the same field order and the same handling of n as CompareFileAudits.
        /// </summary>
        internal static int CompareFileAuditsReordered(ArcI3FileAudit @this, ArcI3FileAudit objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int num = string.CompareOrdinal(@this.AuditFileName, objTemp.AuditFileName);
            if (num != 0)
            {
                return num;
            }

            num = @this.AuditTagCount.CompareTo(objTemp.AuditTagCount);
            if (num != 0)
            {
                return num;
            }

            num = @this.AuditWritableCount.CompareTo(objTemp.AuditWritableCount);
            if (num != 0)
            {
                return num;
            }

            return @this.AuditReadOnlyCount.CompareTo(objTemp.AuditReadOnlyCount);
        }

        /// <summary>
        /// LanguagePrimitives.GenericComparer compares the F# lists structurally, element by
        /// element. The first unequal element decides, and a shorter list that is a prefix of a
        /// longer one sorts first.
        /// </summary>
        internal static int CompareReceiptLists(ArcI3Receipt @this, ArcI3Receipt obj, Unit unitVar)
        {
            IComparer comparer = LanguagePrimitives.GenericComparer;
            int num = @this.ReceiptWritableCommandMailboxTagList.CompareTo((object)obj.ReceiptWritableCommandMailboxTagList, comparer);
            if (num != 0)
            {
                return num;
            }

            num = @this.ReceiptReadOnlyStatusAndLampTagList.CompareTo((object)obj.ReceiptReadOnlyStatusAndLampTagList, comparer);
            if (num != 0)
            {
                return num;
            }

            num = @this.ReceiptFilesAuditedList.CompareTo((object)obj.ReceiptFilesAuditedList, comparer);
            if (num != 0)
            {
                return num;
            }

            return @this.ReceiptViolationList.CompareTo((object)obj.ReceiptViolationList, comparer);
        }

        /// <summary>
        /// Orders by schema, invariant, total tag count and direct output write count, then falls
        /// back to the four lists. Callers pass null for the ignored Unit argument.
        /// </summary>
        internal static int CompareReceipts(ArcI3Receipt @this, ArcI3Receipt obj, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.ReceiptSchema, obj.ReceiptSchema);
            if (num != 0)
            {
                return num;
            }

            num = string.CompareOrdinal(@this.ReceiptInvariant, obj.ReceiptInvariant);
            if (num != 0)
            {
                return num;
            }

            num = @this.ReceiptTotalTags.CompareTo(obj.ReceiptTotalTags);
            if (num != 0)
            {
                return num;
            }

            num = @this.ReceiptDirectPhysicalOutputWriteTagCount.CompareTo(obj.ReceiptDirectPhysicalOutputWriteTagCount);
            if (num != 0)
            {
                return num;
            }

            return CompareReceiptLists(@this, obj, null);
        }

        /// <summary>
        /// Same list order as CompareReceiptLists but with the caller's comparer. A positive n
        /// carried in from the scalar comparison is returned without looking at the lists.
        /// </summary>
        internal static int CompareReceiptListsWith(IComparer comp, ArcI3Receipt @this, ArcI3Receipt objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int num = @this.ReceiptWritableCommandMailboxTagList.CompareTo((object)objTemp.ReceiptWritableCommandMailboxTagList, comp);
            if (num != 0)
            {
                return num;
            }

            num = @this.ReceiptReadOnlyStatusAndLampTagList.CompareTo((object)objTemp.ReceiptReadOnlyStatusAndLampTagList, comp);
            if (num != 0)
            {
                return num;
            }

            num = @this.ReceiptFilesAuditedList.CompareTo((object)objTemp.ReceiptFilesAuditedList, comp);
            if (num != 0)
            {
                return num;
            }

            return @this.ReceiptViolationList.CompareTo((object)objTemp.ReceiptViolationList, comp);
        }

        /// <summary>
        /// obj is only checked for null here. All fields are read from objTemp, so the caller must
        /// pass the same receipt in both parameters.
        /// </summary>
        internal static int CompareReceiptToObject(IComparer comp, ArcI3Receipt @this, object obj, ArcI3Receipt objTemp, Unit unitVar)
        {
            if ((ArcI3Receipt)obj != null)
            {
                int num = string.CompareOrdinal(@this.ReceiptSchema, objTemp.ReceiptSchema);
                if (num != 0)
                {
                    return num;
                }

                num = string.CompareOrdinal(@this.ReceiptInvariant, objTemp.ReceiptInvariant);
                if (num != 0)
                {
                    return num;
                }

                num = @this.ReceiptTotalTags.CompareTo(objTemp.ReceiptTotalTags);
                if (num != 0)
                {
                    return num;
                }

                num = @this.ReceiptDirectPhysicalOutputWriteTagCount.CompareTo(objTemp.ReceiptDirectPhysicalOutputWriteTagCount);
                // Only a negative result returns here. A positive one travels in as n and
                // CompareReceiptListsWith returns it unchanged, while zero lets the list
                // comparison run.
                if (num < 0)
                {
                    return num;
                }

                return CompareReceiptListsWith(comp, @this, objTemp, num, null);
            }

            // A null obj sorts before any receipt, so this receipt compares as greater.
            return 1;
        }

        /// <summary>
        /// Folds the fields in reverse declaration order, starting from the violation list and
        /// ending with the schema. Each step adds the field hash, num shifted left by 6 and num
        /// shifted right by 2, and the constant. In C#'s default unchecked context the sums wrap on
        /// overflow. For example, the first step has num = 0, so it yields the constant plus the
        /// violation list's hash.
        /// </summary>
        internal static int GetReceiptHashCode(IEqualityComparer comp, ArcI3Receipt @this, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + (@this.ReceiptViolationList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ReceiptFilesAuditedList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ReceiptReadOnlyStatusAndLampTagList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ReceiptWritableCommandMailboxTagList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ReceiptDirectPhysicalOutputWriteTagCount + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ReceiptTotalTags + ((num << 6) + (num >> 2)));

            string invariant = @this.ReceiptInvariant;
            // A null string contributes 0 rather than throwing.
            int invariantHash = invariant == null ? 0 : invariant.GetHashCode();
            num = -1640531527 + (invariantHash + ((num << 6) + (num >> 2)));

            string schema = @this.ReceiptSchema;
            int schemaHash = schema == null ? 0 : schema.GetHashCode();
            num = -1640531527 + (schemaHash + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// The static string.Equals is ordinal and treats two nulls as equal. The lists use comp,
        /// and checking stops at the first mismatch in the same field order as CompareReceipts.
        /// </summary>
        internal static bool ReceiptsEqual(ArcI3Receipt @this, ArcI3Receipt obj, IEqualityComparer comp, Unit unitVar)
        {
            if (string.Equals(@this.ReceiptSchema, obj.ReceiptSchema))
            {
                if (string.Equals(@this.ReceiptInvariant, obj.ReceiptInvariant))
                {
                    if (@this.ReceiptTotalTags == obj.ReceiptTotalTags && @this.ReceiptDirectPhysicalOutputWriteTagCount == obj.ReceiptDirectPhysicalOutputWriteTagCount)
                    {
                        if (@this.ReceiptWritableCommandMailboxTagList.Equals((object)obj.ReceiptWritableCommandMailboxTagList, comp))
                        {
                            if (@this.ReceiptReadOnlyStatusAndLampTagList.Equals((object)obj.ReceiptReadOnlyStatusAndLampTagList, comp))
                            {
                                return @this.ReceiptFilesAuditedList.Equals((object)obj.ReceiptFilesAuditedList, comp) && @this.ReceiptViolationList.Equals((object)obj.ReceiptViolationList, comp);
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
    }
}
