/*
 * Holds the metadata, hashes, source texts, shell and submodel documents, raw file bytes and entry
 * digests of one AASX package, and gives them F# record-style structural equality and hashing. The
 * constructor stores all nineteen values, and read-only properties expose them. No member of this
 * class reassigns a field afterwards. Equality checks the fourteen scalar fields through
 * ScalarsEqual before the shell, lists, map and digests. Hashing folds every field through
 * HashStep in a fixed order, and ToString prints the whole record with F# structured formatting.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class VerifiedAasxPackage : IEquatable<VerifiedAasxPackage>, IStructuralEquatable
    {
        /// <summary>
        /// The fields are internal but only assigned in the constructor. Because equality and
        /// hashing read them directly, a change to any field changes both results.
        /// </summary>
        internal string aasxSha256Hash;
        internal int byteLength;
        internal string projectTitle;
        internal string projectGuid;
        internal string languageVersionText;
        internal string ds2SourceText;
        internal string sourceHash;
        internal string canonicalDs2Hash;
        internal string twinBindingJsonText;
        internal string twinBindingHash;
        internal string sealDigestText;
        internal string targetProfileText;
        internal string environmentV3JsonText;
        internal string hmiTagsJsonText;
        internal AasShellDoc mainShellDoc;
        internal FSharpList<AasShellDoc> childShellDocs;
        internal FSharpList<AasSubmodelDoc> submodelDocs;
        /// <summary>
        /// Maps entry names to raw bytes. The arrays are stored as passed, so a caller holding the
        /// same arrays can still change their contents.
        /// </summary>
        internal FSharpMap<string, byte[]> fileContents;
        internal FSharpList<AasxEntryDigest> entryDigests;

        public string AasxSha256 => aasxSha256Hash;
        public int Bytes => byteLength;
        public string ProjectName => projectTitle;
        public string ProjectUid => projectGuid;
        public string LanguageVersion => languageVersionText;
        public string SourceDs2 => ds2SourceText;
        public string SourceSha256 => sourceHash;
        public string CanonicalDs2Sha256 => canonicalDs2Hash;
        public string TwinBindingJson => twinBindingJsonText;
        public string TwinBindingSha256 => twinBindingHash;
        public string SealDigest => sealDigestText;
        public string TargetProfile => targetProfileText;
        public string EnvironmentV3Json => environmentV3JsonText;
        public string HmiTagsJson => hmiTagsJsonText;
        public AasShellDoc PrimaryShell => mainShellDoc;
        public FSharpList<AasShellDoc> ChildShells => childShellDocs;
        public FSharpList<AasSubmodelDoc> Submodels => submodelDocs;
        public FSharpMap<string, byte[]> Files => fileContents;
        public FSharpList<AasxEntryDigest> Entries => entryDigests;

        /// <summary>
        /// Tells the IL trimmer to keep every field and property of this type, since the
        /// reflection-based %A printing in ToString reads them at run time.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VerifiedAasxPackage))]
        public VerifiedAasxPackage(string aasxSha256, int bytes, string projectName, string projectUid, string languageVersion, string sourceDs2, string sourceSha256, string canonicalDs2Sha256, string twinBindingJson, string twinBindingSha256, string sealDigest, string targetProfile, string environmentV3Json, string hmiTagsJson, AasShellDoc primaryShell, FSharpList<AasShellDoc> childShells, FSharpList<AasSubmodelDoc> submodels, FSharpMap<string, byte[]> files, FSharpList<AasxEntryDigest> entries)
        {
            // Assigns every argument unchecked and uncopied, so null strings are allowed. Null
            // collections or a null primary shell will throw later in GetHashCode and Equals,
            // which dereference them.
            aasxSha256Hash = aasxSha256; byteLength = bytes; projectTitle = projectName; projectGuid = projectUid; languageVersionText = languageVersion; ds2SourceText = sourceDs2; sourceHash = sourceSha256; canonicalDs2Hash = canonicalDs2Sha256; twinBindingJsonText = twinBindingJson; twinBindingHash = twinBindingSha256; sealDigestText = sealDigest; targetProfileText = targetProfile; environmentV3JsonText = environmentV3Json; hmiTagsJsonText = hmiTagsJson; mainShellDoc = primaryShell; childShellDocs = childShells; submodelDocs = submodels; fileContents = files; entryDigests = entries;
        }

        public override string ToString()
        {
            // The %+A format prints the record structurally, including non-public members, rather
            // than just the type name.
            var format = new PrintfFormat<FSharpFunc<VerifiedAasxPackage, string>, Unit, string, string, VerifiedAasxPackage>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VerifiedAasxPackage, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Mixes one value into the running hash by shifting and adding a constant. For example,
        /// hash 0 and value 5 give -1640531527 + 5 = -1640531522.
        /// </summary>
        private static int HashStep(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        private static int HashOf(string value)
        {
            // A null string contributes 0, so a null field and a string whose hash is 0 hash
            // alike; Equals still tells them apart.
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Folds the members in reverse declaration order, starting with entryDigests and ending
        /// with aasxSha256Hash. Reordering the calls changes every hash value. Strings use their
        /// own hash rather than comp, matching ScalarsEqual, which also ignores comp.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = HashStep(hash, entryDigests.GetHashCode(comp));
            // The map goes through F# generic hashing with the comparer, so byte arrays are hashed
            // by content, not by reference.
            hash = HashStep(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fileContents));
            hash = HashStep(hash, submodelDocs.GetHashCode(comp));
            hash = HashStep(hash, childShellDocs.GetHashCode(comp));
            hash = HashStep(hash, mainShellDoc.GetHashCode(comp));
            hash = HashStep(hash, HashOf(hmiTagsJsonText));
            hash = HashStep(hash, HashOf(environmentV3JsonText));
            hash = HashStep(hash, HashOf(targetProfileText));
            hash = HashStep(hash, HashOf(sealDigestText));
            hash = HashStep(hash, HashOf(twinBindingHash));
            hash = HashStep(hash, HashOf(twinBindingJsonText));
            hash = HashStep(hash, HashOf(canonicalDs2Hash));
            hash = HashStep(hash, HashOf(sourceHash));
            hash = HashStep(hash, HashOf(ds2SourceText));
            hash = HashStep(hash, HashOf(languageVersionText));
            hash = HashStep(hash, HashOf(projectGuid));
            hash = HashStep(hash, HashOf(projectTitle));
            hash = HashStep(hash, byteLength);
            hash = HashStep(hash, HashOf(aasxSha256Hash));
            return hash;
        }

        public override int GetHashCode()
        {
            // Uses the F# generic equality comparer, so this matches the comparer-based overload
            // for default use.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the fourteen scalar members with ordinal string equality. Two null strings
        /// count as equal, and a null never equals a non-null string.
        /// </summary>
        private bool ScalarsEqual(VerifiedAasxPackage obj)
        {
            return string.Equals(aasxSha256Hash, obj.aasxSha256Hash)
                && byteLength == obj.byteLength
                && string.Equals(projectTitle, obj.projectTitle)
                && string.Equals(projectGuid, obj.projectGuid)
                && string.Equals(languageVersionText, obj.languageVersionText)
                && string.Equals(ds2SourceText, obj.ds2SourceText)
                && string.Equals(sourceHash, obj.sourceHash)
                && string.Equals(canonicalDs2Hash, obj.canonicalDs2Hash)
                && string.Equals(twinBindingJsonText, obj.twinBindingJsonText)
                && string.Equals(twinBindingHash, obj.twinBindingHash)
                && string.Equals(sealDigestText, obj.sealDigestText)
                && string.Equals(targetProfileText, obj.targetProfileText)
                && string.Equals(environmentV3JsonText, obj.environmentV3JsonText)
                && string.Equals(hmiTagsJsonText, obj.hmiTagsJsonText);
        }

        public bool Equals(VerifiedAasxPackage obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The cheap scalar checks run first, so a mismatch there skips comparing the shells,
            // lists, map and byte arrays.
            return ScalarsEqual(obj)
                && mainShellDoc.Equals(obj.mainShellDoc, comp)
                && childShellDocs.Equals((object)obj.childShellDocs, comp)
                && submodelDocs.Equals((object)obj.submodelDocs, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, fileContents, obj.fileContents)
                && entryDigests.Equals((object)obj.entryDigests, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Any object that is not a VerifiedAasxPackage, including null, gives false.
            return obj is VerifiedAasxPackage other && Equals(other, comp);
        }

        public bool Equals(VerifiedAasxPackage obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Unlike the comparer overload, the collections use F# equivalence-relation equality,
            // where arrays are compared element by element.
            return ScalarsEqual(obj)
                && mainShellDoc.Equals(obj.mainShellDoc)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(childShellDocs, obj.childShellDocs)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(submodelDocs, obj.submodelDocs)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(fileContents, obj.fileContents)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(entryDigests, obj.entryDigests);
        }

        public override bool Equals(object obj)
        {
            // Lets object-typed callers, such as dictionaries and collections, reach the typed
            // structural comparison.
            return obj is VerifiedAasxPackage other && Equals(other);
        }
    }
}
