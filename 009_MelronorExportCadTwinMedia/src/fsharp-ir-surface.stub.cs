/*
 * Defines three immutable record types and a shared hashing helper. The first is a timed chapter
 * with camera and subtitle values. The second is a package that bundles text, a duration and an
 * ordered chapter list. The third is an asset that holds two strings and a JSON object. Each
 * record takes all of its values in the constructor and exposes them read-only, and its equality,
 * hashing and, for the first two, ordering walk the fields one by one through the F# core
 * comparison primitives. RecordHashing.Mix folds per-field hashes into one value, and the
 * package's hashing and comparison pass their comparer down through the chapter list.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia
{
    /// <summary>
    /// Shared by all three records so their hashing and NaN-aware double equality follow one rule.
    /// </summary>
    internal static class RecordHashing
    {
        /// <summary>
        /// Combines a running accumulator with one field hash; the result depends on the order of
        /// calls, so swapping two fields changes the final hash.
        /// </summary>
        internal static int Mix(int acc, int hash)
        {
            // Example: Mix(0, 5) gives -1640531527 + 5 = -1640531522, and Mix(1, 0) adds 64 from
            // the left shift for -1640531463. Sums past the int range wrap in an unchecked
            // context, and acc >> 2 is an arithmetic shift, so a negative accumulator keeps its
            // sign.
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        /// <summary>
        /// A null string hashes to 0 so records with null text fields can still be hashed; the
        /// comparer given to GetHashCode is not used for strings.
        /// </summary>
        internal static int StringHash(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Plain == treats NaN as unequal to itself, so the extra check makes two NaN values equal
        /// and keeps Equals reflexive for records that hold NaN.
        /// </summary>
        internal static bool SameDouble(double a, double b)
        {
            return a == b || (double.IsNaN(a) && double.IsNaN(b));
        }
    }

    /// <summary>
    /// Equality and ordering are structural over all eight fields, so two separate instances with
    /// the same values are equal.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CinematicChapter : IEquatable<CinematicChapter>, IStructuralEquatable, IComparable<CinematicChapter>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string chapterId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double startSec;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double endSec;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double warpP;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<double> cameraEye;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<double> cameraTarget;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string subtitleKo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string subtitleEn;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ChapterId => chapterId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public double StartSec => startSec;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double EndSec => endSec;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double WarpP => warpP;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<double> CameraEye => cameraEye;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<double> CameraTarget => cameraTarget;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string SubtitleKo => subtitleKo;

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string SubtitleEn => subtitleEn;

        /// <summary>
        /// Stores every argument as given with no checks, so null strings or lists, or a start time
        /// after the end time, are all accepted.
        /// </summary>
        public CinematicChapter(string chapterId, double startSec, double endSec, double warpP, FSharpList<double> cameraEye, FSharpList<double> cameraTarget, string subtitleKo, string subtitleEn)
        {
            this.chapterId = chapterId;
            this.startSec = startSec;
            this.endSec = endSec;
            this.warpP = warpP;
            this.cameraEye = cameraEye;
            this.cameraTarget = cameraTarget;
            this.subtitleKo = subtitleKo;
            this.subtitleEn = subtitleEn;
        }

        /// <summary>
        /// Renders the record with F# structured formatting, listing field names and values; the
        /// format object is rebuilt on every call.
        /// </summary>
        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<CinematicChapter, string>, Unit, string, string, CinematicChapter>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CinematicChapter, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Uses the F# generic comparer; a null argument reaches the overload below and yields 1.
        /// </summary>
        public int CompareTo(CinematicChapter obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is another type; null passes the cast and
        /// yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((CinematicChapter)obj);
        }

        /// <summary>
        /// Ordering is lexicographic: fields are compared in declaration order and the first
        /// non-zero result is returned, so chapterId decides first and subtitleEn only breaks full
        /// ties.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (CinematicChapter)obj;
            // Any instance sorts after null.
            if (other == null)
            {
                return 1;
            }
            // Ordinal comparison sorts by UTF-16 code units rather than culture and puts a null id
            // before any non-null one; for example "B" sorts before "a".
            int result = string.CompareOrdinal(chapterId, other.chapterId);
            if (result != 0) return result;
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, startSec, other.startSec);
            if (result != 0) return result;
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, endSec, other.endSec);
            if (result != 0) return result;
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, warpP, other.warpP);
            if (result != 0) return result;
            // Camera lists compare element by element, and when one list is a prefix of the other,
            // the shorter list sorts first.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, cameraEye, other.cameraEye);
            if (result != 0) return result;
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, cameraTarget, other.cameraTarget);
            if (result != 0) return result;
            result = string.CompareOrdinal(subtitleKo, other.subtitleKo);
            if (result != 0) return result;
            return string.CompareOrdinal(subtitleEn, other.subtitleEn);
        }

        /// <summary>
        /// Mixes the fields in reverse declaration order, from subtitleEn to chapterId; each later
        /// Mix shifts the earlier contributions, so changing the field order changes every stored
        /// hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(subtitleEn));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(subtitleKo));
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, cameraTarget));
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, cameraEye));
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, warpP));
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, endSec));
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, startSec));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(chapterId));
            return hash;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so records that are equal under
        /// Equals(CinematicChapter) hash alike.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Used when a comparer is supplied. The doubles use plain == here, so unlike
        /// Equals(CinematicChapter), a NaN field makes two records unequal.
        /// </summary>
        public bool Equals(CinematicChapter obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // && stops at the first field that differs, so the string and double checks run before
            // the camera lists are walked.
            return string.Equals(chapterId, obj.chapterId)
                && startSec == obj.startSec
                && endSec == obj.endSec
                && warpP == obj.warpP
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, cameraEye, obj.cameraEye)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, cameraTarget, obj.cameraTarget)
                && string.Equals(subtitleKo, obj.subtitleKo)
                && string.Equals(subtitleEn, obj.subtitleEn);
        }

        /// <summary>
        /// Returns false for null and for any object that is not a CinematicChapter instead of
        /// throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as CinematicChapter;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Equality used through IEquatable and Equals(object); NaN doubles count as equal through
        /// SameDouble.
        /// </summary>
        public bool Equals(CinematicChapter obj)
        {
            if (obj == null)
            {
                return false;
            }
            // ER equality on the camera lists also treats NaN elements as equal, which matches how
            // the scalar doubles are handled above.
            return string.Equals(chapterId, obj.chapterId)
                && RecordHashing.SameDouble(startSec, obj.startSec)
                && RecordHashing.SameDouble(endSec, obj.endSec)
                && RecordHashing.SameDouble(warpP, obj.warpP)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(cameraEye, obj.cameraEye)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(cameraTarget, obj.cameraTarget)
                && string.Equals(subtitleKo, obj.subtitleKo)
                && string.Equals(subtitleEn, obj.subtitleEn);
        }

        /// <summary>
        /// Sealed, so every object.Equals call gets the same field-by-field rule; null and objects
        /// of other types give false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as CinematicChapter;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same structural pattern as CinematicChapter; because chapters are nested
    /// records, comparison and equality go on into the list's elements.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class UsdAndCinematicPackage : IEquatable<UsdAndCinematicPackage>, IStructuralEquatable, IComparable<UsdAndCinematicPackage>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string serviceId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string standard;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string usdaText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double durationSec;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<CinematicChapter> chapters;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ServiceId => serviceId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Standard => standard;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string UsdaText => usdaText;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double DurationSec => durationSec;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<CinematicChapter> Chapters => chapters;

        /// <summary>
        /// Stores all values unchecked; durationSec is not checked against the chapter end times.
        /// </summary>
        public UsdAndCinematicPackage(string serviceId, string standard, string usdaText, double durationSec, FSharpList<CinematicChapter> chapters)
        {
            this.serviceId = serviceId;
            this.standard = standard;
            this.usdaText = usdaText;
            this.durationSec = durationSec;
            this.chapters = chapters;
        }

        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<UsdAndCinematicPackage, string>, Unit, string, string, UsdAndCinematicPackage>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UsdAndCinematicPackage, string>>(format).Invoke(this);
        }

        public int CompareTo(UsdAndCinematicPackage obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((UsdAndCinematicPackage)obj);
        }

        /// <summary>
        /// Compares serviceId, standard, usdaText, durationSec and then chapters, returning the
        /// first non-zero result. The whole USD text is compared before the duration.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (UsdAndCinematicPackage)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(serviceId, other.serviceId);
            if (result != 0) return result;
            result = string.CompareOrdinal(standard, other.standard);
            if (result != 0) return result;
            result = string.CompareOrdinal(usdaText, other.usdaText);
            if (result != 0) return result;
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, durationSec, other.durationSec);
            if (result != 0) return result;
            // Chapter lists compare pairwise with the supplied comparer, and an empty list sorts
            // before any non-empty one.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, chapters, other.chapters);
        }

        /// <summary>
        /// Hashes chapters first and serviceId last, in the same reverse-order style as
        /// CinematicChapter.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Passes the same comparer into the list's structural hash, so the chapter
            // contributions follow the comparer's hashing.
            hash = RecordHashing.Mix(hash, chapters.GetHashCode(comp));
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, durationSec));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(usdaText));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(standard));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(serviceId));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the duration with ==, so a NaN duration makes two packages unequal here; the
        /// chapter list compares through its own Equals with the same comparer.
        /// </summary>
        public bool Equals(UsdAndCinematicPackage obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(serviceId, obj.serviceId)
                && string.Equals(standard, obj.standard)
                && string.Equals(usdaText, obj.usdaText)
                && durationSec == obj.durationSec
                && chapters.Equals((object)obj.chapters, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as UsdAndCinematicPackage;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// A NaN duration counts as equal through SameDouble, and the chapter lists compare through
        /// F# ER generic equality.
        /// </summary>
        public bool Equals(UsdAndCinematicPackage obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(serviceId, obj.serviceId)
                && string.Equals(standard, obj.standard)
                && string.Equals(usdaText, obj.usdaText)
                && RecordHashing.SameDouble(durationSec, obj.durationSec)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(chapters, obj.chapters);
        }

        /// <summary>
        /// Returns false for null and for objects of other types.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as UsdAndCinematicPackage;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Supports only equality and hashing, not ordering, so comparison-based sorting has no
    /// ordering to use for these instances.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ExternalLib3dGlbAsset : IEquatable<ExternalLib3dGlbAsset>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string assetTypeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string glbGzipBase64;
        /// <summary>
        /// Compared and hashed through F# generic equality and hashing; a JsonObject is not a
        /// structural F# type, so this goes to the object's own Equals and GetHashCode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal JsonObject metadataJson;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string AssetTypeId => assetTypeId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string GlbGzipBase64 => glbGzipBase64;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public JsonObject MetadataJson => metadataJson;

        public ExternalLib3dGlbAsset(string assetTypeId, string glbGzipBase64, JsonObject metadataJson)
        {
            this.assetTypeId = assetTypeId;
            this.glbGzipBase64 = glbGzipBase64;
            this.metadataJson = metadataJson;
        }

        /// <summary>
        /// Uses the same structured formatting as the other records, so the string fields and the
        /// JSON object appear in the output.
        /// </summary>
        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<ExternalLib3dGlbAsset, string>, Unit, string, string, ExternalLib3dGlbAsset>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ExternalLib3dGlbAsset, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Mixes the three fields in reverse order; a null metadata object counts as 0 in the
        /// generic hash before mixing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = RecordHashing.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, metadataJson));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(glbGzipBase64));
            hash = RecordHashing.Mix(hash, RecordHashing.StringHash(assetTypeId));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares both strings exactly and ordinally before looking at the JSON object, so a
        /// differing type id returns early.
        /// </summary>
        public bool Equals(ExternalLib3dGlbAsset obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(assetTypeId, obj.assetTypeId)
                && string.Equals(glbGzipBase64, obj.glbGzipBase64)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, metadataJson, obj.metadataJson);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as ExternalLib3dGlbAsset;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Makes the same checks through ER equality; since no doubles are involved, this matches
        /// the comparer-based overload on these fields.
        /// </summary>
        public bool Equals(ExternalLib3dGlbAsset obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(assetTypeId, obj.assetTypeId)
                && string.Equals(glbGzipBase64, obj.glbGzipBase64)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(metadataJson, obj.metadataJson);
        }

        /// <summary>
        /// Returns false for null and for objects of other types, delegating the rest to the typed
        /// Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as ExternalLib3dGlbAsset;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
