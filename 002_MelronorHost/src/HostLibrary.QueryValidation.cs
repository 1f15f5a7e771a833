/*
 * Checks request query strings against fixed allow-lists and per-release data, and provides two
 * helpers: one reads a bounded integer from a query, the other reads a string from a JSON node.
 * validViewQuery builds its permitted key set from the release's excludedPaths and ignoredPaths.
 * It then ANDs separate checks for the model, the capability flags, theme, language and the embed
 * parameters. validLineQuery and validLineDocQuery apply narrower key sets to other request kinds.
 * The three list-search helpers share one loop, and each validator calls its own copy.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        /// <summary>
        /// Walks the F# list one cell at a time, comparing with ordinal string equality. A cons
        /// cell has a non-null tail and the empty list has a null one, so the loop visits every
        /// element and stops at the end. An empty list yields false.
        /// </summary>
        internal static bool IsInList<a>(string value, a e, FSharpList<string> xs1)
        {
        FSharpList<string> current = xs1;
        while (current.TailOrNull != null) {
            bool flag = string.Equals(value, current.HeadOrDefault);
            if (flag) {
                return true;
            }
            current = current.TailOrNull;
        }
        return false;
        }

        /// <summary>
        /// Item1 says whether the whole query is valid and Item2 whether embed mode was requested,
        /// so the caller gets the embed flag even for an invalid query.
        /// </summary>
        internal static Tuple<bool, bool> validViewQuery(HttpContext ctx, Bundle release)
        {
        IQueryCollection query = ctx.Request.Query;
        // Embed mode needs exactly one embed value equal to "1". With "embed=0" or a repeated
        // embed, embed stays false, "embed" is not in the base keys, and the key check fails.
        bool embed = HasSingleQueryValue(query, "embed") && string.Equals(query["embed"].ToString(), "1");
        FSharpList<string> baseKeys;
        if (embed) {
            baseKeys = ListModule.OfArray<string>(new string[] { "model", "theme", "lang", "embed", "parentOrigin", "nonce" });
        } else {
            baseKeys = ListModule.OfArray<string>(new string[] { "model", "theme", "lang" });
        }
        // A capability key is permitted only when the release lists the matching feature in
        // excludedPaths. crankCapability is instead permitted whenever ignoredPaths has any entry.
        List<string> capabilityKeys = new List<string>();
        if (release.excludedPaths.Contains("electronic")) {
            capabilityKeys.Add("electronicCapability");
        }
        if (release.excludedPaths.Contains("vfd")) {
            capabilityKeys.Add("vfdCapability");
        }
        if (release.excludedPaths.Contains("timingBelt")) {
            capabilityKeys.Add("timingBeltCapability");
        }
        if (!release.ignoredPaths.IsEmpty) {
            capabilityKeys.Add("crankCapability");
        }
        if (release.excludedPaths.Contains("ioLink")) {
            capabilityKeys.Add("ioLinkCapability");
        }
        if (release.excludedPaths.Contains("insulation")) {
            capabilityKeys.Add("insulationCapability");
        }
        if (release.excludedPaths.Contains("quickExhaust")) {
            capabilityKeys.Add("quickExhaustCapability");
        }
        if (release.excludedPaths.Contains("telescopicCover")) {
            capabilityKeys.Add("telescopicCoverCapability");
        }
        if (release.excludedPaths.Contains("universalJoint")) {
            capabilityKeys.Add("universalJointCapability");
        }
        FSharpSet<string> allowedKeys = new FSharpSet<string>(ListModule.Append<string>(baseKeys, ListModule.OfSeq<string>(capabilityKeys)));
        // Every query pair is tested against a filter built from allowedKeys, so a single unknown
        // key such as "foo" invalidates the whole query.
        bool keysOk = SeqModule.ForAll<KeyValuePair<string, StringValues>>(new HostLibrary.AllowedSingleValueFilter(allowedKeys), query);
        bool modelOk;
        if (query.ContainsKey("model")) {
            // A present model must be a single value found in the release's assetPathSet. An
            // absent model passes here.
            modelOk = HasSingleQueryValue(query, "model") && release.assetPathSet.Contains(query["model"].ToString());
        } else {
            modelOk = true;
        }
        string model;
        if (query.ContainsKey("model")) {
            model = query["model"].ToString();
        } else {
            // With no model given, capability checks compare against "" and so fail for any
            // capability key that is present.
            model = "";
        }
        // An absent key passes. A present key needs the exact value "preview-v1" and a model equal
        // to the one expected identifier, so vfdCapability=preview-v1 with any other model fails.
        bool CapabilityMatches(string key, string expectedModel)
        {
            if (!query.ContainsKey(key)) {
                return true;
            }
            return string.Equals(query[key].ToString(), "preview-v1") && string.Equals(model, expectedModel);
        }
        bool electronicOk;
        if (query.ContainsKey("electronicCapability")) {
            // electronicCapability accepts any of three models. It also rejects the query when
            // vfd, ioLink or insulation capability keys appear alongside it, even though those
            // keys have checks of their own.
            FSharpList<string> electronicModels = ListModule.OfArray<string>(new string[] { "t-d5cff37b-23e7-54ad-b738-d893ea94de9b", "t-98f4c0d4-20e9-517b-bffa-7885357ca15f", "t-8234f579-e0cd-5f33-ab77-93d8ef7a9198" });
            electronicOk = string.Equals(query["electronicCapability"].ToString(), "preview-v1")
                && ListContainsModel<string>(model, model, electronicModels)
                && !query.ContainsKey("vfdCapability")
                && !query.ContainsKey("ioLinkCapability")
                && !query.ContainsKey("insulationCapability");
        } else {
            electronicOk = true;
        }
        bool crankOk;
        if (query.ContainsKey("crankCapability")) {
            // The crank value is not a fixed token: it must be one of the release's ignoredPaths
            // entries, and the model must be a single specific identifier.
            crankOk = release.ignoredPaths.Contains(query["crankCapability"].ToString()) && string.Equals(model, "t-71bcd70e-72a7-5cfa-8ca0-21f0353aea11");
        } else {
            crankOk = true;
        }
        // All capability results are joined with && and evaluation stops at the first failure.
        bool capabilitiesOk = electronicOk
            && CapabilityMatches("vfdCapability", "t-d5cff37b-23e7-54ad-b738-d893ea94de9b")
            && CapabilityMatches("timingBeltCapability", "t-53948938-f739-50a7-b22d-6a6fce74c02a")
            && crankOk
            && CapabilityMatches("ioLinkCapability", "t-98f4c0d4-20e9-517b-bffa-7885357ca15f")
            && CapabilityMatches("quickExhaustCapability", "t-f5037828-600c-53d8-820a-217d9c023c9a")
            && CapabilityMatches("telescopicCoverCapability", "t-93a1d76e-6e09-5b8f-a6c9-a0b38eedc219")
            && CapabilityMatches("universalJointCapability", "t-4f16799b-8eb0-5168-ba19-ce097e100e4a")
            && CapabilityMatches("insulationCapability", "t-8234f579-e0cd-5f33-ab77-93d8ef7a9198");
        bool themeOk;
        if (query.ContainsKey("theme")) {
            if (HasSingleQueryValue(query, "theme")) {
                string theme = query["theme"].ToString();
                FSharpList<string> themes = ListModule.OfArray<string>(new string[] { "light", "dark" });
                // Matching is exact and case-sensitive, so "Dark" is rejected.
                themeOk = ListContainsValue<string>(theme, theme, themes);
            } else {
                themeOk = false;
            }
        } else {
            themeOk = true;
        }
        bool langOk;
        if (query.ContainsKey("lang")) {
            if (HasSingleQueryValue(query, "lang")) {
                string lang = query["lang"].ToString();
                FSharpList<string> langs = ListModule.OfArray<string>(new string[] { "ko", "en", "de", "ja" });
                langOk = IsInList<string>(lang, lang, langs);
            } else {
                langOk = false;
            }
        } else {
            langOk = true;
        }
        bool embedOk;
        // parentOrigin and nonce are optional only as a pair. If neither is present the check
        // passes. If only one is present, the next branch fails because it requires both.
        if (!embed || (!query.ContainsKey("parentOrigin") && !query.ContainsKey("nonce"))) {
            embedOk = true;
        } else if (HasSingleQueryValue(query, "parentOrigin") && IsBareHttpOrigin(query["parentOrigin"].ToString()) && HasSingleQueryValue(query, "nonce")) {
            // The nonce must be exactly 64 lowercase hex characters; uppercase hex is rejected.
            embedOk = Regex.IsMatch(query["nonce"].ToString(), "^[a-f0-9]{64}$");
        } else {
            embedOk = false;
        }
        bool valid = keysOk && modelOk && capabilitiesOk && themeOk && langOk && embedOk;
        return new Tuple<bool, bool>(valid, embed);
        }

        internal static bool IsInLangList<a>(string value, a e, FSharpList<string> xs1)
        {
        FSharpList<string> current = xs1;
        while (current.TailOrNull != null) {
            bool flag = string.Equals(value, current.HeadOrDefault);
            if (flag) {
                return true;
            }
            current = current.TailOrNull;
        }
        return false;
        }

        /// <summary>
        /// Unlike the view check, absent keys all pass here, so an empty query is valid.
        /// </summary>
        internal static bool validLineQuery(HttpContext ctx, Bundle release, Asset asset)
        {
        IQueryCollection query = ctx.Request.Query;
        FSharpSet<string> allowedKeys = SetModule.OfList<string>(ListModule.OfArray(new string[] { "cell", "v", "lang" }));
        bool keysOk = SeqModule.ForAll<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>>(new HostLibrary.AllowedSingleValueKeyFilter(allowedKeys), query);
        bool flag2;
        if (query.ContainsKey("cell")) {
            string cell = query["cell"].ToString();
            // cell is compared against the release's allowedExtensions set. A repeated cell is
            // joined by ToString into "a,b", which will not match a single entry.
            flag2 = SetModule.Contains<string>(cell, release.allowedExtensions);
        } else {
            flag2 = true;
        }
        bool cellOk = flag2;
        bool flag4;
        if (query.ContainsKey("v")) {
            string version = query["v"].ToString();
            // v is accepted only as the sole key and only when it equals the asset's sha256
            // exactly, so "?v=<hash>&lang=en" fails because Count is 2.
            flag4 = (query.Count == 1 && string.Equals(version, asset.sha256));
        } else {
            flag4 = true;
        }
        bool versionOk = flag4;
        bool flag6;
        if (query.ContainsKey("lang")) {
            string lang = query["lang"].ToString();
            FSharpList<string> langs = ListModule.OfArray<string>(new string[] { "ko", "en", "de", "ja" });
            flag6 = HostLibrary.IsInLangList<string>(lang, lang, langs);
        } else {
            flag6 = true;
        }
        bool langOk = flag6;
        return keysOk && cellOk && versionOk && langOk;
        }

        internal static bool IsInDocLangList<a>(string value, a e, FSharpList<string> xs1)
        {
        FSharpList<string> current = xs1;
        while (current.TailOrNull != null) {
            bool flag = string.Equals(value, current.HeadOrDefault);
            if (flag) {
                return true;
            }
            current = current.TailOrNull;
        }
        return false;
        }

        /// <summary>
        /// Requires exactly one key, lang, with one listed value. An empty query returns false,
        /// unlike the other validators, where absent keys pass.
        /// </summary>
        internal static bool validLineDocQuery(HttpContext ctx)
        {
        IQueryCollection query = ctx.Request.Query;
        bool flag;
        if (query.Count == 1 && query.ContainsKey("lang")) {
            StringValues values = query["lang"];
            if (values.Count == 1) {
                string lang = query["lang"].ToString();
                FSharpList<string> langs = ListModule.OfArray<string>(new string[] { "ko", "en", "de", "ja" });
                flag = HostLibrary.IsInDocLangList<string>(lang, lang, langs);
            } else {
                flag = false;
            }
        } else {
            flag = false;
        }
        return flag;
        }

        internal static int ParseBoundedInt(IQueryCollection query, string name, int fallback, int minimum, int maximum)
        {
        if (!query.ContainsKey(name)) {
            // The fallback is returned as is, without the minimum and maximum check.
            return fallback;
        }
        string text = query[name].ToString();
        int num;
        bool flag;
        if (int.TryParse(text, out num)) {
            bool flag3;
            // The pattern rejects forms that int.TryParse alone would accept, such as signs,
            // leading zeros and surrounding whitespace: "007", "+5" and " 5" all throw. The bounds
            // are inclusive: with minimum 1 and maximum 100, "100" passes and "101" throws.
            if (Regex.IsMatch(text, "^(0|[1-9][0-9]*)$") && num >= minimum) {
                flag3 = (num <= maximum);
            } else {
                flag3 = false;
            }
            flag = flag3;
        } else {
            flag = false;
        }
        if (flag) {
            return num;
        }
        // Every rejected form ends here, including an empty value and a repeated parameter, whose
        // values are joined as "1,2" and fail to parse.
        InvalidOperationException ex = new InvalidOperationException("INVALID_ASSET_QUERY");
        throw ex;
        }

        /// <summary>
        /// A missing key or a JSON null gives an empty string. A present value that is not a string
        /// makes GetValue&lt;string&gt; throw.
        /// </summary>
        internal static string GetJsonString(JsonNode node, string key)
        {
        int value;
        if (node[key] != null) {
            value = 0;
        } else {
            value = 1;
        }
        string empty;
        if (value == 0) {
            empty = node[key].GetValue<string>();
        } else {
            empty = string.Empty;
        }
        return empty;
        }
    }
}
