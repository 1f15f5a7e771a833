/*
 * Normalizes catalog and query text and scores prepared asset documents against search words for a
 * public 3D library lookup. NormalizeSearchText chains digit folding, Korean spelling
 * canonicalization, NFKC folding, lowercasing and punctuation collapsing, and MatchesCategory
 * normalizes the raw category the same way before comparing. Search words are tried as given, then
 * with an equipment suffix stripped, then with a process prefix stripped. ContainsSearchTerm also
 * tries both strips together. FilterDocuments keeps documents that pass a predicate built from the
 * category and active words. ScoreDocument and MakeSortKey produce (score, tiebreak) pairs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>Public 3D library lookup helpers.</summary>
public static partial class HostLibrary
{
    internal static FSharpResult<string, Tuple<string, string>> extractAssetId(FSharpOption<JsonObject> pOpt)
    {
        // ListModule.Choose keeps key order, so the found list follows the order of this array,
        // from "id" down to "q".
        FSharpList<string> keys = ListModule.OfArray(new[] { "id", "assetTypeId", "asset_type_id", "modelId", "model_id", "slug", "name", "assetId", "asset_id", "packageId", "package_id", "model", "item", "query", "q" });
        // AssetIdSelector is built over pOpt and decides for each key whether it yields a pair.
        FSharpList<Tuple<string, string>> found = ListModule.Choose<string, Tuple<string, string>>(new HostLibrary.AssetIdSelector(pOpt), keys);
        // In an F# list only the empty list has a null tail, so this branch means no key produced
        // a value.
        if (found.TailOrNull == null)
        {
            return FSharpResult<string, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_MISSING_REQUIRED_ARGUMENT", "Missing required argument 'id' for public 3D library lookup."));
        }

        // The whole ordered list of found pairs is passed on, and null is the compiled form of an
        // F# None option.
        return NormalizeLibraryId(found, null);
    }

    /// <summary>
    /// Reads through to Serialization.CatalogData.EntryCache on every access rather than holding
    /// its own dictionary.
    /// </summary>
    internal static ConcurrentDictionary<string, Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>[]> preparedDocsCache
    {
        get
        {
            return Serialization.CatalogData.EntryCache;
        }
    }

    /// <summary>
    /// Reads through to Serialization.CatalogData.StringCache on every access.
    /// </summary>
    internal static ConcurrentDictionary<string, string> ds2V2SourceCache
    {
        get
        {
            return Serialization.CatalogData.StringCache;
        }
    }

    /// <summary>Normalize Unicode subscript digits and the superscripts one to three.</summary>
    internal static string NormalizeSuperscriptDigits(string s)
    {
        StringBuilder sb = new StringBuilder(s.Length);
        int index = 0;
        int upper = s.Length - 1;
        // For an empty string upper is -1, the loop is skipped and "" is returned.
        if (upper >= index)
        {
            do
            {
                char ch = s[index];
                if (ch >= '₀' && ch <= '₉')
                {
                    // Subscript digits U+2080 to U+2089 are contiguous, so the offset from '₀'
                    // plus 48 ('0') gives the ASCII digit; '₅' maps to 5 + 48, which is '5'.
                    sb.Append(((char)((48 + (ch - '₀')))));
                }
                else if (ch == '²')
                {
                    sb.Append('2');
                }
                else if (ch == '³')
                {
                    sb.Append('3');
                }
                else if (ch == '¹')
                {
                    sb.Append('1');
                }
                else
                {
                    // Other superscripts such as '⁴' pass through here unchanged; the FormKC step
                    // in NormalizeSearchText folds them later.
                    sb.Append(ch);
                }
                index = index + 1;
            }
            while (index != upper + 1);
        }
        return sb.ToString();
    }

    /// <summary>Canonicalize common Korean domain term spellings.</summary>
    internal static string NormalizeKoreanTerms(string s)
    {
        // Order matters: "랩핑기" is replaced before "랩핑", so it becomes "래퍼" rather than "래퍼기"; the
        // longer conveyor spellings are likewise handled before their shorter variants.
        return s.Replace("로보트", "로봇").Replace("겐트리", "갠트리").Replace("콘베이어", "컨베이어").Replace("콘베어", "컨베이어").Replace("컨베어", "컨베이어").Replace("파레트", "팔레트").Replace("파렛트", "팔레트").Replace("화이버", "파이버").Replace("쉬링크", "수축").Replace("랩핑기", "래퍼").Replace("랩핑", "래퍼");
    }

    /// <summary>Normalize catalog text for comparison.</summary>
    internal static string NormalizeSearchText(string value)
    {
        string s = NormalizeKoreanTerms(NormalizeSuperscriptDigits(value));
        // The two custom passes run before NFKC and lowercasing, so their patterns must match text
        // that is not yet folded.
        string normalized = s.Normalize(NormalizationForm.FormKC).ToLowerInvariant();
        // Example: "Belt-Conveyor (A01)" becomes "belt conveyor  a01 " here, and the next step
        // collapses and trims it to "belt conveyor a01".
        string collapsed = Regex.Replace(normalized, @"[-_/,():;·•~]+", " ");
        return Regex.Replace(collapsed, @"\s+", " ").Trim();
    }

    /// <summary>Try to stem an equipment suffix.</summary>
    internal static FSharpOption<string> StripEquipSuffix(Regex equipSuffixRe, string w)
    {
        // Words shorter than 3 characters are never stemmed; a stem is returned only when the
        // regex removed something and at least 2 characters remain.
        if (w.Length < 3)
        {
            return FSharpOption<string>.None;
        }
        string stem = equipSuffixRe.Replace(w, "");
        bool sameAsOriginal = string.Equals(stem, w);
        bool longEnough = stem.Length >= 2;
        if ((!sameAsOriginal) && longEnough)
        {
            return FSharpOption<string>.Some(stem);
        }
        return FSharpOption<string>.None;
    }

    /// <summary>Try to stem a process prefix.</summary>
    internal static FSharpOption<string> StripProcessPrefix(Regex procRe, string w)
    {
        // Process prefixes need at least 4 characters of input, one more than equipment suffixes,
        // and the same two-character floor for the stem.
        if (w.Length < 4)
        {
            return FSharpOption<string>.None;
        }
        string stem = procRe.Replace(w, "");
        bool sameAsOriginal = string.Equals(stem, w);
        bool longEnough = stem.Length >= 2;
        if ((!sameAsOriginal) && longEnough)
        {
            return FSharpOption<string>.Some(stem);
        }
        return FSharpOption<string>.None;
    }

    /// <summary>Create a string reader over a JsonNode.</summary>
    internal static FSharpFunc<string, string> CreateNodeValueReader(JsonNode node)
    {
        // JsonStringReader wraps the node as an F# function from string to string.
        return new HostLibrary.JsonStringReader(node);
    }

    /// <summary>Check if a category matches the wanted category.</summary>
    internal static bool MatchesCategory(string wantedCategory, string rawCat)
    {
        // An empty wanted category accepts every entry.
        if (string.Equals(wantedCategory, ""))
        {
            return true;
        }
        string normCat = NormalizeSearchText(rawCat);
        // A single-letter category such as "a" matches only as the first whole token: "a robot"
        // passes, "arm" does not. wantedCategory itself is not normalized here, so callers pass it
        // already normalized.
        bool tokenBoundaryMatch = wantedCategory.Length == 1 && char.IsLetter(wantedCategory[0]) && normCat.StartsWith(wantedCategory + " ", StringComparison.Ordinal);
        if (string.Equals(normCat, wantedCategory) || tokenBoundaryMatch)
        {
            return true;
        }
        // Categories of two or more characters match anywhere as substrings; a single non-letter
        // character only matches by equality.
        if (wantedCategory.Length >= 2)
        {
            return normCat.Contains(wantedCategory, StringComparison.Ordinal);
        }
        return false;
    }

    /// <summary>Map an asset id to canonical catalog category words.</summary>
    internal static FSharpList<string> GetCategoryKeywords(string id)
    {
        // Conditions are independent, so one id can collect several keyword groups; each group is
        // one space-separated string, and an id matching nothing yields an empty list.
        var keywords = new List<string>();
        if (id.StartsWith("a01-", StringComparison.Ordinal))
        {
            keywords.Add("robot 로봇 산업용로봇");
            // The regex covers a01-07 through a01-19, so "a01-12-xyz" gets the generic robot group
            // plus this six-axis group.
            if (string.Equals(id, "a01-01-six-axis-robot", StringComparison.Ordinal) || Regex.IsMatch(id, @"^a01-(0[789]|1\d)-"))
            {
                keywords.Add("6축 6축로봇 6axis 다관절 다관절로봇 이재 이재로봇 적재 적재로봇 핸들링 핸들링로봇 로딩 언로딩 픽앤플레이스 transfer handling");
            }
            if (id.StartsWith("a01-02-", StringComparison.Ordinal))
            {
                keywords.Add("스카라 스카라로봇 scara");
            }
            if (id.StartsWith("a01-04-", StringComparison.Ordinal) || id.Contains("ur5e", StringComparison.Ordinal) || id.Contains("ur16e", StringComparison.Ordinal))
            {
                keywords.Add("협동 협동로봇 코봇 협동로봇조립 협동조립 조립로봇 체결로봇 cobot collaborative");
            }
        }
        if (string.Equals(id, "b01-01-belt-conveyor", StringComparison.Ordinal))
        {
            keywords.Add("벨트컨베이어 반입컨베이어 반입 투입컨베이어 투입 공급컨베이어 공급 infeed belt conveyor");
        }
        if (string.Equals(id, "b01-02-roller-conveyor", StringComparison.Ordinal))
        {
            keywords.Add("롤러컨베이어 반출컨베이어 반출 배출컨베이어 배출 출하컨베이어 출하 outfeed roller conveyor");
        }
        // Any id containing "conveyor", including the belt and roller ids above, also gets this
        // generic group.
        if (id.Contains("conveyor", StringComparison.Ordinal))
        {
            keywords.Add("conveyor 컨베이어");
        }
        if (string.Equals(id, "a05-01-machine-vision-camera", StringComparison.Ordinal))
        {
            keywords.Add("머신비전 비전카메라 비전검사 카메라헤드 machine vision camera");
        }
        if (string.Equals(id, "a05-02-inspection-station", StringComparison.Ordinal))
        {
            keywords.Add("비전검사기 비전검사 비전검사스테이션 검사스테이션 검사작업대 외관검사 광학검사 vision inspection station");
        }
        if (id.StartsWith("a05-06-", StringComparison.Ordinal))
        {
            keywords.Add("qr 바코드 2d 코드 리더 스캐너 판독기 비전코드검사 barcode reader scanner");
        }
        if (string.Equals(id, "a05-09-vision-arch-gantry-dome-ringlight", StringComparison.Ordinal))
        {
            keywords.Add("비전아치 비전검사기 터널형비전 돔링라이트 인라인비전 vision arch ringlight");
        }
        if (string.Equals(id, "a04-02-pneumatic-linear-clamp-jig", StringComparison.Ordinal))
        {
            keywords.Add("공압클램프 클램프지그 직선클램프 clamp jig");
        }
        if (string.Equals(id, "p01-01-pallet", StringComparison.Ordinal))
        {
            keywords.Add("표준 팔레트 파렛트 목재팔레트 유로팔레트 pallet carrier");
        }
        if (string.Equals(id, "p01-02-industrial-parts-tray", StringComparison.Ordinal))
        {
            keywords.Add("파츠 트레이 부품트레이 모듈트레이 모듈 트레이 지그트레이 조립트레이 반송트레이 운반트레이 캐리어트레이 module tray parts tray carrier");
        }
        if (string.Equals(id, "p01-03-returnable-logistics-tote", StringComparison.Ordinal))
        {
            keywords.Add("토트 박스 물류상자 리터너블 tote box carrier");
        }
        if (string.Equals(id, "p01-04-corrugated-shipping-carton", StringComparison.Ordinal))
        {
            keywords.Add("골판지 박스 카톤 종이박스 출하박스 포장상자 carton box carrier");
        }
        return ListModule.OfSeq(keywords);
    }

    /// <summary>Check whether a search word, or one of its stems, occurs in the haystack.</summary>
    internal static bool ContainsSearchTerm(Regex equipSuffixRe, Regex procPrefixRe, string hay, string hayCompact, string w)
    {
        // Each stage checks both the spaced and compact haystacks, and the first hit returns true.
        if (hay.Contains(w, StringComparison.Ordinal) || hayCompact.Contains(w, StringComparison.Ordinal))
        {
            return true;
        }

        FSharpOption<string> equipStemOpt = StripEquipSuffix(equipSuffixRe, w);
        FSharpOption<string> equipStem;
        // A null option is None, meaning no equipment stem could be made.
        if (equipStemOpt != null)
        {
            equipStem = equipStemOpt;
            bool x;
            if (hay.Contains(equipStem.Value, StringComparison.Ordinal))
            {
                x = true;
            }
            else
            {
                x = hayCompact.Contains(equipStem.Value, StringComparison.Ordinal);
            }
            if (x)
            {
                return true;
            }
        }

        FSharpOption<string> procPrefixOpt = StripProcessPrefix(procPrefixRe, w);
        FSharpOption<string> procPrefix;
        // With no process stem nothing further is tried, because the equipment stem has already
        // failed.
        if (procPrefixOpt == null)
        {
            return false;
        }
        procPrefix = procPrefixOpt;
        string procStem = procPrefix.Value;
        if (hay.Contains(procStem, StringComparison.Ordinal) || hayCompact.Contains(procStem, StringComparison.Ordinal))
        {
            return true;
        }

        // Also strips an equipment suffix from the process stem, covering a word that carries both
        // affixes.
        FSharpOption<string> equipStemOpt2 = StripEquipSuffix(equipSuffixRe, procStem);
        if (equipStemOpt2 == null)
        {
            return false;
        }
        FSharpOption<string> equipStem2 = equipStemOpt2;
        string es = equipStem2.Value;
        if (hay.Contains(es, StringComparison.Ordinal))
        {
            return true;
        }
        return hayCompact.Contains(es, StringComparison.Ordinal);
    }

    /// <summary>Filter prepared asset documents by category and active words.</summary>
    internal static Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>[] FilterDocuments(Regex equipSuffixRe, Regex procPrefixRe, string wantedCategory, Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>[] preparedDocs, string[] activeWords)
    {
        // ArrayModule.Filter keeps the input order of preparedDocs.
        return ArrayModule.Filter<Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>>(new HostLibrary.CategoryWordsPredicate(equipSuffixRe, procPrefixRe, wantedCategory, activeWords), preparedDocs);
    }

    /// <summary>Score a prepared asset document.</summary>
    internal static Tuple<int, int> ScoreDocument(Regex equipSuffixRe, Regex procPrefixRe, FSharpRef<string[]> effectiveWords, int order, JsonObject asset, string primary, string primaryCompact, string aliasText, string aliasCompact, string extraText, string extraText2)
    {
        // With no words every document scores 0, so ranking falls to -order, where a smaller order
        // gives a larger second element.
        if (effectiveWords.contents.Length == 0)
        {
            return new Tuple<int, int>(0, -order);
        }

        // Starting at 1 keeps any scored document above the empty-word case. Each word adds only
        // its first matching tier: 24, 18, 12, 9, or 2.
        int sc = 1;
        int primaryHits = 0;
        foreach (string w in effectiveWords.contents)
        {
            FSharpOption<string> equipStemOpt = StripEquipSuffix(equipSuffixRe, w);
            FSharpOption<string> procStemOpt = StripProcessPrefix(procPrefixRe, w);

            // Example: for words ["robot","gripper"] with "robot" in primary and "gripper" only in
            // aliases, the score is 1+24+12 = 37, with no bonus because primaryHits is 1 of 2.
            if (primary.Contains(w, StringComparison.Ordinal) || primaryCompact.Contains(w, StringComparison.Ordinal))
            {
                sc = sc + 24;
                primaryHits = primaryHits + 1;
                continue;
            }

            if (equipStemOpt != null)
            {
                FSharpOption<string> equipStem = equipStemOpt;
                bool hasInPrimary;
                if (primary.Contains(equipStem.Value, StringComparison.Ordinal))
                {
                    hasInPrimary = true;
                }
                else
                {
                    hasInPrimary = primaryCompact.Contains(equipStem.Value, StringComparison.Ordinal);
                }
                if (hasInPrimary)
                {
                    sc = sc + 18;
                    primaryHits = primaryHits + 1;
                    continue;
                }
            }

            // Only direct words are checked against aliases; equipment stems count only against
            // primary text.
            if (aliasText.Contains(w, StringComparison.Ordinal) || aliasCompact.Contains(w, StringComparison.Ordinal))
            {
                sc = sc + 12;
                continue;
            }

            if (procStemOpt != null)
            {
                FSharpOption<string> procStem = procStemOpt;
                bool hasProc;
                // The process stem is checked against primary and aliasText, not against their
                // compact forms.
                if (primary.Contains(procStem.Value, StringComparison.Ordinal))
                {
                    hasProc = true;
                }
                else
                {
                    hasProc = aliasText.Contains(procStem.Value, StringComparison.Ordinal);
                }
                if (hasProc)
                {
                    sc = sc + 9;
                    continue;
                }
            }

            // A word that matches nowhere still adds 2, so more words never lower the score.
            sc = sc + 2;
        }

        // The 16-point bonus requires every word to hit primary text through the first two tiers.
        if (primaryHits == effectiveWords.contents.Length)
        {
            sc = sc + 16;
        }

        return new Tuple<int, int>(sc, -order);
    }

    /// <summary>Get a metadata string from asset, catalog_entry, snake key, or camelCase key.</summary>
    internal static string GetFieldValue(JsonObject asset, FSharpOption<JsonObject> catEntryOpt, string snakeKey, string camelKey)
    {
        // Lookup order is asset snake key, asset camel key, catalog entry snake key, then catalog
        // entry camel key; an empty string counts as missing and falls through.
        string fromAsset = FSharpFunc<JsonObject, string>.InvokeFast<string>(HostLibrary.FifthFieldBinder.Instance, asset, snakeKey);
        if (!string.Equals(fromAsset, ""))
        {
            return fromAsset;
        }

        string fromCamel = FSharpFunc<JsonObject, string>.InvokeFast<string>(HostLibrary.CamelKeyReader.Instance, asset, camelKey);
        if (!string.Equals(fromCamel, ""))
        {
            return fromCamel;
        }

        // Without a catalog entry, a field empty on the asset yields "".
        if (catEntryOpt == null)
        {
            return "";
        }

        FSharpOption<JsonObject> catEntryOpt2 = catEntryOpt;
        JsonObject catJo = catEntryOpt2.Value;
        string fromCatSnake = FSharpFunc<JsonObject, string>.InvokeFast<string>(HostLibrary.CategorySnakeKeyReader.Instance, catJo, snakeKey);
        if (!string.Equals(fromCatSnake, ""))
        {
            return fromCatSnake;
        }

        return FSharpFunc<JsonObject, string>.InvokeFast<string>(HostLibrary.CategoryCamelKeyReader.Instance, catJo, camelKey);
    }

    /// <summary>Build enriched score and sort tuple.</summary>
    internal static Tuple<int, int> MakeSortKey(int score, string id, string tupledArg2, string tupledArg3, string[] tupledArg4)
    {
        // Negating the length makes shorter ids rank higher on ties; "p01-01-pallet" gives (score,
        // -13).
        int sortLen = -id.Length;
        return new Tuple<int, int>(score, sortLen);
    }
}
