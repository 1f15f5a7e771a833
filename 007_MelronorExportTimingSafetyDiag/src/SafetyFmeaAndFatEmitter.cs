/*
 * Orders, compares and hashes hazard records, classifies a test's verification evidence, and
 * appends hazards whose ids come from a hash of their content. The two comparers walk the work-id
 * list, device, failure mode, construct and mitigation text in that order, then hand ties to a
 * rating helper for severity, occurrence, detection and acceptance criterion. evidenceFor reads
 * the "verificationEvidence" array from the options, splits it with EvidenceFilter, and reduces
 * the matching part to one status string. MatchesEvidence and the Contains helpers do the
 * list-membership checks on work ids. AddHazard writes into a list the caller owns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class SafetyFmeaAndFatEmitter
    {
        /// <summary>
        /// Tie-break for CompareHazards. n is the mitigation-text result, and the caller has
        /// already returned when it was negative, so here n is zero or positive. A positive n is
        /// returned unchanged; at zero the ratings decide.
        /// </summary>
        internal static int CompareRatingsFrom(SafetyFmeaAndFatEmitter.Hazard @this, SafetyFmeaAndFatEmitter.Hazard obj, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0) {
                return n;
            }
            var t1 = @this.severityRating;
            var t2 = obj.severityRating;
            int b;
            // Yields -1, 0 or 1 and cannot overflow the way t1 - t2 could; for example, severity 5
            // against 3 gives 1 - 0 = 1.
            b = (t1 > t2 ? 1 : 0) - (t1 < t2 ? 1 : 0);
            if (b < 0) {
                return b;
            }
            if (b > 0) {
                return b;
            }
            var t4 = @this.occurrenceRating;
            var t5 = obj.occurrenceRating;
            int c;
            c = (t4 > t5 ? 1 : 0) - (t4 < t5 ? 1 : 0);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            var t7 = @this.detectionRating;
            var t8 = obj.detectionRating;
            int d;
            d = (t7 > t8 ? 1 : 0) - (t7 < t8 ? 1 : 0);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            // Last key, compared by char code, so "B" sorts before "a".
            return string.CompareOrdinal(@this.acceptanceCriterion, obj.acceptanceCriterion);
        }

        /// <summary>
        /// hazardId is not among the keys, so two hazards that differ only in id compare as 0.
        /// </summary>
        internal static int CompareHazards(SafetyFmeaAndFatEmitter.Hazard @this, SafetyFmeaAndFatEmitter.Hazard obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            IComparer a;
            // F#'s generic comparer orders the work-id lists structurally, element by element.
            a = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            var t1 = @this.workIdList;
            var t2 = obj.workIdList;
            int b;
            b = t1.CompareTo(t2, a);
            if (b < 0) {
                return b;
            }
            if (b > 0) {
                return b;
            }
            int c;
            c = string.CompareOrdinal(@this.deviceName, obj.deviceName);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            int d;
            d = string.CompareOrdinal(@this.failureMode, obj.failureMode);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            int e;
            e = string.CompareOrdinal(@this.constructName, obj.constructName);
            if (e < 0) {
                return e;
            }
            if (e > 0) {
                return e;
            }
            int f;
            f = string.CompareOrdinal(@this.mitigationText, obj.mitigationText);
            if (f < 0) {
                return f;
            }
            // By this point f is zero or positive, and the helper returns a positive f unchanged.
            return CompareRatingsFrom(@this, obj, f, null);
        }

        /// <summary>
        /// Same rating tie-break as CompareRatingsFrom, used by CompareHazardsWith.
        /// </summary>
        internal static int CompareRatingValues(SafetyFmeaAndFatEmitter.Hazard @this, SafetyFmeaAndFatEmitter.Hazard objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0) {
                return n;
            }
            var t1 = @this.severityRating;
            var t2 = objTemp.severityRating;
            int a;
            a = (t1 > t2 ? 1 : 0) - (t1 < t2 ? 1 : 0);
            if (a < 0) {
                return a;
            }
            if (a > 0) {
                return a;
            }
            var t4 = @this.occurrenceRating;
            var t5 = objTemp.occurrenceRating;
            int b;
            b = (t4 > t5 ? 1 : 0) - (t4 < t5 ? 1 : 0);
            if (b < 0) {
                return b;
            }
            if (b > 0) {
                return b;
            }
            var t7 = @this.detectionRating;
            var t8 = objTemp.detectionRating;
            int c;
            c = (t7 > t8 ? 1 : 0) - (t7 < t8 ? 1 : 0);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            return string.CompareOrdinal(@this.acceptanceCriterion, objTemp.acceptanceCriterion);
        }

        /// <summary>
        /// Same key order as CompareHazards, but the supplied comparer is applied only to the
        /// work-id list. Every string key is still compared ordinally.
        /// </summary>
        internal static int CompareHazardsWith(IComparer comp, SafetyFmeaAndFatEmitter.Hazard @this, SafetyFmeaAndFatEmitter.Hazard objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            var t1 = @this.workIdList;
            var t2 = objTemp.workIdList;
            int a;
            a = t1.CompareTo(t2, comp);
            if (a < 0) {
                return a;
            }
            if (a > 0) {
                return a;
            }
            int b;
            b = string.CompareOrdinal(@this.deviceName, objTemp.deviceName);
            if (b < 0) {
                return b;
            }
            if (b > 0) {
                return b;
            }
            int c;
            c = string.CompareOrdinal(@this.failureMode, objTemp.failureMode);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            int d;
            d = string.CompareOrdinal(@this.constructName, objTemp.constructName);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            int e;
            e = string.CompareOrdinal(@this.mitigationText, objTemp.mitigationText);
            if (e < 0) {
                return e;
            }
            return CompareRatingValues(@this, objTemp, e, null);
        }

        /// <summary>
        /// Folds ten fields, from acceptanceCriterion back to hazardId, into one value; each step
        /// computes constant + field + (a &lt;&lt; 6) + (a &gt;&gt; 2). A null string field
        /// contributes 0.
        /// </summary>
        internal static int ComputeHazardHash(IEqualityComparer comp, SafetyFmeaAndFatEmitter.Hazard @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            int a;
            a = 0;
            var t1 = a;
            var t2 = @this.acceptanceCriterion;
            int b;
            b = t2 == null ? 0 : t2.GetHashCode();
            // First step: a starts at 0, so a null acceptanceCriterion leaves a = -1640531527.
            a = -1640531527 + (b + ((t1 << 6) + (t1 >> 2)));
            var t3 = a;
            int c;
            c = @this.detectionRating;
            a = -1640531527 + (c + ((t3 << 6) + (t3 >> 2)));
            var t4 = a;
            int d;
            d = @this.occurrenceRating;
            a = -1640531527 + (d + ((t4 << 6) + (t4 >> 2)));
            var t5 = a;
            int e;
            e = @this.severityRating;
            a = -1640531527 + (e + ((t5 << 6) + (t5 >> 2)));
            var t6 = a;
            var t7 = @this.mitigationText;
            int f;
            f = t7 == null ? 0 : t7.GetHashCode();
            a = -1640531527 + (f + ((t6 << 6) + (t6 >> 2)));
            var t8 = a;
            var t9 = @this.constructName;
            int g;
            g = t9 == null ? 0 : t9.GetHashCode();
            a = -1640531527 + (g + ((t8 << 6) + (t8 >> 2)));
            var t10 = a;
            var t11 = @this.failureMode;
            int h;
            h = t11 == null ? 0 : t11.GetHashCode();
            a = -1640531527 + (h + ((t10 << 6) + (t10 >> 2)));
            var t12 = a;
            var t13 = @this.deviceName;
            int i;
            i = t13 == null ? 0 : t13.GetHashCode();
            a = -1640531527 + (i + ((t12 << 6) + (t12 >> 2)));
            var t14 = a;
            var t15 = @this.workIdList;
            int j;
            // Only the list is hashed through comp. The strings use their own GetHashCode, which
            // .NET randomizes per process, so these hashes do not carry across runs.
            j = t15.GetHashCode(comp);
            a = -1640531527 + (j + ((t14 << 6) + (t14 >> 2)));
            var t16 = a;
            var t17 = @this.hazardId;
            int k;
            k = t17 == null ? 0 : t17.GetHashCode();
            // hazardId is included here, although HazardsEqual and both comparers leave it out.
            a = -1640531527 + (k + ((t16 << 6) + (t16 >> 2)));
            return a;
        }

        /// <summary>
        /// Equality over the same keys as the comparers, without hazardId; comp is used only for
        /// the work-id list.
        /// </summary>
        internal static bool HazardsEqual(SafetyFmeaAndFatEmitter.Hazard @this, SafetyFmeaAndFatEmitter.Hazard obj, IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            var t1 = @this.workIdList;
            var t2 = obj.workIdList;
            return t1.Equals(t2, comp) && (string.Equals(@this.deviceName, obj.deviceName) && (string.Equals(@this.failureMode, obj.failureMode) && (string.Equals(@this.constructName, obj.constructName) && (string.Equals(@this.mitigationText, obj.mitigationText) && (@this.severityRating == obj.severityRating && (@this.occurrenceRating == obj.occurrenceRating && (@this.detectionRating == obj.detectionRating && string.Equals(@this.acceptanceCriterion, obj.acceptanceCriterion))))))));
        }

        /// <summary>
        /// Unlike HazardsEqual, this also requires equal hazardIds and uses F#'s generic structural
        /// equality for the list.
        /// </summary>
        internal static bool HazardsEqualGeneric(SafetyFmeaAndFatEmitter.Hazard @this, SafetyFmeaAndFatEmitter.Hazard obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            return string.Equals(@this.hazardId, obj.hazardId) && (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.workIdList, obj.workIdList) && (string.Equals(@this.deviceName, obj.deviceName) && (string.Equals(@this.failureMode, obj.failureMode) && (string.Equals(@this.constructName, obj.constructName) && (string.Equals(@this.mitigationText, obj.mitigationText) && (@this.severityRating == obj.severityRating && (@this.occurrenceRating == obj.occurrenceRating && (@this.detectionRating == obj.detectionRating && string.Equals(@this.acceptanceCriterion, obj.acceptanceCriterion)))))))));
        }

        /// <summary>
        /// Linear membership test over an F# list; e is carried through each step but never read.
        /// </summary>
        internal static bool ContainsWorkId<a>(string evWorkId, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            while (true) {
                // A null tail marks the empty list, so an empty list returns false.
                if (xs1.TailOrNull == null) {
                    return false;
                }
                Microsoft.FSharp.Collections.FSharpList<string> t1;
                t1 = xs1;
                var t2 = t1.TailOrNull;
                var t3 = t1;
                var t4 = t3.HeadOrDefault;
                // Static string.Equals is ordinal and case-sensitive, and two nulls count as
                // equal.
                if (string.Equals(evWorkId, t4)) {
                    return true;
                }
                var tup1 = evWorkId;
                var tup2 = e;
                var tup3 = t2;
                // Moves to the tail and loops instead of recursing.
                xs1 = tup3;
                e = tup2;
                evWorkId = tup1;
            }
        }

        /// <summary>
        /// Evidence matches when its work id is in workIds, or when a non-blank project name makes
        /// WorkIdMatcher accept some entry. When workIds is empty, it matches if the evidence work
        /// id is "" or equals the device name: with device "PLC1", evidence "PLC1" matches.
        /// </summary>
        internal static bool MatchesEvidence(string projectName, Microsoft.FSharp.Collections.FSharpList<string> workIds, string device, string evWorkId)
        {
            if (ContainsWorkId(evWorkId, evWorkId, workIds)) {
                return true;
            }
            if (string.IsNullOrWhiteSpace(projectName) || !Microsoft.FSharp.Collections.ListModule.Exists(new SafetyFmeaAndFatEmitter.WorkIdMatcher(projectName, evWorkId), workIds)) {
                // With a non-empty list and no match there is no device fallback, so the result is
                // false.
                if (workIds.TailOrNull == null) {
                    // A null evWorkId is not equal to "" and falls through to the device check.
                    if (string.Equals(evWorkId, "")) {
                        return true;
                    }
                    return string.Equals(evWorkId, device);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same ordinal list-membership walk as ContainsWorkId, keyed by method name.
        /// </summary>
        internal static bool ContainsMethod<a>(string methodName, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            while (true) {
                if (xs1.TailOrNull == null) {
                    return false;
                }
                Microsoft.FSharp.Collections.FSharpList<string> t1;
                t1 = xs1;
                var t2 = t1.TailOrNull;
                var t3 = t1;
                var t4 = t3.HeadOrDefault;
                if (string.Equals(methodName, t4)) {
                    return true;
                }
                var tup1 = methodName;
                var tup2 = e;
                var tup3 = t2;
                xs1 = tup3;
                e = tup2;
                methodName = tup1;
            }
        }

        /// <summary>
        /// Same ordinal list-membership walk as ContainsWorkId, keyed by an arbitrary value.
        /// </summary>
        internal static bool ContainsValue<a>(string value, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            while (true) {
                if (xs1.TailOrNull == null) {
                    return false;
                }
                Microsoft.FSharp.Collections.FSharpList<string> t1;
                t1 = xs1;
                var t2 = t1.TailOrNull;
                var t3 = t1;
                var t4 = t3.HeadOrDefault;
                if (string.Equals(value, t4)) {
                    return true;
                }
                var tup1 = value;
                var tup2 = e;
                var tup3 = t2;
                xs1 = tup3;
                e = tup2;
                value = tup1;
            }
        }

        /// <summary>
        /// Returns the status, the matching evidence objects, and the count of evidence items the
        /// filter rejected.
        /// </summary>
        internal static Tuple<string, Microsoft.FSharp.Collections.FSharpList<JsonObject>, int> evidenceFor(string projectName, JsonObject options, Microsoft.FSharp.Collections.FSharpList<string> workIds, string device, string testId)
        {
            var t1 = Melronor.Export.Abstractions.ReportHelpers.sourceHash(options);
            var t2 = Melronor.Export.Abstractions.ReportHelpers.sourceSha(options);
            // AsObject throws if an array element is not a JSON object.
            var t3 = Microsoft.FSharp.Collections.ListModule.OfSeq(System.Linq.Enumerable.Select(Melronor.Export.Abstractions.ReportHelpers.getArray(options, "verificationEvidence"), e => e.AsObject()));
            // Item1 holds the items EvidenceFilter accepts and Item2 the rest; the filter also
            // receives the source hash and sha taken from options.
            var t4 = Microsoft.FSharp.Collections.ListModule.Partition(new SafetyFmeaAndFatEmitter.EvidenceFilter(projectName, options, workIds, device, testId, t1, t2), t3);
            var t5 = t4.Item2;
            var t6 = t4.Item1;
            string t7;
            // A failing item outranks passing ones. With no matching items the status is NOT_RUN,
            // and otherwise REPORTED_PASS.
            if (Microsoft.FSharp.Collections.ListModule.Exists(SafetyFmeaAndFatEmitter.FailStatusPredicate.any, t6)) {
                t7 = "REPORTED_FAIL";
            } else if (t6.TailOrNull == null) {
                t7 = "NOT_RUN";
            } else {
                t7 = "REPORTED_PASS";
            }
            return new Tuple<string, Microsoft.FSharp.Collections.FSharpList<JsonObject>, int>(t7, t6, t5.Length);
        }

        /// <summary>
        /// ids is stored on the hazard, while idBasisOwners only feeds the hashed id basis.
        /// </summary>
        internal static void AddHazard(List<SafetyFmeaAndFatEmitter.Hazard> hazards, Microsoft.FSharp.Collections.FSharpList<string> idBasisOwners, Microsoft.FSharp.Collections.FSharpList<string> ids, string device, string failure, string construct, string mitigation, int severity, int occurrence, int detection, string acceptance)
        {
            // The basis is construct, device, then the owners. Construct "C", device "D" and
            // owners ["P", "W1"] join to "C|D|P|W1".
            var xs = Microsoft.FSharp.Collections.FSharpList<string>.Cons(construct, Microsoft.FSharp.Collections.FSharpList<string>.Cons(device, idBasisOwners));
            var inputString = Microsoft.FSharp.Core.StringModule.Concat("|", xs);
            var t1 = hazards;
            // The id is "FMEA-" plus the first 12 lower-case hex characters, or 48 bits, of the
            // SHA-256 of the basis. Failure, mitigation and the ratings do not enter it, so
            // hazards sharing construct, device and owners get the same id.
            var t2 = new SafetyFmeaAndFatEmitter.Hazard("FMEA-" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Melronor.Export.Abstractions.EngineeringCommon.utf8.GetBytes(inputString))).ToLowerInvariant().Substring(0, 12), ids, device, failure, construct, mitigation, severity, occurrence, detection, acceptance);
            t1.Add(t2);
        }
    }
}
