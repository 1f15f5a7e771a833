/*
 * Holds process-wide data for AAS and AASX handling: semantic lookup tables keyed by identifier,
 * multilingual contract and concept texts, unit references, Korean-to-English term tables, Hangul
 * romanization letters, token and sensitive-key patterns, and the JSON and UTF-8 settings used for
 * output. Beside these sit field-by-field equality, ordering and hash helpers for shell, submodel,
 * sandbox promotion, package summary, save-result and export records, all built on the private
 * Mix, StringHash, CompareBool and CompareInt primitives. Every field is filled by the static
 * constructor, which also configures option objects owned by other types and installs a save hook
 * on the package engine.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Aas;

namespace AasRepositoryHelpers
{
  /// <summary>
  /// The class is static with an explicit static constructor, so all fields are initialized exactly
  /// once, at the first access to any of its members. If that constructor throws, every later
  /// access to the class fails with TypeInitializationException, so a failure in any single
  /// initializer step makes all of these tables and helpers unusable.
  /// </summary>
  internal static class AasSharedData
  {
    /// <summary>
    /// Thumbnail bytes produced by the provider only when Value is first read. Later reads return
    /// the same cached array, so a caller that changes its contents changes them for every later
    /// reader.
    /// </summary>
    internal static readonly Lazy<byte[]> DefaultThumbnail;
    /// <summary>
    /// Contract concept definitions as (identifier, idShort, names, definitions), where names and
    /// definitions are each a triple of English, German and Korean text in that order. As an F#
    /// list it cannot be changed once built.
    /// </summary>
    internal static readonly FSharpList<Tuple<string, string, Tuple<string, string, string>, Tuple<string, string, string>>> ContractDefinitions;
    /// <summary>
    /// Each of the three unit fields is always set to Some(symbol, unit identifier) by the
    /// constructor and is readonly, so reading its Value never meets None; the symbol is the first
    /// tuple item and the identifier the second.
    /// </summary>
    internal static readonly FSharpOption<Tuple<string, string>> SecondUnit;
    internal static readonly FSharpOption<Tuple<string, string>> MillimetreUnit;
    internal static readonly FSharpOption<Tuple<string, string>> DegreeUnit;
    /// <summary>
    /// Concept specs returned by the external provider, keyed by semantic identifier. The map is
    /// built with Map.ofList, so when the provider returns the same key twice the later entry
    /// replaces the earlier one.
    /// </summary>
    internal static readonly FSharpMap<string, AasxSemantics.ConceptSpec> ImportedConceptSpecs;
    /// <summary>
    /// Concept specs defined in the constructor. F# maps order string keys with
    /// String.CompareOrdinal, so lookups are exact and case-sensitive.
    /// </summary>
    internal static readonly FSharpMap<string, AasxSemantics.ConceptSpec> BuiltInConceptSpecs;
    /// <summary>
    /// Cache of resolved concept specs with ordinal, case-sensitive keys; as a ConcurrentDictionary
    /// it allows concurrent reads and adds from several threads. It starts empty and nothing in
    /// this class adds to it.
    /// </summary>
    internal static readonly ConcurrentDictionary<string, AasxSemantics.ConceptSpec> ConceptSpecCache;
    /// <summary>
    /// UTF-8 encoder built without a byte order mark, so GetPreamble is empty and writers emit no
    /// BOM. Invalid input is replaced with U+FFFD rather than throwing, because this constructor
    /// leaves throwOnInvalidBytes false.
    /// </summary>
    internal static readonly UTF8Encoding PlainUtf8Encoding;
    /// <summary>
    /// Refers to the same object as TwinBinding.ExtraJsonOptions, not a copy, so the indentation
    /// and escaping set in the constructor are seen through either name.
    /// </summary>
    internal static readonly JsonSerializerOptions TwinBindingJsonOptions;
    /// <summary>
    /// A fresh options object with library defaults: no indentation and default escaping of
    /// non-ASCII text. It is shared with no other type and, not being readonly, can be replaced by
    /// assignment.
    /// </summary>
    internal static JsonSerializerOptions DefaultJsonOptions;
    /// <summary>
    /// Matches a whole key, ignoring case, against a fixed set of names such as password, api_key,
    /// authorization and several runtime and verification flags.
    /// </summary>
    internal static readonly Regex SensitiveKeyPattern;
    /// <summary>
    /// Another BOM-less UTF-8 encoder, built the same way as PlainUtf8Encoding but a separate
    /// instance.
    /// </summary>
    internal static readonly UTF8Encoding StrictUtf8Encoding;
    /// <summary>
    /// Same object as AasType2Model.SerializerOptions, which the constructor sets to indented,
    /// LF-terminated, relaxed-escaping output.
    /// </summary>
    internal static readonly JsonSerializerOptions AasType2JsonOptions;
    /// <summary>
    /// A separate options object with library defaults, so serializing with it gives compact,
    /// default-escaped JSON instead of the AasType2Model format.
    /// </summary>
    internal static JsonSerializerOptions AasType2JsonOptionsDefault;
    /// <summary>
    /// Holds a copy of AasType2Model.WriterOptions taken in the constructor; JsonWriterOptions is a
    /// struct, so later changes to that source do not reach this field.
    /// </summary>
    internal static readonly JsonWriterOptions AasJsonWriterOptions;
    /// <summary>
    /// Writer settings for indented, LF, relaxed-escaping output. The field is not readonly because
    /// the constructor sets its struct properties one at a time, which a readonly struct field
    /// would not permit.
    /// </summary>
    internal static JsonWriterOptions IndentedJsonWriterOptions;
    /// <summary>
    /// Romanization letters for Hangul initial consonants (19), vowels (21) and finals (28), the
    /// counts by which Unicode lays out precomposed syllables from U+AC00. Index 11 of the onsets
    /// is empty, so a syllable with the silent initial starts with its vowel: 아 (U+C544, offset
    /// 6468 = 11 × 588) gives "a".
    /// </summary>
    internal static readonly string[] HangulOnsets;
    internal static readonly string[] HangulVowels;
    /// <summary>
    /// Index 0 is empty for syllables without a final consonant. Several indices share one letter
    /// (1 to 3 all give k, 4 to 6 all give n), so a romanized form cannot be turned back into the
    /// original Hangul.
    /// </summary>
    internal static readonly string[] HangulFinals;
    /// <summary>
    /// Phrase pairs from AasType2Model.KoGlossaryPhrases in the order set by its LengthComparer.
    /// Sorting produces a new array, so the source array keeps its original order.
    /// </summary>
    internal static readonly Tuple<string, string>[] SortedTermPairs;
    /// <summary>
    /// Korean term to English fragment pairs. Some English values repeat (공정 and 처리 both give
    /// Process; 클램프 and 고정 both give Clamp), so the table cannot be read backwards to a single
    /// Korean term.
    /// </summary>
    internal static readonly Tuple<string, string>[] KoreanEnglishTerms;
    /// <summary>
    /// Same array as AasType2Model.KoGlossaryExact; no copy is made, so a change to an element
    /// through either name is seen through both.
    /// </summary>
    internal static readonly Tuple<string, string>[] TermPairsSource;
    /// <summary>
    /// Splits text into runs of ASCII letters, runs of ASCII digits and runs of precomposed Hangul
    /// syllables; any other character acts as a separator and yields no token.
    /// </summary>
    internal static readonly Regex WordTokenPattern;
    /// <summary>
    /// The earliest moment a ZIP (MS-DOS) timestamp can represent, fixed at zero UTC offset.
    /// </summary>
    internal static readonly DateTimeOffset ZipEpochDate;
    /// <summary>
    /// A third BOM-less UTF-8 encoder instance, configured like PlainUtf8Encoding.
    /// </summary>
    internal static readonly UTF8Encoding Utf8NoBomCodec;
    /// <summary>
    /// Same object as AasxPackageEngine.JsonWorkingOpts, which the constructor sets to indented,
    /// LF, relaxed-escaping output.
    /// </summary>
    internal static readonly JsonSerializerOptions PackageJsonOptions;
    internal static JsonSerializerOptions PackageJsonOptionsDefault;
    /// <summary>
    /// Same object as AasxPackageEngine.JsonStorageOpts, which the constructor sets to single-line
    /// output with relaxed escaping.
    /// </summary>
    internal static readonly JsonSerializerOptions CompactJsonOptions;
    internal static JsonSerializerOptions CompactJsonOptionsDefault;
    /// <summary>
    /// Optional function that turns an engineering artifact request into an artifact set. The
    /// constructor sets it to None (F# represents None as null), and it stays None until other code
    /// assigns Some.
    /// </summary>
    internal static FSharpOption<FSharpFunc<AasxPackageEngine.AasxEngineeringArtifactRequest, AasxPackageEngine.AasxEngineeringArtifactSet>> EngineeringArtifactHook;
    /// <summary>
    /// Optional rewrite of a save result, set to None here. It is a separate field from
    /// AasxPackageEngine.postProcessStudioSavePackageHook, which the constructor fills instead.
    /// </summary>
    internal static FSharpOption<FSharpFunc<StudioAasxSaveResult, StudioAasxSaveResult>> PostProcessSaveHook;
    /// <summary>
    /// A static counter with no initializer, so it starts at 0; nothing in this class reads or
    /// writes it.
    /// </summary>
    internal static int PendingCount;

    /// <summary>
    /// Null-tolerant string hash: null gives 0, any other string gives its GetHashCode. .NET does
    /// not promise that string hash codes stay the same across processes, so hashes built from this
    /// should not be stored or compared across runs.
    /// </summary>
    private static int StringHash(string value) => value == null ? 0 : value.GetHashCode();

    /// <summary>
    /// Folds one value into a running hash: the hash shifted left by 6 plus the hash shifted right
    /// by 2 (arithmetic shift, sign kept), plus the value, plus a fixed constant. Mix(0, 5) = 5 −
    /// 1640531527 = −1640531522; Mix(1, 0) = 64 − 1640531527 = −1640531463. Sums that leave the int
    /// range wrap under C#'s default unchecked arithmetic. The fold depends on order, so reordering
    /// the Mix calls in any hash method changes every result.
    /// </summary>
    private static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

    /// <summary>
    /// Orders false before true: CompareBool(true, false) = 1 − 0 = 1, CompareBool(false, true) =
    /// −1, and equal flags give 0.
    /// </summary>
    private static int CompareBool(bool left, bool right) => (left ? 1 : 0) - (right ? 1 : 0);

    /// <summary>
    /// Three-way int compare that returns only −1, 0 or 1. It uses &lt; and &gt; rather than
    /// subtraction, so extreme values cannot overflow: CompareInt(int.MinValue, 1) is −1, while
    /// int.MinValue − 1 would wrap to int.MaxValue and give the wrong sign.
    /// </summary>
    private static int CompareInt(int left, int right) => (left > right ? 1 : 0) - (left < right ? 1 : 0);

    /// <summary>
    /// Field-by-field equality of two AasSml nodes, with the options and lists compared through the
    /// caller's comparer. Checks run in a fixed order and return false at the first mismatch, so a
    /// differing label, flag or list-element type is found before the child list is walked.
    /// </summary>
    internal static bool AasSmlEquals(IEqualityComparer comp, AasElementNode.AasSml thisCastu, AasElementNode.AasSml thatCastu, Unit unitVar)
    {
      // Option equality through comp: two None values are equal, two Some values are compared by
      // their strings, and None never equals Some.
      if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, thisCastu._displayLabel, thatCastu._displayLabel))
        return false;
      if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, thisCastu._semanticIdOpt, thatCastu._semanticIdOpt))
        return false;
      FSharpList<Tuple<string, string, string>> qualifiers = thisCastu._qualifiers;
      // The qualifier list is compared as a whole through its structural Equals with the same
      // comparer, so the same triples in a different order, or a different count, make the nodes
      // unequal.
      if (!qualifiers.Equals((object)thatCastu._qualifiers, comp))
        return false;
      if (thisCastu._orderRelevant != thatCastu._orderRelevant)
        return false;
      if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, thisCastu._semanticIdListElementOpt, thatCastu._semanticIdListElementOpt))
        return false;
      // Compared with static string.Equals, which is ordinal and case-sensitive, and two nulls
      // count as equal.
      if (!string.Equals(thisCastu._typeValueListElement, thatCastu._typeValueListElement))
        return false;
      if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, thisCastu._valueTypeListElementOpt, thatCastu._valueTypeListElementOpt))
        return false;
      // Children are compared last, element by element through the list's structural Equals with
      // comp, so both length and order must match.
      FSharpList<AasElementNode> children = thisCastu._children;
      return children.Equals((object)thatCastu._children, comp);
    }

    /// <summary>
    /// Starting from 0, each field's hash is folded in with Mix, beginning with the
    /// structured-elements list and ending with idValue. Strings go through StringHash, so a null
    /// field contributes 0 before mixing instead of throwing; the map and option are hashed through
    /// comp.
    /// </summary>
    internal static int AasSubmodelDocHash(IEqualityComparer comp, AasSubmodelDoc this_, Unit unitVar)
    {
      int num = 0;
      num = Mix(num, this_.structuredElementsValue.GetHashCode(comp));
      num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, this_.elementsValue));
      num = Mix(num, StringHash(this_.summaryValue));
      num = Mix(num, StringHash(this_.semanticIdValue));
      num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this_.displayNameValue));
      num = Mix(num, StringHash(this_.idShortValue));
      num = Mix(num, StringHash(this_.idValue));
      return num;
    }

    /// <summary>
    /// Orders two shell docs by idShort, then display name, asset type, global asset id and finally
    /// the submodel reference list, returning the first nonzero result. Strings use ordinal
    /// comparison of UTF-16 code units with null before any string, so "B" sorts before "a".
    /// </summary>
    internal static int CompareAasShellDoc(AasShellDoc this_, AasShellDoc obj, Unit unitVar)
    {
      // string.CompareOrdinal can return any positive or negative magnitude, not only ±1, so
      // callers must test only the sign of the result.
      int num = string.CompareOrdinal(this_.idShortValue, obj.idShortValue);
      if (num != 0)
        return num;
      // With F#'s generic comparison, None sorts before any Some, and two Some values are ordered
      // by their strings.
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this_.displayNameValue, obj.displayNameValue);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.assetTypeValue, obj.assetTypeValue);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.globalAssetIdValue, obj.globalAssetIdValue);
      if (num != 0)
        return num;
      FSharpList<string> submodels = this_.submodelRefsValue;
      // The reference lists are compared element by element in order; when one list is a prefix of
      // the other, the shorter one sorts first.
      return submodels.CompareTo((object)obj.submodelRefsValue, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// Same key order as CompareAasShellDoc, but the display-name option and the submodel list use
    /// the comparer the caller passes instead of F#'s generic comparer; the string keys stay
    /// ordinal whatever comparer is supplied.
    /// </summary>
    internal static int CompareAasShellDocWith(IComparer comp, AasShellDoc this_, AasShellDoc objTemp, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.idShortValue, objTemp.idShortValue);
      if (num != 0)
        return num;
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this_.displayNameValue, objTemp.displayNameValue);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.assetTypeValue, objTemp.assetTypeValue);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.globalAssetIdValue, objTemp.globalAssetIdValue);
      if (num != 0)
        return num;
      FSharpList<string> submodels = this_.submodelRefsValue;
      return submodels.CompareTo((object)objTemp.submodelRefsValue, comp);
    }

    /// <summary>
    /// Folds the submodel list first and idValue last with Mix; strings enter through StringHash,
    /// while the option and the list are hashed through the caller's comparer.
    /// </summary>
    internal static int HashAasShellDoc(IEqualityComparer comp, AasShellDoc this_, Unit unitVar)
    {
      int num = 0;
      num = Mix(num, this_.submodelRefsValue.GetHashCode(comp));
      num = Mix(num, StringHash(this_.globalAssetIdValue));
      num = Mix(num, StringHash(this_.assetTypeValue));
      num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this_.displayNameValue));
      num = Mix(num, StringHash(this_.idShortValue));
      num = Mix(num, StringHash(this_.idValue));
      return num;
    }

    /// <summary>
    /// Final stage of the sandbox-result ordering, reached from CompareSandboxTiers: three check
    /// flags with false before true, then the divergence-scan option, then the reason text compared
    /// ordinally.
    /// </summary>
    internal static int CompareSandboxPromotion(SandboxPromotionResult this_, SandboxPromotionResult obj, Unit unitVar)
    {
      int num = CompareBool(this_.zeroCollision, obj.zeroCollision);
      if (num != 0)
        return num;
      num = CompareBool(this_.tokenConservation, obj.tokenConservation);
      if (num != 0)
        return num;
      num = CompareBool(this_.firstDivergenceNull, obj.firstDivergenceNull);
      if (num != 0)
        return num;
      // None sorts before any Some; two Some values are ordered by their ints.
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this_.verifyStDivergenceScan, obj.verifyStDivergenceScan);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this_.reason, obj.reason);
    }

    /// <summary>
    /// Middle stage: the four tier flags, false first, with ties passed on to
    /// CompareSandboxPromotion. The null argument supplies F#'s unit value (), which F# represents
    /// as null.
    /// </summary>
    internal static int CompareSandboxTiers(SandboxPromotionResult this_, SandboxPromotionResult obj, Unit unitVar)
    {
      int num = CompareBool(this_.ver02CollisionFree, obj.ver02CollisionFree);
      if (num != 0)
        return num;
      num = CompareBool(this_.ver03ZeroAstPlcSilsPass, obj.ver03ZeroAstPlcSilsPass);
      if (num != 0)
        return num;
      num = CompareBool(this_.recoveryHandoverSlotReady, obj.recoveryHandoverSlotReady);
      if (num != 0)
        return num;
      num = CompareBool(this_.zoneMutexSafe, obj.zoneMutexSafe);
      if (num != 0)
        return num;
      return CompareSandboxPromotion(this_, obj, null);
    }

    /// <summary>
    /// Entry point of the sandbox-result ordering. Together with the two stages it chains to, it
    /// compares thirteen fields in a fixed sequence: promoted, fromVersion, targetVersion and
    /// ver01SimPass here, then the tier flags, then the check results and reason. If only promoted
    /// differs, true against false returns 1 here and the later stages never run.
    /// </summary>
    internal static int CompareSandboxRecord(SandboxPromotionResult this_, SandboxPromotionResult obj, Unit unitVar)
    {
      int num = CompareBool(this_.promoted, obj.promoted);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.fromVersion, obj.fromVersion);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.targetVersion, obj.targetVersion);
      if (num != 0)
        return num;
      num = CompareBool(this_.ver01SimPass, obj.ver01SimPass);
      if (num != 0)
        return num;
      return CompareSandboxTiers(this_, obj, null);
    }

    /// <summary>
    /// Counterpart of CompareSandboxPromotion that takes a comparer; only the divergence-scan
    /// option is compared through comp, while the flags and the reason keep their fixed rules.
    /// </summary>
    internal static int CompareSandboxPromotionWith(IComparer comp, SandboxPromotionResult this_, SandboxPromotionResult objTemp, Unit unitVar)
    {
      int num = CompareBool(this_.zeroCollision, objTemp.zeroCollision);
      if (num != 0)
        return num;
      num = CompareBool(this_.tokenConservation, objTemp.tokenConservation);
      if (num != 0)
        return num;
      num = CompareBool(this_.firstDivergenceNull, objTemp.firstDivergenceNull);
      if (num != 0)
        return num;
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, this_.verifyStDivergenceScan, objTemp.verifyStDivergenceScan);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this_.reason, objTemp.reason);
    }

    /// <summary>
    /// Counterpart of CompareSandboxTiers that takes a comparer and forwards comp to
    /// CompareSandboxPromotionWith on a tie.
    /// </summary>
    internal static int CompareSandboxTiersWith(IComparer comp, SandboxPromotionResult this_, SandboxPromotionResult objTemp, Unit unitVar)
    {
      int num = CompareBool(this_.ver02CollisionFree, objTemp.ver02CollisionFree);
      if (num != 0)
        return num;
      num = CompareBool(this_.ver03ZeroAstPlcSilsPass, objTemp.ver03ZeroAstPlcSilsPass);
      if (num != 0)
        return num;
      num = CompareBool(this_.recoveryHandoverSlotReady, objTemp.recoveryHandoverSlotReady);
      if (num != 0)
        return num;
      num = CompareBool(this_.zoneMutexSafe, objTemp.zoneMutexSafe);
      if (num != 0)
        return num;
      return CompareSandboxPromotionWith(comp, this_, objTemp, null);
    }

    /// <summary>
    /// Comparer-taking entry point. obj is cast only to test it for null: a null obj makes this
    /// result sort after it (returns 1), while an obj of any other type makes the cast throw
    /// InvalidCastException. All field reads after that use objTemp.
    /// </summary>
    internal static int CompareSandboxRecordWith(IComparer comp, SandboxPromotionResult this_, object obj, SandboxPromotionResult objTemp, Unit unitVar)
    {
      if ((SandboxPromotionResult)obj == null)
        return 1;
      int num = CompareBool(this_.promoted, objTemp.promoted);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.fromVersion, objTemp.fromVersion);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.targetVersion, objTemp.targetVersion);
      if (num != 0)
        return num;
      num = CompareBool(this_.ver01SimPass, objTemp.ver01SimPass);
      if (num != 0)
        return num;
      return CompareSandboxTiersWith(comp, this_, objTemp, null);
    }

    /// <summary>
    /// Folds all thirteen fields with Mix in exactly the reverse of the comparison order, from
    /// reason back to promoted; each flag enters as 1 or 0, strings through StringHash, and the
    /// option through comp.
    /// </summary>
    internal static int HashSandboxPromotion(IEqualityComparer comp, SandboxPromotionResult this_, Unit unitVar)
    {
      int num = 0;
      num = Mix(num, StringHash(this_.reason));
      num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this_.verifyStDivergenceScan));
      num = Mix(num, this_.firstDivergenceNull ? 1 : 0);
      num = Mix(num, this_.tokenConservation ? 1 : 0);
      num = Mix(num, this_.zeroCollision ? 1 : 0);
      num = Mix(num, this_.zoneMutexSafe ? 1 : 0);
      num = Mix(num, this_.recoveryHandoverSlotReady ? 1 : 0);
      num = Mix(num, this_.ver03ZeroAstPlcSilsPass ? 1 : 0);
      num = Mix(num, this_.ver02CollisionFree ? 1 : 0);
      num = Mix(num, this_.ver01SimPass ? 1 : 0);
      num = Mix(num, StringHash(this_.targetVersion));
      num = Mix(num, StringHash(this_.fromVersion));
      num = Mix(num, this_.promoted ? 1 : 0);
      return num;
    }

    /// <summary>
    /// Equality over the fields from ver02CollisionFree through reason, the same fields the
    /// CompareSandboxTiers chain reads; promoted, the two version strings and ver01SimPass are not
    /// read. The &amp;&amp; chain stops at the first differing field.
    /// </summary>
    internal static bool SandboxPromotionEquals(SandboxPromotionResult this_, SandboxPromotionResult obj, IEqualityComparer comp, Unit unitVar)
    {
      return this_.ver02CollisionFree == obj.ver02CollisionFree
        && this_.ver03ZeroAstPlcSilsPass == obj.ver03ZeroAstPlcSilsPass
        && this_.recoveryHandoverSlotReady == obj.recoveryHandoverSlotReady
        && this_.zoneMutexSafe == obj.zoneMutexSafe
        && this_.zeroCollision == obj.zeroCollision
        && this_.tokenConservation == obj.tokenConservation
        && this_.firstDivergenceNull == obj.firstDivergenceNull
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this_.verifyStDivergenceScan, obj.verifyStDivergenceScan)
        && string.Equals(this_.reason, obj.reason);
    }

    /// <summary>
    /// Like SandboxPromotionEquals but also requires equal ver01SimPass, and compares the option
    /// with F#'s default equality instead of a caller comparer; promoted and the version strings
    /// are still not read.
    /// </summary>
    internal static bool SandboxPromotionEqualsDefault(SandboxPromotionResult this_, SandboxPromotionResult obj, Unit unitVar)
    {
      return this_.ver01SimPass == obj.ver01SimPass
        && this_.ver02CollisionFree == obj.ver02CollisionFree
        && this_.ver03ZeroAstPlcSilsPass == obj.ver03ZeroAstPlcSilsPass
        && this_.recoveryHandoverSlotReady == obj.recoveryHandoverSlotReady
        && this_.zoneMutexSafe == obj.zoneMutexSafe
        && this_.zeroCollision == obj.zeroCollision
        && this_.tokenConservation == obj.tokenConservation
        && this_.firstDivergenceNull == obj.firstDivergenceNull
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this_.verifyStDivergenceScan, obj.verifyStDivergenceScan)
        && string.Equals(this_.reason, obj.reason);
    }

    /// <summary>
    /// Orders entry digests by path, content type, byte count, SHA-256 text and submodel binding,
    /// and the first difference decides. Byte counts go through CompareInt, so the sign stays
    /// correct for extreme values.
    /// </summary>
    internal static int CompareAasxEntryDigest(AasxEntryDigest this_, AasxEntryDigest obj, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.path, obj.path);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.contentType, obj.contentType);
      if (num != 0)
        return num;
      num = CompareInt(this_.bytes, obj.bytes);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.sha256, obj.sha256);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this_.submodelBinding, obj.submodelBinding);
    }

    /// <summary>
    /// Uses the same five keys in the same order as CompareAasxEntryDigest, so both give the same
    /// result for any pair.
    /// </summary>
    internal static int CompareAasxEntryDigestOrdinal(AasxEntryDigest this_, AasxEntryDigest objTemp, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.path, objTemp.path);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.contentType, objTemp.contentType);
      if (num != 0)
        return num;
      num = CompareInt(this_.bytes, objTemp.bytes);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.sha256, objTemp.sha256);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this_.submodelBinding, objTemp.submodelBinding);
    }

    /// <summary>
    /// Final stage of the package-summary ordering: source digest, twin digest, seal hash, target
    /// profile name, then entry count.
    /// </summary>
    internal static int CompareAasxPackageSummary(AasxPackageSummary this_, AasxPackageSummary obj, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.sourceDigest, obj.sourceDigest);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.twinDigest, obj.twinDigest);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.sealHash, obj.sealHash);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.targetProfileName, obj.targetProfileName);
      if (num != 0)
        return num;
      return CompareInt(this_.entryTotal, obj.entryTotal);
    }

    /// <summary>
    /// Full package-summary ordering: byte count, project title, project GUID text and shell
    /// identifier, then the digest and count keys through CompareAasxPackageSummary; packageSha256
    /// is not among the keys.
    /// </summary>
    internal static int CompareAasxPackageSummaryFull(AasxPackageSummary this_, AasxPackageSummary obj, Unit unitVar)
    {
      int num = CompareInt(this_.byteCount, obj.byteCount);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.projectTitle, obj.projectTitle);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.projectGuid, obj.projectGuid);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.shellIdentifier, obj.shellIdentifier);
      if (num != 0)
        return num;
      return CompareAasxPackageSummary(this_, obj, null);
    }

    /// <summary>
    /// Same keys in the same order as CompareAasxPackageSummary.
    /// </summary>
    internal static int CompareAasxPackageSummaryOrdinal(AasxPackageSummary this_, AasxPackageSummary objTemp, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.sourceDigest, objTemp.sourceDigest);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.twinDigest, objTemp.twinDigest);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.sealHash, objTemp.sealHash);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.targetProfileName, objTemp.targetProfileName);
      if (num != 0)
        return num;
      return CompareInt(this_.entryTotal, objTemp.entryTotal);
    }

    /// <summary>
    /// Continues a comparison from an earlier result n: a positive n is returned unchanged, while
    /// zero or a negative n falls through to the full key sequence as though no earlier result
    /// existed.
    /// </summary>
    internal static int CompareAasxPackageSummaryFrom(AasxPackageSummary this_, AasxPackageSummary objTemp, int n, Unit unitVar)
    {
      // For example, n = 2 returns 2 at once, while n = −1 goes on to compare byteCount.
      if (n > 0)
        return n;
      int num = CompareInt(this_.byteCount, objTemp.byteCount);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.projectTitle, objTemp.projectTitle);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.projectGuid, objTemp.projectGuid);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.shellIdentifier, objTemp.shellIdentifier);
      if (num != 0)
        return num;
      return CompareAasxPackageSummaryOrdinal(this_, objTemp, null);
    }

    /// <summary>
    /// Folds ten fields from entryTotal up to packageSha256; ints enter directly and strings
    /// through StringHash.
    /// </summary>
    internal static int HashAasxPackageSummary(AasxPackageSummary this_, Unit unitVar)
    {
      int num = 0;
      num = Mix(num, this_.entryTotal);
      num = Mix(num, StringHash(this_.targetProfileName));
      num = Mix(num, StringHash(this_.sealHash));
      num = Mix(num, StringHash(this_.twinDigest));
      num = Mix(num, StringHash(this_.sourceDigest));
      num = Mix(num, StringHash(this_.shellIdentifier));
      num = Mix(num, StringHash(this_.projectGuid));
      num = Mix(num, StringHash(this_.projectTitle));
      num = Mix(num, this_.byteCount);
      num = Mix(num, StringHash(this_.packageSha256));
      return num;
    }

    /// <summary>
    /// Equality over nine fields: byte count, title, GUID, shell identifier, the three digests,
    /// profile name and entry count. packageSha256 is not read, so summaries that differ only there
    /// are equal here.
    /// </summary>
    internal static bool AasxPackageSummaryEquals(AasxPackageSummary this_, AasxPackageSummary obj, Unit unitVar)
    {
      return this_.byteCount == obj.byteCount
        && string.Equals(this_.projectTitle, obj.projectTitle)
        && string.Equals(this_.projectGuid, obj.projectGuid)
        && string.Equals(this_.shellIdentifier, obj.shellIdentifier)
        && string.Equals(this_.sourceDigest, obj.sourceDigest)
        && string.Equals(this_.twinDigest, obj.twinDigest)
        && string.Equals(this_.sealHash, obj.sealHash)
        && string.Equals(this_.targetProfileName, obj.targetProfileName)
        && this_.entryTotal == obj.entryTotal;
    }

    /// <summary>
    /// Adds packageSha256 as the first test in front of the nine fields of
    /// AasxPackageSummaryEquals, so a differing package hash returns false before any other field
    /// is read.
    /// </summary>
    internal static bool AasxPackageSummaryEqualsFull(AasxPackageSummary this_, AasxPackageSummary obj, Unit unitVar)
    {
      return string.Equals(this_.packageSha256, obj.packageSha256)
        && this_.byteCount == obj.byteCount
        && string.Equals(this_.projectTitle, obj.projectTitle)
        && string.Equals(this_.projectGuid, obj.projectGuid)
        && string.Equals(this_.shellIdentifier, obj.shellIdentifier)
        && string.Equals(this_.sourceDigest, obj.sourceDigest)
        && string.Equals(this_.twinDigest, obj.twinDigest)
        && string.Equals(this_.sealHash, obj.sealHash)
        && string.Equals(this_.targetProfileName, obj.targetProfileName)
        && this_.entryTotal == obj.entryTotal;
    }

    /// <summary>
    /// A positive n is returned at once. Otherwise the compare goes on from packageProfile, and
    /// aasxSha256 is not compared in this step.
    /// </summary>
    internal static int CompareStudioSaveResult(StudioAasxSaveResult this_, StudioAasxSaveResult obj, int n, Unit unitVar)
    {
      if (n > 0)
        return n;
      // After packageProfile, the keys are projectName, then the supplementary count, then the
      // submodel count; the package bytes are not compared.
      int num = string.CompareOrdinal(this_.packageProfile, obj.packageProfile);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.projectName, obj.projectName);
      if (num != 0)
        return num;
      num = CompareInt(this_.supplementaryCount, obj.supplementaryCount);
      if (num != 0)
        return num;
      return CompareInt(this_.submodelCount, obj.submodelCount);
    }

    /// <summary>
    /// Full save-result ordering: aasxSha256 first, compared ordinally, then the same four keys as
    /// CompareStudioSaveResult. Only the hash text of the package enters the comparison, never the
    /// bytes themselves.
    /// </summary>
    internal static int CompareStudioSaveResultOrdinal(StudioAasxSaveResult this_, StudioAasxSaveResult objTemp, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.aasxSha256, objTemp.aasxSha256);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.packageProfile, objTemp.packageProfile);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.projectName, objTemp.projectName);
      if (num != 0)
        return num;
      num = CompareInt(this_.supplementaryCount, objTemp.supplementaryCount);
      if (num != 0)
        return num;
      return CompareInt(this_.submodelCount, objTemp.submodelCount);
    }

    /// <summary>
    /// Folds the two counts, the three strings and the package bytes. The byte array goes through
    /// F#'s generic hashing with comp, which hashes an array by its contents rather than by
    /// reference.
    /// </summary>
    internal static int HashStudioSaveResult(IEqualityComparer comp, StudioAasxSaveResult this_, Unit unitVar)
    {
      int num = 0;
      num = Mix(num, this_.submodelCount);
      num = Mix(num, this_.supplementaryCount);
      num = Mix(num, StringHash(this_.projectName));
      num = Mix(num, StringHash(this_.packageProfile));
      num = Mix(num, StringHash(this_.aasxSha256));
      num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this_.aasxBytes));
      return num;
    }

    /// <summary>
    /// Orders export results by kind, path, SHA-256 text, the raw bytes through F#'s generic
    /// comparer, and finally media type.
    /// </summary>
    internal static int CompareArtifactExportResult(StudioArtifactExportResult this_, StudioArtifactExportResult obj, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.kind, obj.kind);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.path, obj.path);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.sha256, obj.sha256);
      if (num != 0)
        return num;
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.GenericComparer, this_.bytes, obj.bytes);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this_.mediaType, obj.mediaType);
    }

    /// <summary>
    /// Same key order, but the byte arrays are compared through the caller's comparer; the string
    /// keys stay ordinal.
    /// </summary>
    internal static int CompareArtifactExportResultWith(IComparer comp, StudioArtifactExportResult this_, StudioArtifactExportResult objTemp, Unit unitVar)
    {
      int num = string.CompareOrdinal(this_.kind, objTemp.kind);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.path, objTemp.path);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this_.sha256, objTemp.sha256);
      if (num != 0)
        return num;
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this_.bytes, objTemp.bytes);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this_.mediaType, objTemp.mediaType);
    }

    /// <summary>
    /// Besides filling its own fields, this constructor changes state owned by other types: it sets
    /// properties on serializer options held by TwinBinding, AasType2Model and AasxPackageEngine
    /// and replaces the engine's save hook. Those effects therefore appear only after this class
    /// has first been touched.
    /// </summary>
    static AasSharedData()
    {
      // Only wraps the provider function; nothing is invoked here, and the provider runs on the
      // first read of Value.
      DefaultThumbnail = LazyExtensions.Create<byte[]>(DsAasxThumbnail.ThumbnailBytesProvider.Instance);

      // ListModule.OfArray turns the array into an F# list in the same order, so the three
      // contracts keep the sequence written here.
      ContractDefinitions = ListModule.OfArray(new[]
      {
        Tuple.Create("urn:melronor:cd:AuthoringSsot:1.0", "AuthoringSsot",
          Tuple.Create("Authoring SSOT", "Autoren-SSOT", "단일 편집 정본"),
          Tuple.Create("Sole editable truth (model.ds2 + twin.binding.json) from which all downstream AASX artifacts are deterministically derived.", "Einzige bearbeitbare Wahrheit (model.ds2 + twin.binding.json), aus der alle nachgelagerten AASX-Artefakte deterministisch abgeleitet werden.", "모든 하위 AASX 산출물이 결정론적으로 파생되는 유일한 편집 정본(model.ds2 + twin.binding.json).")),
        Tuple.Create("urn:melronor:cd:PlcHmiRegion1:1.0", "PlcHmiRegion1",
          Tuple.Create("PLC HMI Region Contract", "PLC-HMI-Bereichsvertrag", "PLC HMI 영역 계약"),
          Tuple.Create("HMI tag contract prohibiting direct physical %QX output writes (directPhysicalOutputWriteTags = 0).", "HMI-Tag-Vertrag, der direkte physische %QX-Ausgangsschreibvorgänge verbietet (directPhysicalOutputWriteTags = 0).", "물리 %QX 출력 직접 쓰기를 금지하는 HMI 태그 계약 (directPhysicalOutputWriteTags = 0).")),
        Tuple.Create("urn:melronor:cd:AasTierPolicy1:1.0", "AasTierPolicy1",
          Tuple.Create("AAS Tier Promotion Policy", "AAS-Stufenbeförderungsrichtlinie", "AAS 단계 승격 정책"),
          Tuple.Create("Type-3 autonomous sandbox promotion policy (Ver01 -> Ver02 -> Ver03).", "Autonome Typ-3-Sandbox-Beförderungsrichtlinie (Ver01 -> Ver02 -> Ver03).", "Type-3 자율 샌드박스 승격 정책 (Ver01 -> Ver02 -> Ver03).")),
      });

      SecondUnit = FSharpOption<Tuple<string, string>>.Some(Tuple.Create("ms", "0173-1#05-AAA650#002"));
      MillimetreUnit = FSharpOption<Tuple<string, string>>.Some(Tuple.Create("mm", "0173-1#05-AAA480#002"));
      DegreeUnit = FSharpOption<Tuple<string, string>>.Some(Tuple.Create("deg", "0173-1#05-AAA465#002"));

      // The provider is an F# function taking unit; Invoke(null) calls it with (), and the
      // returned list of (key, spec) pairs becomes the map.
      FSharpFunc<Unit, FSharpList<Tuple<string, AasxSemantics.ConceptSpec>>> importedSpecs = AasxSemantics.ConceptSpecListProvider.Instance;
      ImportedConceptSpecs = MapModule.OfList(importedSpecs.Invoke(null));

      // F# represents None as null, so noType marks entries without a value type; the other locals
      // are value-type tags created once and shared by many entries below.
      FSharpOption<string> noType = null;
      FSharpOption<string> iri = FSharpOption<string>.Some("IRI");
      FSharpOption<string> text = FSharpOption<string>.Some("STRING");
      FSharpOption<string> translatable = FSharpOption<string>.Some("STRING_TRANSLATABLE");
      FSharpOption<string> date = FSharpOption<string>.Some("DATE");
      FSharpOption<string> file = FSharpOption<string>.Some("FILE");
      FSharpOption<string> boolean = FSharpOption<string>.Some("BOOLEAN");

      // Each MakeConceptEntry call takes an identifier, an idShort, English/German/Korean names,
      // English/German/Korean definitions and an optional value type, and yields one key-and-spec
      // pair. Map.ofList keeps the last pair for any repeated key, so an entry added with an
      // existing key silently replaces the earlier one.
      BuiltInConceptSpecs = MapModule.OfList(ListModule.OfArray(new[]
      {
        AasxSemantics.MakeConceptEntry<string>("urn:melronor:aas:submodel:Nameplate:1.0", "Nameplate_V1",
          Tuple.Create("MELRONOR Project Nameplate Submodel", "MELRONOR-Projekt-Typenschild-Teilmodell", "MELRONOR 프로젝트 명판 서브모델"),
          Tuple.Create("Legacy Type-2 project nameplate submodel containing project identity, minted 4-ID counts, and fractal system hierarchy.", "Typ-2-Projekt-Typenschild-Teilmodell mit Projektidentität, geprägten 4-IDs und fraktaler Systemhierarchie.", "프로젝트 식별 정보, 발급된 4-ID 개수 및 프랙탈 시스템 계층을 담는 Type-2 프로젝트 명판 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("urn:melronor:aas:submodel:OpcUaAndIoBinding:1.0", "OpcUaAndIoBinding",
          Tuple.Create("OPC UA and I/O Binding Submodel", "OPC-UA- und E/A-Bindungs-Teilmodell", "OPC UA 및 I/O 바인딩 서브모델"),
          Tuple.Create("Legacy Type-2 submodel describing hot-plane buffer architecture, HMI region safety contract, and I/O binding artifacts.", "Typ-2-Teilmodell zur Beschreibung der Hot-Plane-Pufferarchitektur, des HMI-Sicherheitsvertrags und der E/A-Bindungsartefakte.", "핫플레인 버퍼 구조, HMI 영역 안전 계약 및 I/O 바인딩 산출물을 기술하는 Type-2 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("urn:melronor:aas:submodel:Spatial3DAndKinematics:1.0", "Spatial3DKinematics",
          Tuple.Create("Spatial 3D and Kinematics Submodel", "Räumliches 3D- und Kinematik-Teilmodell", "3D 공간 및 기구학 서브모델"),
          Tuple.Create("Legacy Type-2 submodel binding 3D digital twin assets, joint motion maps, and swept AABB envelopes.", "Typ-2-Teilmodell zur Bindung von 3D-Digital-Twin-Assets, Gelenkbewegungskarten und Hüllkörpern.", "3D 디지털 트윈 자산, 관절 모션 맵 및 스윕 경계상자(AABB)를 결속하는 Type-2 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("urn:melronor:aas:submodel:OperationalAndMaintenanceKPI:1.0", "OperationalMaintKPI",
          Tuple.Create("Operational and Maintenance KPI Submodel", "Betriebs- und Instandhaltungs-KPI-Teilmodell", "운전 및 보전 KPI 서브모델"),
          Tuple.Create("Legacy Type-2 submodel exposing EVDAZA Omega/Phi baselines, OEE availability/performance/quality, and reliability indicators.", "Typ-2-Teilmodell für EVDAZA-Omega/Phi-Basiswerte, OEE-Kennzahlen und Zuverlässigkeitsindikatoren.", "EVDAZA 오메가·파이 기준값, 설비종합효율(OEE) 및 신뢰성 지표를 제공하는 Type-2 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("urn:melronor:aas:submodel:AutonomousType3Contract:1.0", "AutonomousType3",
          Tuple.Create("Autonomous Type-3 Contract Submodel", "Autonomes Typ-3-Vertrags-Teilmodell", "자율 Type-3 계약 서브모델"),
          Tuple.Create("Legacy Type-2 submodel recording Type-3 sandbox promotion tiers (Ver01 -> Ver02 -> Ver03) and XILS verification receipts.", "Typ-2-Teilmodell zur Aufzeichnung der Typ-3-Sandbox-Beförderungsstufen und XILS-Verifizierungsbelege.", "Type-3 자율 샌드박스 승격 단계(Ver01 -> Ver02 -> Ver03) 및 XILS 검증 영수증을 기록하는 Type-2 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("urn:melronor:aas:submodel:EngineeringDocuments:1.0", "EngineeringDocs",
          Tuple.Create("Engineering Documents Submodel", "Engineering-Dokumente-Teilmodell", "엔지니어링 문서 서브모델"),
          Tuple.Create("Legacy Type-2 submodel indexing generated PLC ST/PLCopen/vendor packages, HMI tags, and sealed package manifests.", "Typ-2-Teilmodell zur Indizierung generierter SPS-Pakete, HMI-Tags und versiegelter Paketmanifeste.", "생성된 PLC 코드 패키지, HMI 태그 및 봉인 패키지 매니페스트를 색인하는 Type-2 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/nameplate/3/0/Nameplate", "Nameplate",
          Tuple.Create("Digital Nameplate", "Digitales Typenschild", "디지털 명판"),
          Tuple.Create("Contains the nameplate information attached to the product according to IDTA 02006-3-0.", "Enthält die Typenschildinformationen des Produkts gemäß IDTA 02006-3-0.", "IDTA 02006-3-0 표준에 따라 제품·설비의 명판 식별 정보를 담는 디지털 명판 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/zvei/nameplate/1/0/ContactInformations/AddressInformation", "AddressInformation",
          Tuple.Create("Address Information", "Adressinformationen", "주소 정보"),
          Tuple.Create("Address information of a business partner or manufacturer according to IDTA 02006-3-0 / IDTA 02002.", "Adressinformationen eines Geschäftspartners oder Herstellers gemäß IDTA 02006-3-0 / IDTA 02002.", "IDTA 02006-3-0 및 IDTA 02002 표준에 따른 제조사·비즈니스 파트너 주소 정보 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/smt-dropin/smt-dropin-use/1/0", "smt_dropin_use",
          Tuple.Create("SMT Drop-In Use", "SMT-Drop-In-Verwendung", "서브모델 템플릿 드롭인 참조"),
          Tuple.Create("IDTA Submodel Template marker indicating that the element structure is reused via SMT drop-in composition.", "IDTA-Teilmodellvorlagen-Kennzeichnung für die Wiederverwendung einer Elementstruktur per SMT-Drop-In.", "요소 구조가 IDTA 서브모델 템플릿 드롭인(Drop-In) 합성 규칙으로 재사용됨을 나타내는 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61360_7#AAS002#001", "AddressInformation_Iec",
          Tuple.Create("Address Information (IEC 61360-7)", "Adressinformationen (IEC 61360-7)", "주소 정보 (IEC 61360-7)"),
          Tuple.Create("IEC 61360-7 CDD class identifier for structured partner address information.", "IEC-61360-7-CDD-Klassenkennung für strukturierte Partner-Adressinformationen.", "구조화된 파트너 주소 정보에 대한 IEC 61360-7 CDD 클래스 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAQ837#008", "AddressInformation_EclassProp",
          Tuple.Create("Contact Address Property (ECLASS)", "Kontaktadresseigenschaft (ECLASS)", "연락처 주소 속성 (ECLASS)"),
          Tuple.Create("ECLASS property identifier referencing a structured contact address block.", "ECLASS-Merkmalskennung zur Referenzierung eines strukturierten Kontaktadressblocks.", "구조화된 연락처 주소 블록을 참조하는 ECLASS 속성 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0173-1#01-ADR448#008", "AddressInformation_EclassBlock",
          Tuple.Create("Address Block (ECLASS)", "Adressblock (ECLASS)", "주소 블록 (ECLASS)"),
          Tuple.Create("ECLASS structural block identifier for postal and contact address data.", "ECLASS-Strukturblockkennung für Post- und Kontaktadressdaten.", "우편 및 연락처 주소 데이터를 묶는 ECLASS 구조 블록 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAQ837#008/0173-1#01-ADR448#008", "AddressInformation_EclassPath",
          Tuple.Create("Contact Address Block Path (ECLASS)", "Kontaktadressblock-Pfad (ECLASS)", "연락처 주소 블록 경로 (ECLASS)"),
          Tuple.Create("Combined ECLASS property/block path identifier referencing contact address information per IDTA 02006-3-0.", "Kombinierte ECLASS-Merkmals-/Blockpfadkennung für Kontaktadressinformationen gemäß IDTA 02006-3-0.", "IDTA 02006-3-0 표준의 연락처 주소 정보를 가리키는 ECLASS 속성·블록 결합 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0173-1#01-AGZ672#001", "Nameplate_Eclass",
          Tuple.Create("Digital Nameplate (ECLASS)", "Digitales Typenschild (ECLASS)", "디지털 명판 (ECLASS)"),
          Tuple.Create("ECLASS class identifier for a Digital Nameplate.", "ECLASS-Klassenkennung für ein Digitales Typenschild.", "디지털 명판에 대한 ECLASS 클래스 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABN590#002", "URIOfTheProduct",
          Tuple.Create("URI of the Product", "URI des Produkts", "제품 고유 URI"),
          Tuple.Create("Unique global identification of the product using a universal resource identifier (URI) per IEC 61406 / IDTA 02006-3-0.", "Weltweit eindeutige Identifikation des Produkts mittels URI gemäß IEC 61406 / IDTA 02006-3-0.", "IEC 61406 및 IDTA 02006-3-0에 따라 제품·설비를 전 세계적으로 고유하게 식별하는 URI."), iri),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-ABH173#003", "URIOfTheProduct_Eclass",
          Tuple.Create("URI of the Product (ECLASS)", "URI des Produkts (ECLASS)", "제품 고유 URI (ECLASS)"),
          Tuple.Create("ECLASS 14.0 property identifier for the globally unique URI of the product.", "ECLASS-14.0-Merkmalskennung für die weltweit eindeutige Produkt-URI.", "제품 고유 URI에 대응하는 ECLASS 14.0 속성 식별자."), iri),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAY811#001", "URIOfTheProduct_EclassV2",
          Tuple.Create("URI of the Product (ECLASS v2.0)", "URI des Produkts (ECLASS v2.0)", "제품 고유 URI (ECLASS 구버전)"),
          Tuple.Create("ECLASS property identifier used in earlier Digital Nameplate v2.0 profiles for the product URI.", "In älteren Digital-Nameplate-v2.0-Profilen verwendete ECLASS-Kennung für die Produkt-URI.", "구버전 디지털 명판 v2.0 프로파일의 제품 고유 URI ECLASS 식별자."), iri),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA565#009", "ManufacturerName",
          Tuple.Create("Manufacturer Name", "Herstellername", "제조사명"),
          Tuple.Create("Legally valid designation of the natural or judicial person directly responsible for the design, production, packaging, and labeling of a product.", "Rechtlich gültige Bezeichnung der natürlichen oder juristischen Person, die für das Produkt verantwortlich ist.", "제품의 설계 및 제조에 법적 책임을 지는 제조사의 공식 명칭."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO677#004", "ManufacturerName_Eclass",
          Tuple.Create("Manufacturer Name (ECLASS)", "Herstellername (ECLASS)", "제조사명 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the legally valid manufacturer name.", "ECLASS-Merkmalskennung für den rechtlich gültigen Herstellernamen.", "제조사 공식 명칭에 대응하는 ECLASS 속성 식별자."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA567#009", "ManufacturerProductDesignation",
          Tuple.Create("Manufacturer Product Designation", "Produktbezeichnung des Herstellers", "제조사 제품 명칭"),
          Tuple.Create("Short description of the product (short text) assigned by the manufacturer.", "Vom Hersteller vergebene Kurzbeschreibung (Kurztext) des Produkts.", "제조사가 부여한 제품의 공식 명칭 또는 모델 설명."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAW338#003", "ManufacturerProductDesignation_Eclass",
          Tuple.Create("Manufacturer Product Designation (ECLASS)", "Produktbezeichnung des Herstellers (ECLASS)", "제조사 제품 명칭 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the short manufacturer product designation.", "ECLASS-Merkmalskennung für die Produktbezeichnung des Herstellers.", "제조사 제품 명칭에 대응하는 ECLASS 속성 식별자."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAQ832#005", "AddressInformation_LegacyEclass",
          Tuple.Create("Address Information (ECLASS v2.0)", "Adressinformationen (ECLASS v2.0)", "주소 정보 (ECLASS 구버전)"),
          Tuple.Create("ECLASS property identifier for address information in legacy Nameplate v2.0 profiles.", "ECLASS-Merkmalskennung für Adressinformationen in älteren Nameplate-v2.0-Profilen.", "구버전 명판 프로파일의 주소 정보 ECLASS 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO127#003", "Department",
          Tuple.Create("Department", "Abteilung", "담당 부서"),
          Tuple.Create("Administrative section within an organization or catalog classification department.", "Verwaltungsbereich innerhalb einer Organisation oder Katalogabteilung.", "조직 내 담당 부서 또는 카탈로그 분류 부문."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO128#002", "Street",
          Tuple.Create("Street", "Straße", "도로명 주소"),
          Tuple.Create("Street name and house number of the postal address.", "Straßenname und Hausnummer der Postanschrift.", "우편 주소의 도로명 및 건물 번호."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO129#002", "Zipcode",
          Tuple.Create("Zipcode", "Postleitzahl", "우편번호"),
          Tuple.Create("Postal code of the address.", "Postleitzahl der Anschrift.", "주소지의 우편번호."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO132#002", "CityTown",
          Tuple.Create("City or Town", "Stadt oder Ort", "도시명"),
          Tuple.Create("Name of the city or town in the postal address.", "Name der Stadt oder des Ortes der Anschrift.", "우편 주소의 시/군/구 도시명."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO134#002", "NationalCode",
          Tuple.Create("National Code", "Ländercode", "국가 코드"),
          Tuple.Create("Two-letter ISO 3166-1 alpha-2 country code of the address.", "Zweistelliger ISO-3166-1-Alpha-2-Ländercode der Anschrift.", "주소지의 2자리 ISO 3166-1 alpha-2 국가 코드."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABP465#002", "ManufacturerProductRoot",
          Tuple.Create("Manufacturer Product Root", "Produktstamm des Herstellers", "제조사 제품 루트 분류"),
          Tuple.Create("Top level of a three-level manufacturer-specific product hierarchy.", "Oberste Ebene einer dreistufigen herstellerspezifischen Produkthierarchie.", "3단계 제조사 제품 계층 구조의 최상위 루트 분류."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAU732#003", "ManufacturerProductRoot_Eclass",
          Tuple.Create("Manufacturer Product Root (ECLASS)", "Produktstamm des Herstellers (ECLASS)", "제조사 제품 루트 분류 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the top-level manufacturer product root.", "ECLASS-Merkmalskennung für den Produktstamm des Herstellers.", "제조사 제품 루트 분류에 대응하는 ECLASS 속성 식별자."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABP464#002", "ManufacturerProductFamily",
          Tuple.Create("Manufacturer Product Family", "Produktfamilie des Herstellers", "제조사 제품군"),
          Tuple.Create("Second level of a three-level manufacturer-specific product hierarchy.", "Zweite Ebene einer dreistufigen herstellerspezifischen Produkthierarchie.", "제조사 제품 계층 구조의 제품군(Family) 분류."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAU731#003", "ManufacturerProductFamily_Eclass",
          Tuple.Create("Manufacturer Product Family (ECLASS)", "Produktfamilie des Herstellers (ECLASS)", "제조사 제품군 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the manufacturer product family.", "ECLASS-Merkmalskennung für die Produktfamilie des Herstellers.", "제조사 제품군에 대응하는 ECLASS 속성 식별자."), translatable),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA300#008", "ManufacturerProductType",
          Tuple.Create("Manufacturer Product Type", "Produkttyp des Herstellers", "제조사 제품 유형"),
          Tuple.Create("Characteristic differentiation of a product belonging to a product family.", "Charakteristische Differenzierung eines Produkts innerhalb einer Produktfamilie.", "제품군 내에서 제품을 구분하는 제조사 제품 유형 코드."), text),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO057#004", "ManufacturerProductType_Eclass",
          Tuple.Create("Manufacturer Product Type (ECLASS)", "Produkttyp des Herstellers (ECLASS)", "제조사 제품 유형 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the manufacturer product type.", "ECLASS-Merkmalskennung für den Produkttyp des Herstellers.", "제조사 제품 유형에 대응하는 ECLASS 속성 식별자."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA950#008", "OrderCodeOfManufacturer",
          Tuple.Create("Order Code of Manufacturer", "Bestellnummer des Herstellers", "제조사 주문 코드"),
          Tuple.Create("Unique combination of numbers and letters used to identify the device for ordering.", "Eindeutige Kombination aus Zahlen und Buchstaben zur Bestellidentifikation des Geräts.", "설비 또는 제품을 주문·식별하기 위해 제조사가 부여한 고유 주문 코드."), text),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAO227#004", "OrderCodeOfManufacturer_Eclass",
          Tuple.Create("Order Code of Manufacturer (ECLASS)", "Bestellnummer des Herstellers (ECLASS)", "제조사 주문 코드 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the manufacturer order code.", "ECLASS-Merkmalskennung für die Bestellnummer des Herstellers.", "제조사 주문 코드에 대응하는 ECLASS 속성 식별자."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA581#008", "ProductArticleNumberOfManufacturer",
          Tuple.Create("Product Article Number of Manufacturer", "Produktartikelnummer des Herstellers", "제조사 제품 품번"),
          Tuple.Create("Unique product article identifier of the manufacturer.", "Eindeutige Produktartikelnummer des Herstellers.", "제조사가 제품에 부여한 고유 품번."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA951#009", "SerialNumber",
          Tuple.Create("Serial Number", "Seriennummer", "일련번호"),
          Tuple.Create("Unique combination of numbers and letters used to identify the device once it has been manufactured.", "Eindeutige Kombination aus Zahlen und Buchstaben zur Identifikation eines gefertigten Einzelstücks.", "제조된 개별 실물 설비를 식별하는 고유 일련번호."), text),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAM556#004", "SerialNumber_Eclass",
          Tuple.Create("Serial Number (ECLASS)", "Seriennummer (ECLASS)", "일련번호 (ECLASS)"),
          Tuple.Create("ECLASS 14.0 property identifier for the serial number of a manufactured asset.", "ECLASS-14.0-Merkmalskennung für die Seriennummer eines gefertigten Assets.", "제조된 자산의 일련번호에 대응하는 ECLASS 14.0 속성 식별자."), text),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAM556#002", "SerialNumber_EclassV2",
          Tuple.Create("Serial Number (ECLASS v2.0)", "Seriennummer (ECLASS v2.0)", "일련번호 (ECLASS 구버전)"),
          Tuple.Create("ECLASS property identifier used in earlier Digital Nameplate v2.0 profiles for the serial number.", "In älteren Digital-Nameplate-v2.0-Profilen verwendete ECLASS-Kennung für die Seriennummer.", "구버전 명판 프로파일의 일련번호 ECLASS 식별자."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABP000#002", "YearOfConstruction",
          Tuple.Create("Year of Construction", "Baujahr", "제조연도"),
          Tuple.Create("Year in which the manufacturing process of the asset was completed.", "Jahr, in dem der Herstellungsprozess des Assets abgeschlossen wurde.", "자산 또는 설비의 제조 공정이 완료된 연도."), text),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAP906#003", "YearOfConstruction_Eclass",
          Tuple.Create("Year of Construction (ECLASS)", "Baujahr (ECLASS)", "제조연도 (ECLASS)"),
          Tuple.Create("ECLASS 14.0 property identifier for the year of construction of the asset.", "ECLASS-14.0-Merkmalskennung für das Baujahr des Assets.", "자산의 제조연도에 대응하는 ECLASS 14.0 속성 식별자."), text),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAP906#001", "YearOfConstruction_EclassV2",
          Tuple.Create("Year of Construction (ECLASS v2.0)", "Baujahr (ECLASS v2.0)", "제조연도 (ECLASS 구버전)"),
          Tuple.Create("ECLASS property identifier used in earlier Digital Nameplate v2.0 profiles for the year of construction.", "In älteren Digital-Nameplate-v2.0-Profilen verwendete ECLASS-Kennung für das Baujahr.", "구버전 명판 프로파일의 제조연도 ECLASS 식별자."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABB757#007", "DateOfManufacture",
          Tuple.Create("Date of Manufacture", "Herstellungsdatum", "제조일자"),
          Tuple.Create("Calendar date on which the manufacturing process of the asset was completed.", "Kalenderdatum, an dem der Herstellungsprozess des Assets abgeschlossen wurde.", "자산의 제조 공정이 완료된 기준 일자."), date),
        AasxSemantics.MakeConceptEntry<string>("0173-1#02-AAR972#002", "DateOfManufacture_Eclass",
          Tuple.Create("Date of Manufacture (ECLASS)", "Herstellungsdatum (ECLASS)", "제조일자 (ECLASS)"),
          Tuple.Create("ECLASS property identifier for the date of manufacture.", "ECLASS-Merkmalskennung für das Herstellungsdatum.", "제조일자에 대응하는 ECLASS 속성 식별자."), date),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA926#008", "HardwareVersion",
          Tuple.Create("Hardware Version", "Hardwareversion", "하드웨어 버전"),
          Tuple.Create("Version of the hardware supplied with the device.", "Version der mit dem Gerät gelieferten Hardware.", "장비에 공급된 하드웨어의 버전."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA302#006", "FirmwareVersion",
          Tuple.Create("Firmware Version", "Firmwareversion", "펌웨어 버전"),
          Tuple.Create("Version of the firmware installed on the device.", "Version der auf dem Gerät installierten Firmware.", "장비에 탑재된 펌웨어의 버전."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABA601#008", "SoftwareVersion",
          Tuple.Create("Software Version", "Softwareversion", "소프트웨어 버전"),
          Tuple.Create("Version of the software used by or supplied with the device.", "Version der vom Gerät verwendeten oder mitgelieferten Software.", "장비에서 사용하는 소프트웨어의 버전."), text),
        AasxSemantics.MakeConceptEntry<string>("0112/2///61987#ABP462#001", "CompanyLogo",
          Tuple.Create("Company Logo", "Firmenlogo", "제조사 로고"),
          Tuple.Create("Graphic image file containing the logo of the manufacturer.", "Grafikdatei mit dem Logo des Herstellers.", "제조사 로고를 담은 그래픽 이미지 파일."), file),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/1/Submodel", "AssetInterfacesDescription",
          Tuple.Create("Asset Interfaces Description", "Asset-Schnittstellenbeschreibung", "자산 인터페이스 기술"),
          Tuple.Create("IDTA 02017-1-1 Submodel describing the network endpoints and interaction affordances of an asset based on W3C Web of Things Thing Description.", "IDTA-02017-1-1-Teilmodell zur Beschreibung der Netzwerkendpunkte und Interaktionsmöglichkeiten eines Assets.", "W3C WoT Thing Description에 기반하여 자산의 네트워크 엔드포인트 및 상호작용 속성을 기술하는 IDTA 02017-1-1 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/0/Submodel", "AssetInterfacesDescription_V1_0",
          Tuple.Create("Asset Interfaces Description (1.0)", "Asset-Schnittstellenbeschreibung (1.0)", "자산 인터페이스 기술 (1.0)"),
          Tuple.Create("IDTA 02017-1-0 Submodel semantic identifier for Asset Interfaces Description.", "IDTA-02017-1-0-Teilmodell-Semantikkennung für Asset Interfaces Description.", "IDTA 02017-1-0 자산 인터페이스 기술 서브모델 시맨틱 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/0/Interface", "Interface",
          Tuple.Create("Asset Interface", "Asset-Schnittstelle", "자산 인터페이스"),
          Tuple.Create("Collection describing a communication protocol interface of the asset.", "Sammlung zur Beschreibung einer Kommunikationsprotokollschnittstelle des Assets.", "자산의 단일 통신 프로토콜 인터페이스를 기술하는 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td", "ThingDescription",
          Tuple.Create("W3C WoT Thing Description", "W3C-WoT-Thing-Description", "W3C WoT 사물 기술"),
          Tuple.Create("W3C Web of Things Thing Description semantic identifier for an asset interface.", "W3C-WoT-Thing-Description-Semantikkennung für eine Asset-Schnittstelle.", "자산 인터페이스에 대한 W3C 사물 웹(WoT) Thing Description 시맨틱 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("http://opcfoundation.org/UA/WoT-Binding/", "OpcUaWotBinding",
          Tuple.Create("OPC UA WoT Binding", "OPC-UA-WoT-Bindung", "OPC UA WoT 바인딩"),
          Tuple.Create("OPC Foundation Web of Things protocol binding semantic identifier.", "OPC-Foundation-Web-of-Things-Protokollbindungs-Semantikkennung.", "OPC UA 사물 웹(WoT) 프로토콜 바인딩 시맨틱 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#title", "title",
          Tuple.Create("Interface Title", "Schnittstellentitel", "인터페이스 제목"),
          Tuple.Create("Human-readable title of the interface or interaction affordance.", "Menschenlesbarer Titel der Schnittstelle oder Interaktionsmöglichkeit.", "인터페이스 또는 상호작용 항목의 사람이 읽을 수 있는 제목."), text),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/0/EndpointMetadata", "EndpointMetadata",
          Tuple.Create("Endpoint Metadata", "Endpunkt-Metadaten", "엔드포인트 메타데이터"),
          Tuple.Create("Metadata describing the network endpoint base URI, content type, and security configuration of the interface.", "Metadaten zur Beschreibung von Basis-URI, Inhaltstyp und Sicherheitskonfiguration des Schnittstellenendpunkts.", "인터페이스 네트워크 엔드포인트의 기본 URI, 콘텐츠 타입 및 보안 구성을 기술하는 메타데이터 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#baseURI", "base",
          Tuple.Create("Endpoint Base URI", "Endpunkt-Basis-URI", "엔드포인트 기본 URI"),
          Tuple.Create("Base URI applied to relative interaction affordance href targets of the interface.", "Basis-URI für relative Zieladressen (href) der Interaktionsmöglichkeiten der Schnittstelle.", "인터페이스 내 상대 경로(href) 타깃에 공통 적용되는 엔드포인트 기본 URI."), iri),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/hypermedia#forContentType", "contentType",
          Tuple.Create("Payload Content MIME Type", "Nutzdaten-Inhaltstyp (MIME)", "페이로드 콘텐츠 MIME 타입"),
          Tuple.Create("Media type (MIME type) of the representation communicated over the interface form.", "Medientyp (MIME-Typ) der über die Schnittstelle übertragenen Darstellung.", "인터페이스 폼을 통해 교환되는 페이로드의 미디어 형식(MIME 타입)."), text),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#definesSecurityScheme", "securityDefinitions",
          Tuple.Create("Security Definitions", "Sicherheitsdefinitionen", "보안 스킴 정의 컬렉션"),
          Tuple.Create("Collection of named security scheme definitions available on the interface.", "Sammlung benannter Sicherheitsschemadefinitionen der Schnittstelle.", "인터페이스에서 사용 가능한 명명된 보안 스킴 정의 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/security#SecurityScheme", "SecurityScheme",
          Tuple.Create("WoT Security Scheme", "WoT-Sicherheitsschema", "WoT 보안 스킴"),
          Tuple.Create("Security scheme identifier or configuration entry defining authentication and encryption parameters.", "Sicherheitsschema-Kennung oder Konfigurationseintrag für Authentifizierungs- und Verschlüsselungsparameter.", "인증 및 암호화 구성을 정의하는 WoT 보안 스킴 식별자 또는 항목."), text),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/security#NoSecurityScheme", "NoSecurityScheme",
          Tuple.Create("No Security Scheme", "Kein Sicherheitsschema", "무인증 보안 스킴(nosec)"),
          Tuple.Create("W3C WoT security semantic identifier indicating that no authentication mechanism is required (nosec).", "W3C-WoT-Sicherheitskennung für eine Verbindung ohne Authentifizierungsanforderung (nosec).", "별도의 인증 메커니즘이 필요하지 않음(nosec)을 나타내는 W3C WoT 보안 시맨틱 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/1999/02/22-rdf-syntax-ns#type", "type",
          Tuple.Create("RDF Data or Scheme Type", "RDF-Daten- oder Schematyp", "RDF 데이터·스킴 타입"),
          Tuple.Create("RDF type classification specifying the JSON Schema data type of a WoT affordance (such as boolean, integer, number, string) or security scheme.", "RDF-Typklassifikation zur Angabe des JSON-Schema-Datentyps einer WoT-Eigenschaft (z. B. boolean, integer, number, string) oder eines Sicherheitsschemas.", "WoT 어포던스의 JSON Schema 자료형(boolean, integer, number, string 등) 또는 보안 스킴 유형을 지정하는 RDF 타입 분류."), text),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#hasSecurityConfiguration", "security",
          Tuple.Create("Active Security Configuration", "Aktive Sicherheitskonfiguration", "활성 보안 구성"),
          Tuple.Create("List of references to active security scheme definitions applied to the endpoint or form.", "Liste von Referenzen auf aktive Sicherheitsschemadefinitionen für den Endpunkt oder das Formular.", "엔드포인트 또는 폼에 적용되는 활성 보안 스킴 정의에 대한 참조 목록."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/0/InteractionMetadata", "InteractionMetadata",
          Tuple.Create("Interaction Metadata", "Interaktions-Metadaten", "상호작용 메타데이터"),
          Tuple.Create("Container grouping the properties, actions, and events exposed by the asset interface.", "Container zur Gruppierung der Eigenschaften, Aktionen und Ereignisse der Asset-Schnittstelle.", "자산 인터페이스가 노출하는 속성(properties), 액션(actions), 이벤트(events)를 그룹화하는 컨테이너."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#InteractionAffordance", "InteractionAffordance",
          Tuple.Create("W3C WoT Interaction Affordance", "W3C-WoT-Interaktionsmöglichkeit", "W3C WoT 상호작용 어포던스"),
          Tuple.Create("W3C Web of Things metadata model describing how consumers interact with properties, actions, and events of an asset.", "W3C-WoT-Metadatenmodell zur Beschreibung der Interaktion mit Eigenschaften, Aktionen und Ereignissen eines Assets.", "자산의 프로퍼티·액션·이벤트와 상호작용하는 방식을 정의하는 W3C WoT 상호작용 어포던스 개념."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#name", "wotName",
          Tuple.Create("W3C WoT Affordance Name", "W3C-WoT-Interaktionsname", "W3C WoT 어포던스 이름"),
          Tuple.Create("Logical interaction affordance map key name in a W3C Web of Things Thing Description.", "Logischer Schlüsselname einer Interaktionsmöglichkeit in einer W3C-WoT-Thing-Description.", "W3C WoT Thing Description에서 상호작용 어포던스를 식별하는 논리 키 이름."), text),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#PropertyAffordance", "properties",
          Tuple.Create("Property Affordances", "Eigenschafts-Interaktionsmöglichkeiten", "프로퍼티 어포던스 컬렉션"),
          Tuple.Create("Collection of readable or writable state properties exposed by the interface.", "Sammlung les- oder schreibbarer Zustandseigenschaften der Schnittstelle.", "인터페이스를 통해 읽거나 쓸 수 있는 상태 프로퍼티 어포던스 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#ActionAffordance", "actions",
          Tuple.Create("Action Affordances", "Aktions-Interaktionsmöglichkeiten", "액션 어포던스 컬렉션"),
          Tuple.Create("Collection of invokable actions or operations exposed by the interface.", "Sammlung aufrufbarer Aktionen oder Operationen der Schnittstelle.", "인터페이스를 통해 호출 가능한 액션 어포던스 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#EventAffordance", "events",
          Tuple.Create("Event Affordances", "Ereignis-Interaktionsmöglichkeiten", "이벤트 어포던스 컬렉션"),
          Tuple.Create("Collection of asynchronous event notifications exposed by the interface.", "Sammlung asynchroner Ereignisbenachrichtigungen der Schnittstelle.", "인터페이스가 발행하는 비동기 이벤트 어포던스 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/0/PropertyDefinition", "PropertyDefinition",
          Tuple.Create("Interface Property Definition", "Schnittstellen-Eigenschaftsdefinition", "인터페이스 프로퍼티 정의"),
          Tuple.Create("Definition of an individual interface property affordance including its key, observability, and protocol binding forms.", "Definition einer einzelnen Schnittstelleneigenschaft einschließlich Schlüssel, Beobachtbarkeit und Protokollformularen.", "고유 키, 관측 가능 여부 및 프로토콜 바인딩 폼을 포함하는 개별 인터페이스 프로퍼티 정의."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesDescription/1/0/key", "key",
          Tuple.Create("Interface Property Key", "Schnittstellen-Eigenschaftsschlüssel", "인터페이스 프로퍼티 키"),
          Tuple.Create("Unique logical key identifying the property affordance within the interface.", "Eindeutiger logischer Schlüssel zur Identifikation der Eigenschaft innerhalb der Schnittstelle.", "인터페이스 내에서 프로퍼티 어포던스를 식별하는 논리 키."), text),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#isObservable", "observable",
          Tuple.Create("Is Observable Property", "Beobachtbare Eigenschaft", "프로퍼티 구독(관측) 가능 여부"),
          Tuple.Create("Boolean flag indicating whether the protocol endpoint supports subscription/observation of changes to this property.", "Boolesches Flag, das angibt, ob der Endpunkt Abonnements für Änderungen dieser Eigenschaft unterstützt.", "프로토콜 엔드포인트가 해당 프로퍼티의 값 변경 구독(Observation)을 지원하는지 나타내는 불리언 플래그."), boolean),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/td#hasForm", "forms",
          Tuple.Create("Interaction Hypermedia Forms", "Interaktions-Hypermedia-Formulare", "상호작용 하이퍼미디어 폼"),
          Tuple.Create("Collection of hypermedia form entries specifying the concrete target URI and content type for accessing the affordance.", "Sammlung von Hypermedia-Formulareinträgen mit Ziel-URI und Inhaltstyp für den Zugriff auf die Interaktionsmöglichkeit.", "어포던스에 접근하기 위한 구체적 타깃 URI(href) 및 콘텐츠 타입을 지정하는 하이퍼미디어 폼 컬렉션."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://www.w3.org/2019/wot/hypermedia#hasTarget", "href",
          Tuple.Create("Form Target URI (href)", "Formular-Ziel-URI (href)", "폼 타깃 URI (href)"),
          Tuple.Create("Relative or absolute URI target of the hypermedia form.", "Relative oder absolute Ziel-URI des Hypermedia-Formulars.", "하이퍼미디어 폼의 상대 또는 절대 타깃 URI(href)."), iri),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/Submodel", "AssetInterfacesMappingConfiguration",
          Tuple.Create("Asset Interfaces Mapping Configuration", "Asset-Schnittstellen-Zuordnungskonfiguration", "자산 인터페이스 매핑 구성"),
          Tuple.Create("IDTA 02027-1-0 Submodel mapping external asset interface affordances (AID) to internal submodel elements.", "IDTA-02027-1-0-Teilmodell zur Zuordnung externer Asset-Schnittstellen (AID) zu internen Teilmodellelementen.", "자산 인터페이스 기술(AID)의 외부 엔드포인트 속성을 내부 서브모델 요소와 연결하는 IDTA 02027-1-0 매핑 구성 서브모델."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfigurations", "MappingConfigurations",
          Tuple.Create("Mapping Configurations List", "Liste der Zuordnungskonfigurationen", "매핑 구성 목록"),
          Tuple.Create("Ordered list of interface mapping configuration entries.", "Geordnete Liste von Schnittstellen-Zuordnungskonfigurationseinträgen.", "인터페이스 매핑 구성 항목들의 순서 있는 목록."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfiguration", "MappingConfiguration",
          Tuple.Create("Mapping Configuration Entry", "Zuordnungskonfigurationseintrag", "매핑 구성 항목"),
          Tuple.Create("Individual mapping configuration binding an interface reference to source-sink submodel element relations.", "Einzelne Zuordnungskonfiguration, die eine Schnittstellenreferenz mit Quell-Ziel-Beziehungen verknüpft.", "인터페이스 참조와 소스-싱크 서브모델 요소 관계를 결속하는 개별 매핑 구성 항목."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/InterfaceReference", "InterfaceReference",
          Tuple.Create("Referenced Asset Interface", "Referenzierte Asset-Schnittstelle", "참조 대상 자산 인터페이스"),
          Tuple.Create("ModelReference pointing to the target Interface SubmodelElementCollection in the AssetInterfacesDescription submodel.", "ModelReference auf die Ziel-Schnittstellensammlung im Teilmodell AssetInterfacesDescription.", "AssetInterfacesDescription 서브모델 내 대상 인터페이스 컬렉션을 가리키는 모델 참조."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/Endpoint", "Endpoint",
          Tuple.Create("Interface Endpoint Reference", "Schnittstellen-Endpunktreferenz", "인터페이스 엔드포인트 참조"),
          Tuple.Create("Semantic identifier for the referenced interface endpoint.", "Semantikkennung für den referenzierten Schnittstellenendpunkt.", "참조된 인터페이스 엔드포인트의 시맨틱 식별자."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelations", "MappingSourceSinkRelations",
          Tuple.Create("Mapping Source-Sink Relations", "Zuordnungs-Quell-Ziel-Beziehungen", "매핑 소스-싱크 관계 목록"),
          Tuple.Create("List of RelationshipElements connecting AID interaction affordances (first) to target submodel elements (second).", "Liste von Beziehungselementen zwischen AID-Interaktionsmöglichkeiten (first) und Ziel-Teilmodellelementen (second).", "AID 상호작용 속성(first)과 대상 서브모델 요소(second)를 연결하는 관계 요소 목록."), noType),
        AasxSemantics.MakeConceptEntry<string>("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelation", "MappingSourceSinkRelation",
          Tuple.Create("Mapping Source-Sink Relation", "Zuordnungs-Quell-Ziel-Beziehung", "매핑 소스-싱크 관계"),
          Tuple.Create("Directed relationship mapping a source interface property affordance to a sink submodel element.", "Gerichtete Beziehung, die eine Quell-Schnittstelleneigenschaft einem Ziel-Teilmodellelement zuordnet.", "소스 인터페이스 프로퍼티 어포던스를 싱크 서브모델 요소에 매핑하는 방향성 관계 요소."), noType),
      }));

      // StringComparer.Ordinal makes cache lookups exact and culture-independent: "Nameplate" and
      // "nameplate" are different keys.
      ConceptSpecCache = new ConcurrentDictionary<string, AasxSemantics.ConceptSpec>(StringComparer.Ordinal);
      // false means no byte order mark; StrictUtf8Encoding and Utf8NoBomCodec are built with the
      // same constructor call.
      PlainUtf8Encoding = new UTF8Encoding(false);

      DefaultJsonOptions = new JsonSerializerOptions();
      // These settings change TwinBinding's own object. System.Text.Json makes an options instance
      // read-only once it has been used to serialize, and setting a property after that throws
      // InvalidOperationException, so these lines must run before TwinBinding first serializes
      // with it.
      TwinBinding.ExtraJsonOptions.WriteIndented = true;
      TwinBinding.ExtraJsonOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      TwinBindingJsonOptions = TwinBinding.ExtraJsonOptions;

      // The ^ and $ anchors require the whole key to equal one alternative: "API_KEY" and "apikey"
      // match api_?key under IgnoreCase, while "apiKeyId" or "my_password" do not. credentials?
      // and secrets? accept both singular and plural forms. Compiled trades startup time for
      // faster repeated matching.
      SensitiveKeyPattern = new Regex("^(?:milsFrames|mils_frames|partRuntime|part_runtime|snapshot_seq|logical_time_ns|last_packet|core_integration|api_?key|authorization|password|access_?token|refresh_?token|credentials?|secrets?|providerConfig|generationPrompt|verdict|approved|physicalExecutionEligible|physical_execution_eligible|core_verified|source_binding_verified|design_parameters_verified)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
      StrictUtf8Encoding = new UTF8Encoding(false);

      // AasType2JsonOptionsDefault stays a separate default instance; only the AasType2Model
      // object below is configured, under the same read-only rule as the TwinBinding options.
      AasType2JsonOptionsDefault = new JsonSerializerOptions();
      AasType2Model.SerializerOptions.WriteIndented = true;
      // A fixed "\n" keeps indented output identical on Windows and Unix, where the default
      // NewLine would follow Environment.NewLine.
      AasType2Model.SerializerOptions.NewLine = "\n";
      AasType2Model.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      AasType2JsonOptions = AasType2Model.SerializerOptions;

      // default(JsonWriterOptions) starts unindented with the default encoder; the three
      // assignments below change this field's own struct value in place.
      IndentedJsonWriterOptions = default(JsonWriterOptions);
      IndentedJsonWriterOptions.Indented = true;
      IndentedJsonWriterOptions.NewLine = "\n";
      IndentedJsonWriterOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      // The struct is copied here, so AasJsonWriterOptions keeps whatever
      // AasType2Model.WriterOptions held when this line ran.
      AasJsonWriterOptions = AasType2Model.WriterOptions;

      // Indices follow the Unicode Hangul layout: code point minus U+AC00 equals (onset × 21 +
      // vowel) × 28 + final. For 한 (U+D55C) the offset is 10588 = (18 × 21 + 0) × 28 + 4, giving
      // "H" + "a" + "n" = "Han"; for 가 (U+AC00) all three indices are 0, giving "Ga".
      HangulOnsets = new[] { "G", "Kk", "N", "D", "Tt", "R", "M", "B", "Pp", "S", "Ss", "", "J", "Jj", "Ch", "K", "T", "P", "H" };
      HangulVowels = new[] { "a", "ae", "ya", "yae", "eo", "e", "yeo", "ye", "o", "wa", "wae", "oe", "yo", "u", "wo", "we", "wi", "yu", "eu", "ui", "i" };
      HangulFinals = new[] { "", "k", "k", "k", "n", "n", "n", "t", "l", "k", "m", "l", "l", "l", "p", "l", "m", "p", "p", "t", "t", "ng", "t", "t", "k", "t", "p", "t" };

      // Compound entries such as 세정검사라인 → CleanInspectLine appear beside their parts (세정 → Clean,
      // 검사 → Inspect, 라인 → Line), so a compound has its own English form here rather than one
      // built from its parts.
      KoreanEnglishTerms = new[]
      {
        Tuple.Create("세정검사라인", "CleanInspectLine"),
        Tuple.Create("병렬세정라인", "ParallelCleanLine"),
        Tuple.Create("투입이송장치", "InfeedTransferUnit"),
        Tuple.Create("배출이송장치", "OutfeedTransferUnit"),
        Tuple.Create("반출이송장치", "UnloadTransferUnit"),
        Tuple.Create("어레이검사기", "ArrayInspector"),
        Tuple.Create("검사위치이동", "MoveToInspect"),
        Tuple.Create("에어나이프", "AirKnife"),
        Tuple.Create("라이브러리", "Library"),
        Tuple.Create("메인제어기", "MainController"),
        Tuple.Create("라인제어기", "LineController"),
        Tuple.Create("부품공급기", "PartFeeder"),
        Tuple.Create("직교로봇", "CartesianRobot"),
        Tuple.Create("정렬제어", "AlignControl"),
        Tuple.Create("정렬놓기", "PlaceAlign"),
        Tuple.Create("정렬이송", "TransferToAlign"),
        Tuple.Create("검사이송", "TransferToInspect"),
        Tuple.Create("정렬고정", "AlignClamp"),
        Tuple.Create("버퍼공급", "BufferFeed"),
        Tuple.Create("직교이송", "CartesianTransfer"),
        Tuple.Create("튜토리얼", "Tutorial"),
        Tuple.Create("구간이송", "ZoneTransfer"),
        Tuple.Create("이송장치", "TransferUnit"),
        Tuple.Create("세정검사", "CleanInspect"),
        Tuple.Create("세정처리", "CleanProcess"),
        Tuple.Create("배출보관", "OutfeedStore"),
        Tuple.Create("보관완료", "StoreComplete"),
        Tuple.Create("보관확정", "StoreConfirm"),
        Tuple.Create("배치시작", "BatchStart"),
        Tuple.Create("배치완료", "BatchComplete"),
        Tuple.Create("자동복귀", "AutoReturn"),
        Tuple.Create("원점복귀", "HomeReturn"),
        Tuple.Create("광학스캔", "OpticalScan"),
        Tuple.Create("광학검사", "OpticalInspect"),
        Tuple.Create("품질검사", "QualityInspect"),
        Tuple.Create("제품고정", "PartClamp"),
        Tuple.Create("고정해제", "Unclamp"),
        Tuple.Create("생산시작", "StartProduction"),
        Tuple.Create("조립라인", "AssemblyLine"),
        Tuple.Create("세정라인", "CleanLine"),
        Tuple.Create("라인제어", "LineControl"),
        Tuple.Create("라인물류", "LineLogistics"),
        Tuple.Create("소재공급", "MaterialFeed"),
        Tuple.Create("로봇이송", "RobotTransfer"),
        Tuple.Create("로봇반출", "RobotUnload"),
        Tuple.Create("용접로봇", "WeldRobot"),
        Tuple.Create("조립로봇", "AssemblyRobot"),
        Tuple.Create("건고정", "GunClamp"),
        Tuple.Create("비상정지", "EStop"),
        Tuple.Create("급전급기", "UtilitySupply"),
        Tuple.Create("컨베이어", "Conveyor"),
        Tuple.Create("스테이션", "Station"),
        Tuple.Create("초음파", "Ultrasonic"),
        Tuple.Create("브러시", "Brush"),
        Tuple.Create("검사기", "Inspector"),
        Tuple.Create("세정기", "Cleaner"),
        Tuple.Create("건조기", "Dryer"),
        Tuple.Create("공급기", "Feeder"),
        Tuple.Create("제어기", "Controller"),
        Tuple.Create("실린더", "Cylinder"),
        Tuple.Create("클램프", "Clamp"),
        Tuple.Create("포함한", "With"),
        Tuple.Create("어레이", "Array"),
        Tuple.Create("정렬대", "AlignStation"),
        Tuple.Create("라인", "Line"),
        Tuple.Create("제어", "Control"),
        Tuple.Create("공정", "Process"),
        Tuple.Create("동작", "Motion"),
        Tuple.Create("정렬", "Align"),
        Tuple.Create("직교", "Cartesian"),
        Tuple.Create("버퍼", "Buffer"),
        Tuple.Create("위치", "Position"),
        Tuple.Create("이동", "Move"),
        Tuple.Create("놓기", "Place"),
        Tuple.Create("생산", "Production"),
        Tuple.Create("측정", "Measure"),
        Tuple.Create("운전", "Run"),
        Tuple.Create("물류", "Logistics"),
        Tuple.Create("배치", "Batch"),
        Tuple.Create("시작", "Start"),
        Tuple.Create("완료", "Complete"),
        Tuple.Create("확정", "Confirm"),
        Tuple.Create("투입", "Infeed"),
        Tuple.Create("배출", "Outfeed"),
        Tuple.Create("반출", "Unload"),
        Tuple.Create("이송", "Transfer"),
        Tuple.Create("구간", "Zone"),
        Tuple.Create("장치", "Unit"),
        Tuple.Create("보관", "Store"),
        Tuple.Create("인계", "Handover"),
        Tuple.Create("세정", "Clean"),
        Tuple.Create("건조", "Dry"),
        Tuple.Create("검사", "Inspect"),
        Tuple.Create("스캔", "Scan"),
        Tuple.Create("처리", "Process"),
        Tuple.Create("자동", "Auto"),
        Tuple.Create("복귀", "Return"),
        Tuple.Create("원점", "Origin"),
        Tuple.Create("광학", "Optical"),
        Tuple.Create("품질", "Quality"),
        Tuple.Create("제품", "Product"),
        Tuple.Create("소재", "Material"),
        Tuple.Create("부품", "Part"),
        Tuple.Create("공급", "Feed"),
        Tuple.Create("고정", "Clamp"),
        Tuple.Create("잠금", "Lock"),
        Tuple.Create("해제", "Unlock"),
        Tuple.Create("조립", "Assembly"),
        Tuple.Create("용접", "Weld"),
        Tuple.Create("병렬", "Parallel"),
        Tuple.Create("기본", "Basic"),
        Tuple.Create("고급", "Advanced"),
        Tuple.Create("로봇", "Robot"),
        Tuple.Create("대차", "Carrier"),
        Tuple.Create("지그", "Jig"),
        Tuple.Create("센서", "Sensor"),
        Tuple.Create("밸브", "Valve"),
        Tuple.Create("모터", "Motor"),
        Tuple.Create("전진", "Forward"),
        Tuple.Create("후진", "Backward"),
        Tuple.Create("상승", "Up"),
        Tuple.Create("하강", "Down"),
        Tuple.Create("회전", "Rotate"),
        Tuple.Create("그립", "Grip"),
        Tuple.Create("안착", "Seat"),
        Tuple.Create("대기", "Standby"),
        Tuple.Create("준비", "Ready"),
        Tuple.Create("알람", "Alarm"),
        Tuple.Create("셀", "Cell"),
      };
      TermPairsSource = AasType2Model.KoGlossaryExact;
      // SortWith returns a new sorted array and leaves KoGlossaryPhrases untouched; the order
      // comes entirely from LengthComparer.
      SortedTermPairs = ArrayModule.SortWith<Tuple<string, string>>(AasType2Model.LengthComparer.Instance, AasType2Model.KoGlossaryPhrases);

      // For example, "Line2세정_A" yields Line, 2, 세정 and A, and the underscore matches nothing.
      // Only ASCII letters and digits count, so an accented letter or a full-width digit splits a
      // token, and standalone jamo such as ㄱ lie outside the syllable range and are dropped.
      WordTokenPattern = new Regex("[A-Za-z]+|[0-9]+|[\\uAC00-\\uD7A3]+", RegexOptions.Compiled);
      // TimeSpan.Zero fixes the offset at UTC, so the value does not depend on the machine's time
      // zone.
      ZipEpochDate = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
      Utf8NoBomCodec = new UTF8Encoding(false);

      PackageJsonOptionsDefault = new JsonSerializerOptions();
      // Configures AasxPackageEngine's working options object in place for indented, LF,
      // relaxed-escaping output; like the other shared options, it must not have serialized
      // anything before these setters run.
      AasxPackageEngine.JsonWorkingOpts.WriteIndented = true;
      AasxPackageEngine.JsonWorkingOpts.NewLine = "\n";
      AasxPackageEngine.JsonWorkingOpts.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      PackageJsonOptions = AasxPackageEngine.JsonWorkingOpts;

      CompactJsonOptionsDefault = new JsonSerializerOptions();
      // The storage options get single-line output; NewLine is left unset because it only affects
      // indented output.
      AasxPackageEngine.JsonStorageOpts.WriteIndented = false;
      AasxPackageEngine.JsonStorageOpts.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      CompactJsonOptions = AasxPackageEngine.JsonStorageOpts;

      // Both hooks on this class start as None, written as null, which is F#'s representation of
      // None.
      EngineeringArtifactHook = null;
      PostProcessSaveHook = null;
      // Replaces whatever AasxPackageEngine.postProcessStudioSavePackageHook held with the
      // CartesianRobotModelInjector function. Because this runs inside the static constructor,
      // save paths that run before any member of AasSharedData is touched do not see this
      // injector.
      AasxPackageEngine.postProcessStudioSavePackageHook = FSharpOption<FSharpFunc<StudioAasxSaveResult, StudioAasxSaveResult>>.Some(AasxPackageEngine.CartesianRobotModelInjector.Instance);
    }
  }
}
