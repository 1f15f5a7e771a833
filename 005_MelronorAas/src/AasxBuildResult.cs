/*
 * Holds the result of one AASX build as an F# record: the package bytes, hex digest strings,
 * project identity fields, several JSON texts, and the parsed shell and submodel documents. The
 * constructor stores each of its twenty-one arguments unchanged in a matching internal field, and
 * read-only properties hand those fields back. Equality and hashing are structural over every
 * field, so two results built separately from the same data compare equal. Two equality paths
 * exist: one takes an IEqualityComparer for IStructuralEquatable callers, and one uses F#'s
 * default generic equality for IEquatable and object callers. No call order is needed, because
 * hashing and equality read the fields at the moment they are called.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// ------- AASX build output -------
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AasxBuildResult : IEquatable<AasxBuildResult>, IStructuralEquatable
    {
        /// <summary>
        /// The constructor stores the caller's array reference as given. Later writes to that array
        /// therefore show up in AasxBytes, in equality and in the hash code.
        /// </summary>
        internal byte[] AasxFileBytes;
        internal string AasxFileSha256Hex;
        internal string SourceFileSha256Hex;
        internal string CanonicalDs2HashHex;
        internal string TwinBindingHashHex;
        internal string SealHashHex;
        internal string ProjectTitle;
        internal string ProjectId;
        internal string LangVersion;
        internal string TargetProfileName;
        /// <summary>
        /// This is an F# immutable list of per-entry digests, so it is compared and hashed element
        /// by element rather than by reference.
        /// </summary>
        internal FSharpList<AasxEntryDigest> EntryDigestList;
        internal string EnvV3Text;
        internal string SealedSdfText;
        internal string ExecPlanV2Text;
        internal string PlcSymbolsText;
        internal string IoBindingText;
        internal string HmiTagsText;
        internal string TwinBindingText;
        internal AasShellDoc PrimaryShellDoc;
        internal FSharpList<AasShellDoc> ChildShellDocs;
        internal FSharpList<AasSubmodelDoc> SubmodelDocs;

        /// <summary>
        /// No argument is checked, so nulls pass straight into the fields.
        /// </summary>
        public AasxBuildResult(
            byte[] aasxBytes,
            string aasxSha256,
            string sourceSha256,
            string canonicalDs2Sha256,
            string twinBindingSha256,
            string sealDigest,
            string projectName,
            string projectUid,
            string languageVersion,
            string targetProfile,
            FSharpList<AasxEntryDigest> entries,
            string environmentV3Json,
            string sealedSdfJson,
            string execPlanV2Json,
            string plcSymbolsJson,
            string ioBindingJson,
            string hmiTagsJson,
            string twinBindingJson,
            AasShellDoc primaryShell,
            FSharpList<AasShellDoc> childShells,
            FSharpList<AasSubmodelDoc> submodels)
        {
            AasxFileBytes = aasxBytes;
            AasxFileSha256Hex = aasxSha256;
            SourceFileSha256Hex = sourceSha256;
            CanonicalDs2HashHex = canonicalDs2Sha256;
            TwinBindingHashHex = twinBindingSha256;
            SealHashHex = sealDigest;
            ProjectTitle = projectName;
            ProjectId = projectUid;
            LangVersion = languageVersion;
            TargetProfileName = targetProfile;
            EntryDigestList = entries;
            EnvV3Text = environmentV3Json;
            SealedSdfText = sealedSdfJson;
            ExecPlanV2Text = execPlanV2Json;
            PlcSymbolsText = plcSymbolsJson;
            IoBindingText = ioBindingJson;
            HmiTagsText = hmiTagsJson;
            TwinBindingText = twinBindingJson;
            PrimaryShellDoc = primaryShell;
            ChildShellDocs = childShells;
            SubmodelDocs = submodels;
        }

        /// <summary>
        /// Each property returns its field directly; AasxBytes hands out the same array the record
        /// holds, not a copy.
        /// </summary>
        public byte[] AasxBytes => AasxFileBytes;
        public string AasxSha256 => AasxFileSha256Hex;
        public string SourceSha256 => SourceFileSha256Hex;
        public string CanonicalDs2Sha256 => CanonicalDs2HashHex;
        public string TwinBindingSha256 => TwinBindingHashHex;
        public string SealDigest => SealHashHex;
        public string ProjectName => ProjectTitle;
        public string ProjectUid => ProjectId;
        public string LanguageVersion => LangVersion;
        public string TargetProfile => TargetProfileName;
        public FSharpList<AasxEntryDigest> Entries => EntryDigestList;
        public string EnvironmentV3Json => EnvV3Text;
        public string SealedSdfJson => SealedSdfText;
        public string ExecPlanV2Json => ExecPlanV2Text;
        public string PlcSymbolsJson => PlcSymbolsText;
        public string IoBindingJson => IoBindingText;
        public string HmiTagsJson => HmiTagsText;
        public string TwinBindingJson => TwinBindingText;
        public AasShellDoc PrimaryShell => PrimaryShellDoc;
        public FSharpList<AasShellDoc> ChildShells => ChildShellDocs;
        public FSharpList<AasSubmodelDoc> Submodels => SubmodelDocs;

        /// <summary>
        /// Builds a formatter from F#'s structured "%+A" format and applies it to this instance, so
        /// the text follows the record's fields instead of being written by hand.
        /// </summary>
        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<AasxBuildResult, string>, Unit, string, string, AasxBuildResult>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasxBuildResult, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Shifts the running value left by 6 and right by 2, adds both results and the new hash,
        /// then adds a fixed offset, so field order changes the outcome. For example, Combine(4, 5)
        /// gives (256 + 1) + 5 = 262, plus -1640531527, which is -1640531265. Overflow wraps
        /// because C# arithmetic is unchecked by default.
        /// </summary>
        private static int Combine(int acc, int hash)
        {
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        /// <summary>
        /// Maps null to 0 so that null string fields hash without throwing. Non-null strings use
        /// string.GetHashCode, which ignores any comparer supplied to GetHashCode(comp).
        /// </summary>
        private static int StringHash(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Starts from 0 and folds in every field in reverse declaration order, submodels first and
        /// the byte array last. Combine depends on order, so reordering these lines changes every
        /// hash value. The lists and the primary shell pass the comparer on to their own structural
        /// hashing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int acc = 0;
            acc = Combine(acc, SubmodelDocs.GetHashCode(comp));
            acc = Combine(acc, ChildShellDocs.GetHashCode(comp));
            acc = Combine(acc, PrimaryShellDoc.GetHashCode(comp));
            acc = Combine(acc, StringHash(TwinBindingText));
            acc = Combine(acc, StringHash(HmiTagsText));
            acc = Combine(acc, StringHash(IoBindingText));
            acc = Combine(acc, StringHash(PlcSymbolsText));
            acc = Combine(acc, StringHash(ExecPlanV2Text));
            acc = Combine(acc, StringHash(SealedSdfText));
            acc = Combine(acc, StringHash(EnvV3Text));
            acc = Combine(acc, EntryDigestList.GetHashCode(comp));
            acc = Combine(acc, StringHash(TargetProfileName));
            acc = Combine(acc, StringHash(LangVersion));
            acc = Combine(acc, StringHash(ProjectId));
            acc = Combine(acc, StringHash(ProjectTitle));
            acc = Combine(acc, StringHash(SealHashHex));
            acc = Combine(acc, StringHash(TwinBindingHashHex));
            acc = Combine(acc, StringHash(CanonicalDs2HashHex));
            acc = Combine(acc, StringHash(SourceFileSha256Hex));
            acc = Combine(acc, StringHash(AasxFileSha256Hex));
            // F# generic hashing with the comparer hashes the array by its contents, so equal byte
            // sequences in different arrays give equal hashes.
            acc = Combine(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, AasxFileBytes));
            return acc;
        }

        /// <summary>
        /// Delegates to the comparer overload with F#'s generic equality comparer, so the plain
        /// hash agrees with the structural Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// string.Equals compares ordinally, and two nulls count as equal. The nine identity and
        /// digest strings are checked before the larger JSON texts.
        /// </summary>
        private bool ScalarFieldsEqual(AasxBuildResult other)
        {
            return string.Equals(AasxFileSha256Hex, other.AasxFileSha256Hex)
                && string.Equals(SourceFileSha256Hex, other.SourceFileSha256Hex)
                && string.Equals(CanonicalDs2HashHex, other.CanonicalDs2HashHex)
                && string.Equals(TwinBindingHashHex, other.TwinBindingHashHex)
                && string.Equals(SealHashHex, other.SealHashHex)
                && string.Equals(ProjectTitle, other.ProjectTitle)
                && string.Equals(ProjectId, other.ProjectId)
                && string.Equals(LangVersion, other.LangVersion)
                && string.Equals(TargetProfileName, other.TargetProfileName);
        }

        /// <summary>
        /// Compares the seven JSON text fields ordinally, so any whitespace or key-order difference
        /// makes two results unequal.
        /// </summary>
        private bool TextFieldsEqual(AasxBuildResult other)
        {
            return string.Equals(EnvV3Text, other.EnvV3Text)
                && string.Equals(SealedSdfText, other.SealedSdfText)
                && string.Equals(ExecPlanV2Text, other.ExecPlanV2Text)
                && string.Equals(PlcSymbolsText, other.PlcSymbolsText)
                && string.Equals(IoBindingText, other.IoBindingText)
                && string.Equals(HmiTagsText, other.HmiTagsText)
                && string.Equals(TwinBindingText, other.TwinBindingText);
        }

        /// <summary>
        /// Returns false for a null argument. The checks run in order and stop at the first
        /// mismatch: array contents first, then the short strings, entry list, JSON texts, primary
        /// shell, child shells and submodels.
        /// </summary>
        public bool Equals(AasxBuildResult obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, AasxFileBytes, obj.AasxFileBytes)
                && ScalarFieldsEqual(obj)
                && EntryDigestList.Equals((object)obj.EntryDigestList, comp)
                && TextFieldsEqual(obj)
                && PrimaryShellDoc.Equals(obj.PrimaryShellDoc, comp)
                && ChildShellDocs.Equals((object)obj.ChildShellDocs, comp)
                && SubmodelDocs.Equals((object)obj.SubmodelDocs, comp);
        }

        /// <summary>
        /// Returns false when the argument is null or is not an AasxBuildResult, before any field
        /// is read.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as AasxBuildResult;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Follows the same field order as the comparer overload, but compares the array and the
        /// three lists with F#'s default generic equality (equivalence-relation semantics), and the
        /// primary shell with its own Equals.
        /// </summary>
        public bool Equals(AasxBuildResult obj)
        {
            if (obj == null)
            {
                return false;
            }

            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(AasxFileBytes, obj.AasxFileBytes)
                && ScalarFieldsEqual(obj)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasxEntryDigest>>(EntryDigestList, obj.EntryDigestList)
                && TextFieldsEqual(obj)
                && PrimaryShellDoc.Equals(obj.PrimaryShellDoc)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasShellDoc>>(ChildShellDocs, obj.ChildShellDocs)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasSubmodelDoc>>(SubmodelDocs, obj.SubmodelDocs);
        }

        /// <summary>
        /// The cast yields null for other types or null input, which gives false. Otherwise the
        /// typed Equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as AasxBuildResult;
            return other != null && Equals(other);
        }
    }
}
