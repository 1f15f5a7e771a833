/*
 * Builds, once per process, the regex tables that sort tag names by their trailing `_TOKEN` suffix
 * into an `ApiKind`/`BitKind` pair, and that flag auxiliary, internal or unused bits. The static
 * constructor does all the work. It declares the command token table inline, then builds the
 * compiled command regexes from `SuffixDictionary.mappings`. It declares the internal-suffix regex
 * strings, shares `SuffixDictionary`'s exclusion arrays, and compiles the extra exclusion patterns
 * into `SuffixDictionary.CompiledExtraExclusions`, which it then exposes. `SuffixDictionary`'s
 * arrays must already be populated when this type initialises, because every table after the first
 * depends on them.
 */
using System;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;
using ApiKind = Melronor.PlcReverse.Classifier.SuffixDictionary.ApiKind;

namespace Patterns
{
    /// <summary>
    /// Case-insensitive `_&lt;TOKEN&gt;$` suffix tables and structural-exclusion rules
    /// used by the tag classifier, compiled once at type initialisation.
    /// </summary>
    internal static class SignalPatternTables
    {
        /// <summary>Token → (ApiKind, BitKind), in first-match-wins order.</summary>
        internal static readonly Tuple<string, ApiKind, BitKind>[] CommandPatterns;

        /// <summary>Pre-compiled `_&lt;TOKEN&gt;$` regexes with their kinds and source token, in the same order.</summary>
        internal static readonly Tuple<Regex, ApiKind, BitKind, string>[] CompiledCommandPatterns;

        /// <summary>Suffixes and whole-name patterns that mark internal, auxiliary or unused bits.</summary>
        internal static readonly Tuple<string, BitKind>[] InternalSuffixPatterns;

        /// <summary>
        /// Refers to the same array object as `SuffixDictionary.CompiledExtraExclusions`, so a slot
        /// written through either name is seen through the other. Its regexes come from
        /// `SuffixDictionary.ExtraExclusionMappings`, not from `InternalSuffixPatterns`.
        /// </summary>
        internal static readonly Tuple<Regex, BitKind>[] CompiledInternalPatterns;

        /// <summary>
        /// Holds the array from `SuffixDictionary.exclusionMappings` by reference, uncompiled.
        /// Callers get pattern strings and must build their own `Regex` objects.
        /// </summary>
        internal static readonly Tuple<string, BitKind>[] ExclusionPatterns;

        /// <summary>
        /// Its length equals the number of entries in `SuffixDictionary.ExtraExclusionMappings` at
        /// initialisation time.
        /// </summary>
        internal static readonly Tuple<Regex, BitKind>[] CompiledBitPatterns;

        /// <summary>
        /// The static constructor never assigns this, so it starts at the default zero.
        /// </summary>
        internal static int InitCount;

        /// <summary>
        /// The runtime runs this at most once, before the first access to any member. An exception
        /// thrown here surfaces to callers as a `TypeInitializationException`, and the type stays
        /// unusable for the rest of the process. Every regex is built with `RegexOptions.Compiled`,
        /// so the compile cost is paid once here rather than on each match.
        /// </summary>
        static SignalPatternTables()
        {
            // Each token is a bare regex fragment with no underscore and no anchor; those are
            // added when tokens are compiled. Verbatim strings pass `\d*` to the regex engine
            // unchanged, so trailing channel numbers are accepted. The table mixes Latin, Hangul
            // and CJK tokens. `Observe` rows map to `Ok` or `Fb`, and most `Command` rows map to
            // motion, on/off, set/reset or generic command kinds.
            CommandPatterns = new[]
            {
                Tuple.Create(@"ADV\d*",      ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"FWD\d*",      ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"EXT\d*",      ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"RET\d*",      ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"BWD\d*",      ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"RTR\d*",      ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"PUSH\d*",     ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"PULL\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"INSERT\d*",   ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"EJECT\d*",    ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"OPEN\d*",     ApiKind.Open, BitKind.Command),
                Tuple.Create(@"CLOSE\d*",    ApiKind.Close, BitKind.Command),
                Tuple.Create(@"UP\d*",       ApiKind.Up,  BitKind.Command),
                Tuple.Create(@"DOWN\d*",     ApiKind.Down, BitKind.Command),
                Tuple.Create(@"DN\d*",       ApiKind.Down, BitKind.Command),
                Tuple.Create(@"RISE\d*",     ApiKind.Up,  BitKind.Command),
                Tuple.Create(@"FALL\d*",     ApiKind.Down, BitKind.Command),
                Tuple.Create(@"UNCLAMP\d*",  ApiKind.Unclp, BitKind.Command),
                Tuple.Create(@"UNCLP\d*",    ApiKind.Unclp, BitKind.Command),
                Tuple.Create(@"CLAMP\d*",    ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"CLP\d*",      ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"UNLOCK\d*",   ApiKind.Unclp, BitKind.Command),
                Tuple.Create(@"LOCK\d*",     ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"잠김단\d*",   ApiKind.Ok, BitKind.Observe),
                Tuple.Create(@"잠김완료\d*", ApiKind.Ok, BitKind.Observe),
                Tuple.Create(@"잠김\d*",     ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"풀림단\d*",   ApiKind.Ok, BitKind.Observe),
                Tuple.Create(@"풀림\d*",     ApiKind.Unclp, BitKind.Command),
                Tuple.Create(@"START\d*",    ApiKind.On,  BitKind.Command),
                Tuple.Create(@"STOP\d*",     ApiKind.Off, BitKind.Command),
                Tuple.Create(@"RUN\d*",      ApiKind.On,  BitKind.Command),
                Tuple.Create(@"DRV\d*",      ApiKind.On,  BitKind.Command),
                Tuple.Create(@"HALT\d*",     ApiKind.Off, BitKind.Command),
                Tuple.Create(@"CMD\d*",      ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"OUT\d*",      ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"SOL\d*",      ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"SV\d*",       ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"MV\d*",       ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"출력\d*",     ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"전진단\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"전진완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"전진\d*",     ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"후진단\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"후진완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"후진\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"상승단\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"상승완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"상승\d*",     ApiKind.Up,  BitKind.Command),
                Tuple.Create(@"하강단\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"하강완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"하강\d*",     ApiKind.Down, BitKind.Command),
                Tuple.Create(@"클램프완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"클램프\d*",   ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"언클램프완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"언클램프\d*",   ApiKind.Unclp, BitKind.Command),
                Tuple.Create(@"로딩완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"로딩\d*",     ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"취출완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"취출\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"투입완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"투입\d*",     ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"배출완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"배출\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"픽업\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"열림완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"열림\d*",     ApiKind.Open, BitKind.Command),
                Tuple.Create(@"닫힘완료\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"닫힘\d*",     ApiKind.Close, BitKind.Command),
                Tuple.Create(@"담힘\d*",     ApiKind.Close, BitKind.Command),
                Tuple.Create(@"완료\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"확인\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"검출\d*",     ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"기동\d*",     ApiKind.On,  BitKind.Command),
                Tuple.Create(@"정지\d*",     ApiKind.Off, BitKind.Command),
                Tuple.Create(@"회전\d*",     ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"前進完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"前進\d*",     ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"後退完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"後退\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"上昇端\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"上昇完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"上昇\d*",     ApiKind.Up,  BitKind.Command),
                Tuple.Create(@"下降端\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"下降完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"下降\d*",     ApiKind.Down, BitKind.Command),
                Tuple.Create(@"前進端\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"後退端\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"クランプ完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"クランプ\d*", ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"アンクランプ完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"アンクランプ\d*",   ApiKind.Unclp, BitKind.Command),
                Tuple.Create(@"投入完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"投入\d*",     ApiKind.Adv, BitKind.Command),
                Tuple.Create(@"排出完了\d*", ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"排出\d*",     ApiKind.Ret, BitKind.Command),
                Tuple.Create(@"開完了\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"開\d*",       ApiKind.Open, BitKind.Command),
                Tuple.Create(@"閉完了\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"閉\d*",       ApiKind.Close, BitKind.Command),
                Tuple.Create(@"起動\d*",     ApiKind.On,  BitKind.Command),
                Tuple.Create(@"停止\d*",     ApiKind.Off, BitKind.Command),
                Tuple.Create(@"回転\d*",     ApiKind.Cmd, BitKind.Command),
                Tuple.Create(@"LATCH\d*",    ApiKind.Set, BitKind.Command),
                Tuple.Create(@"SET\d*",      ApiKind.Set, BitKind.Command),
                Tuple.Create(@"RESET\d*",    ApiKind.Rst, BitKind.Command),
                Tuple.Create(@"RST\d*",      ApiKind.Rst, BitKind.Command),
                Tuple.Create(@"CLR\d*",      ApiKind.Rst, BitKind.Command),
                Tuple.Create(@"RESULT\d*",   ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"READY\d*",    ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"DONE\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"COMP\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"POSI\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"END\d*",      ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"EXIST\d*",    ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"HOME\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"OK\d*",       ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"SENS\d*",     ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"DET\d*",      ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"LS\d*",       ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"FB\d*",       ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"감지\d*",     ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"원점\d*",     ApiKind.Ok,  BitKind.Observe),
                Tuple.Create(@"알람\d*",     ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"과부하\d*",   ApiKind.Fb,  BitKind.Observe),
                Tuple.Create(@"스톱퍼\d*",   ApiKind.Clp, BitKind.Command),
                Tuple.Create(@"OFF\d*",      ApiKind.Off,  BitKind.Command),
                Tuple.Create(@"ON\d*",       ApiKind.On,   BitKind.Command),
            };

            // Compile each token as `_<TOKEN>$`, keeping the table order so first-match-wins holds.
            var mappings = SuffixDictionary.mappings;
            // Sized from `SuffixDictionary.mappings`, not from the `CommandPatterns` array just
            // built. One compiled entry exists per mapping, and a null `mappings` fails type
            // initialisation.
            var compiled = new Tuple<Regex, ApiKind, BitKind, string>[mappings.Length];
            // Walks indices in ascending order so position `i` in the result lines up with
            // position `i` in `mappings`. That alignment is what lets a first-match scan keep the
            // table's priority.
            for (int i = 0; i < compiled.Length; i++)
            {
                // Tuple deconstruction splits each mapping into its token fragment and its two
                // kind values.
                var (token, apiKind, bitKind) = mappings[i];
                // Wraps the token as `_TOKEN$`. For example, `ADV\d*` becomes `_ADV\d*$`, which
                // matches `CYL1_ADV2` and, with `IgnoreCase`, `cyl1_adv`, but not `CYL1_ADVX` or
                // `CYL1ADV`. The underscore anchor also keeps stems apart. For instance,
                // `_SET\d*$` does not match `X_RESET`, since the character before `SET` there is
                // `E`, not `_`. The token is concatenated as raw regex text, so any metacharacter
                // in a mapping acts as regex syntax. The source token is kept as the fourth item.
                compiled[i] = Tuple.Create(
                    new Regex("_" + token + "$", RegexOptions.IgnoreCase | RegexOptions.Compiled),
                    apiKind, bitKind, token);
            }
            // Published only after every slot is filled, so readers of this field never see a
            // partially built table.
            CompiledCommandPatterns = compiled;

            // Unlike the command tokens, these entries are complete regex strings that carry their
            // own leading `_` and trailing `$`. Only `_AUX` maps to `BitKind.Aux`; every other
            // entry maps to `Internal`. The last two entries are anchored with `^` and describe
            // the whole name. For example, `RESERVED POS 3` matches: `RESERVE[D]?` takes
            // `RESERVED`, and the repeated group then consumes ` `, `POS`, ` ` and `3`. A bare
            // `SPARE` also matches, with zero repetitions. This array is stored as strings only;
            // no regex is compiled from it in this constructor.
            InternalSuffixPatterns = new[]
            {
                Tuple.Create(@"_AUX\d*$",        BitKind.Aux),
                Tuple.Create(@"_ERR\d*$",        BitKind.Internal),
                Tuple.Create(@"_FLAG\d*$",       BitKind.Internal),
                Tuple.Create(@"_LAMP\d*$",       BitKind.Internal),
                Tuple.Create(@"_LED\d*$",        BitKind.Internal),
                Tuple.Create(@"_BUZ\d*$",        BitKind.Internal),
                Tuple.Create(@"_BUZZ\d*$",       BitKind.Internal),
                Tuple.Create(@"_DSP\d*$",        BitKind.Internal),
                Tuple.Create(@"_DEBUG\d*$",      BitKind.Internal),
                Tuple.Create(@"_TMP\d*$",        BitKind.Internal),
                Tuple.Create(@"_TEMP\d*$",       BitKind.Internal),
                Tuple.Create(@"_PROG\d*$",       BitKind.Internal),
                Tuple.Create(@"_INIT\d*$",       BitKind.Internal),
                Tuple.Create(@"_MEMO\d*$",       BitKind.Internal),
                Tuple.Create(@"_COND\d*$",       BitKind.Internal),
                Tuple.Create(@"_BFR\d*$",        BitKind.Internal),
                Tuple.Create(@"_SAFTY\d*$",      BitKind.Internal),
                Tuple.Create(@"_SAFETY\d*$",     BitKind.Internal),
                Tuple.Create(@"_ALARM\d*$",      BitKind.Internal),
                Tuple.Create(@"_COMP_NG\d*$",    BitKind.Internal),
                Tuple.Create(@"_ERR_NG\d*$",     BitKind.Internal),
                Tuple.Create(@"_RESULT_NG\d*$",  BitKind.Internal),
                Tuple.Create(@"_NG\d*$",         BitKind.Internal),
                Tuple.Create(@"_이상\d*$",       BitKind.Internal),
                Tuple.Create(@"_알람\d*$",       BitKind.Internal),
                Tuple.Create(@"_플래그\d*$",     BitKind.Internal),
                Tuple.Create(@"_램프\d*$",       BitKind.Internal),
                Tuple.Create(@"_경광등\d*$",     BitKind.Internal),
                Tuple.Create(@"_에러\d*$",       BitKind.Internal),
                Tuple.Create(@"_표시\d*$",       BitKind.Internal),
                Tuple.Create(@"_비상\d*$",       BitKind.Internal),
                Tuple.Create(@"_부저\d*$",       BitKind.Internal),
                Tuple.Create(@"_초기화\d*$",     BitKind.Internal),
                Tuple.Create(@"_불량\d*$",       BitKind.Internal),
                Tuple.Create(@"_임시\d*$",       BitKind.Internal),
                Tuple.Create(@"_예비\d*$",       BitKind.Internal),
                Tuple.Create(@"_영역\d*$",       BitKind.Internal),
                Tuple.Create(@"_기억\d*$",       BitKind.Internal),
                Tuple.Create(@"_저장\d*$",       BitKind.Internal),
                Tuple.Create(@"_SPARE\d*$",      BitKind.Internal),
                Tuple.Create(@"_UNUSABLE\d*$",   BitKind.Internal),
                Tuple.Create(@"_RESERVE[D]?\d*$", BitKind.Internal),
                Tuple.Create(@"_PROHIBITED\d*$", BitKind.Internal),
                Tuple.Create(@"_사용금지\d*$",   BitKind.Internal),
                Tuple.Create(@"_미사용\d*$",     BitKind.Internal),
                Tuple.Create(@"_사용안함\d*$",   BitKind.Internal),
                Tuple.Create(@"_NOT_USE\d*$",    BitKind.Internal),
                Tuple.Create(@"_未使用\d*$",     BitKind.Internal),
                Tuple.Create(@"^(SPARE|UNUSABLE|RESERVE[D]?|PROHIBITED|NOT[_ ]?USE)([_ \d\[\]()\-+./]|(SPARE|POS|FIXED|OFFSET|MAC|POSITION|AXIS|RESERVE[D]?))*$", BitKind.Internal),
                Tuple.Create(@"^(예비|사용금지|미사용|사용안함|未使用)([_ \d\[\]()\-+./]|(예비|영역|임시))*$", BitKind.Internal),
            };

            // Reference assignment: both names share one array, so no copy is made.
            ExclusionPatterns = SuffixDictionary.exclusionMappings;

            // Checked before `ExtraExclusionMappings.Length` is read just below. Without the
            // check, a null value would fail there with a less specific error.
            if (SuffixDictionary.ExtraExclusionMappings == null)
            {
                // Thrown from the static constructor, so callers see it wrapped in a
                // `TypeInitializationException`.
                throw new ArgumentNullException("array");
            }
            // Allocated as a new array whose length follows `ExtraExclusionMappings`.
            CompiledBitPatterns = new Tuple<Regex, BitKind>[SuffixDictionary.ExtraExclusionMappings.Length];

            // The loop bound is the length of `SuffixDictionary.CompiledExtraExclusions`, while
            // entries are read from `ExtraExclusionMappings`. That target array must already exist
            // and be no longer than the mappings array. Otherwise initialisation fails with a null
            // reference or an out-of-range index.
            for (int i = 0; i < SuffixDictionary.CompiledExtraExclusions.Length; i++)
            {
                // Each entry is deconstructed into a regex string and the kind it assigns.
                var (pattern, kind) = SuffixDictionary.ExtraExclusionMappings[i];
                // Writes into `SuffixDictionary`'s own array in place, replacing any existing
                // value at index `i`. The pattern text is used exactly as stored, with no
                // underscore or anchor added. Matching is case-insensitive, as it is for the
                // command regexes.
                SuffixDictionary.CompiledExtraExclusions[i] = Tuple.Create(
                    new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled), kind);
            }
            // Exposes the array just filled, so these compiled exclusions are reachable from both
            // `SignalPatternTables` and `SuffixDictionary`.
            CompiledInternalPatterns = SuffixDictionary.CompiledExtraExclusions;
        }
    }
}
