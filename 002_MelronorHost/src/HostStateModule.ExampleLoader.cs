/*
 * Supplies the small function objects that the host's example catalogue passes to F# list
 * functions. Fixture lookup runs from FixtureResolver, which asks TryLoadFixture for a fixture by
 * the spec's name. CandidateFileSearch tries (file name, language) pairs in one directory through
 * CandidateFileLoader, and the first file that exists wins. ExampleLoader builds entries from the
 * repository's examples folder instead. The predicates match a requested name against entries
 * exactly or loosely, keep error diagnostics, or read a language version from JSON, and the
 * curried wrappers only forward arguments to inner functions.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ExampleSpec = System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>, string, string>;
using ExampleEntry = System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>, string, string, string, string, string, System.Tuple<Microsoft.FSharp.Collections.FSharpList<string>>>;
using FixtureFile = System.Tuple<string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>;

namespace Melronor.Host;

public static partial class HostStateModule
{
    /// <summary>
    /// Partial application passes the first string to the inner curried function and returns the
    /// remaining one-argument function wrapped in a StringMapperChain, not the bare inner result.
    /// </summary>
    internal sealed class CurriedPathWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

        internal CurriedPathWrapper(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> applied = InnerFunction.Invoke(value);
            return new StringMapperChain(applied);
        }
    }

    /// <summary>True when the directory holds the language-suffixed file, or for Korean the plain file.</summary>
    internal sealed class LocaleFileExistsCheck : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Only the exact, case-sensitive value "ko" enables the plain-file fallback, so "KO" or
        /// "en" never looks for the plain name.
        /// </summary>
        public string Language;
        public string suffixed;
        public string fallbackPlain;

        internal LocaleFileExistsCheck(string language, string suffixed, string fallbackPlain)
        {
            Language = language;
            this.suffixed = suffixed;
            this.fallbackPlain = fallbackPlain;
        }

        public override bool Invoke(string dir)
        {
            // The suffixed name is tried first and wins for any language. With Language "en", a
            // missing suffixed file gives false even when the plain file exists.
            if (File.Exists(Path.Combine(dir, suffixed)))
            {
                return true;
            }
            if (string.Equals(Language, "ko"))
            {
                return File.Exists(Path.Combine(dir, fallbackPlain));
            }
            return false;
        }
    }

    /// <summary>
    /// A pure pass-through: the result is whatever the inner function returns for the same string.
    /// </summary>
    internal sealed class StringFuncForwarder5 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;

        internal StringFuncForwarder5(FSharpFunc<string, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(string value)
        {
            return InnerFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Applying both arguments gives the same string as calling the inner function directly,
    /// because the second stage is only wrapped in a forwarder.
    /// </summary>
    internal sealed class CurriedStringWrapper2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

        internal CurriedStringWrapper2(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> applied = InnerFunction.Invoke(value);
            return new StringFuncForwarder5(applied);
        }
    }

    /// <summary>Reads a candidate (file name, language) from one directory when the file exists.</summary>
    internal sealed class CandidateFileLoader : FSharpFunc<Tuple<string, string>, FSharpOption<FixtureFile>>
    {
        /// <summary>
        /// Copied unchanged into the fourth item of every FixtureFile this loader returns; it plays
        /// no part in choosing which file to read.
        /// </summary>
        public FSharpList<string> availableLangs;
        public string dir;

        internal CandidateFileLoader(FSharpList<string> availableLangs, string dir)
        {
            this.availableLangs = availableLangs;
            this.dir = dir;
        }

        /// <summary>
        /// The pair's second item is the language tag for that file, and it becomes the third item
        /// of the result.
        /// </summary>
        public override FSharpOption<FixtureFile> Invoke(Tuple<string, string> tupledArg)
        {
            string fileName = tupledArg.Item1;
            string fileLang = tupledArg.Item2;
            string path = Path.Combine(dir, fileName);
            if (!File.Exists(path))
            {
                // A null FSharpOption is F# None, which makes the calling TryPick move on to the
                // next candidate pair.
                return null;
            }
            // The whole file is read as UTF-8 on the first hit. Any I/O exception from the read
            // escapes through TryPick instead of moving on to the next candidate.
            string content = File.ReadAllText(path, Encoding.UTF8);
            return FSharpOption<FixtureFile>.Some(new FixtureFile(fileName, content, fileLang, availableLangs));
        }
    }

    /// <summary>Picks the first candidate file found in the given directory.</summary>
    internal sealed class CandidateFileSearch : FSharpFunc<string, FSharpOption<FixtureFile>>
    {
        public FSharpList<string> availableLangs;
        public FSharpList<Tuple<string, string>> fileCandidates;

        internal CandidateFileSearch(FSharpList<string> availableLangs, FSharpList<Tuple<string, string>> fileCandidates)
        {
            this.availableLangs = availableLangs;
            this.fileCandidates = fileCandidates;
        }

        public override FSharpOption<FixtureFile> Invoke(string dir)
        {
            // TryPick stops at the first Some, so the order of fileCandidates is the priority
            // order. If the first pair's file is missing and the second's exists, the second is
            // returned and later pairs are never checked.
            return ListModule.TryPick(new CandidateFileLoader(availableLangs, dir), fileCandidates);
        }
    }

    /// <summary>Turns an example spec into an entry backed by a fixture file, if one is found.</summary>
    internal sealed class FixtureResolver : FSharpFunc<ExampleSpec, FSharpOption<ExampleEntry>>
    {
        /// <summary>
        /// Both fields pass unchanged to TryLoadFixture for every spec this resolver sees.
        /// </summary>
        public string lang;
        public FSharpList<string> fixtureDirCandidates;

        internal FixtureResolver(string lang, FSharpList<string> fixtureDirCandidates)
        {
            this.lang = lang;
            this.fixtureDirCandidates = fixtureDirCandidates;
        }

        public override FSharpOption<ExampleEntry> Invoke(ExampleSpec tupledArg)
        {
            string name = tupledArg.Item1;
            FSharpList<string> aliases = tupledArg.Item2;
            string title = tupledArg.Item3;
            string category = tupledArg.Item4;
            // The lookup uses only the spec's name. Aliases, title and category are copied into
            // the entry but never used to find the file.
            FSharpOption<FixtureFile> fixture = TryLoadFixture(lang, fixtureDirCandidates, name);
            // Without a fixture the spec yields None, so it produces no entry at all rather than
            // one with empty content.
            if (fixture == null)
            {
                return null;
            }
            FixtureFile found = fixture.Value;
            // Entry layout: name, aliases, found file name, title, category, file content, the
            // language of the file actually found, then the available languages. The eighth slot
            // of a System.Tuple must itself be a tuple, so the list is wrapped in a one-item
            // Tuple.
            return FSharpOption<ExampleEntry>.Some(new ExampleEntry(
                name, aliases, found.Item1, title, category, found.Item2, found.Item3,
                new Tuple<FSharpList<string>>(found.Item4)));
        }
    }

    /// <summary>Applies one (placeholder, replacement) pair to the accumulated text.</summary>
    internal sealed class PlaceholderReplacer : OptimizedClosures.FSharpFunc<string, Tuple<string, string>, string>
    {
        internal PlaceholderReplacer()
        {
        }

        /// <summary>
        /// A fold step. Each pair is applied to the output of the previous ones, so order matters:
        /// ("A","B") followed by ("B","C") turns "A" into "C". String.Replace replaces every
        /// ordinal occurrence and throws on an empty placeholder.
        /// </summary>
        public override string Invoke(string acc, Tuple<string, string> tupledArg)
        {
            string placeholder = tupledArg.Item1;
            string replacement = tupledArg.Item2;
            return acc.Replace(placeholder, replacement);
        }

        /// <summary>
        /// Stateless, so a single shared instance serves every fold.
        /// </summary>
        internal static readonly PlaceholderReplacer Instance = new PlaceholderReplacer();
    }

    /// <summary>Loads an example from the repository's examples folder.</summary>
    internal sealed class ExampleLoader : FSharpFunc<ExampleSpec, FSharpOption<ExampleEntry>>
    {
        public HostState @this;
        public string lang;

        public override FSharpOption<ExampleEntry> Invoke(ExampleSpec tupledArg)
        {
            string name = tupledArg.Item1;
            FSharpList<string> aliases = tupledArg.Item2;
            string title = tupledArg.Item3;
            string category = tupledArg.Item4;
            // Only the exact category "st-expression" selects the subfolder. Name "x" with that
            // category gives "examples/st-expression/x.ds2", and any other category gives
            // "examples/x.ds2".
            string relativePath = string.Equals(category, "st-expression")
                ? string.Concat("examples/st-expression/", name, ".ds2")
                : string.Concat("examples/", name, ".ds2");
            string path = @this.resolveRepoAssetPath(relativePath);
            // A missing file yields None, so the spec produces no entry.
            if (!File.Exists(path))
            {
                return null;
            }
            string source = File.ReadAllText(path, Encoding.UTF8);
            // Only this example is offered in two languages. Exactly "en" runs LocalizeLabels over
            // the source and reports "en". Any other lang value keeps the original text and
            // reports "ko". Either way the available list is ["ko"; "en"].
            if (string.Equals(name, "robot-assembly-cell-v2"))
            {
                bool english = string.Equals(lang, "en");
                string shownLang = english ? "en" : "ko";
                string content = english ? LocalizeLabels(source) : source;
                return FSharpOption<ExampleEntry>.Some(new ExampleEntry(
                    name, aliases, Path.GetFileName(path), title, category, content, shownLang,
                    new Tuple<FSharpList<string>>(FSharpList<string>.Cons("ko", FSharpList<string>.Cons("en", FSharpList<string>.Empty)))));
            }
            // Every other example is reported as Korean-only, with available languages ["ko"],
            // whatever lang was requested.
            return FSharpOption<ExampleEntry>.Some(new ExampleEntry(
                name, aliases, Path.GetFileName(path), title, category, source, "ko",
                new Tuple<FSharpList<string>>(FSharpList<string>.Cons("ko", FSharpList<string>.Empty))));
        }
    }

    internal sealed class DiagnosticFilters : FSharpFunc<Diagnostic, bool>
    {
        internal DiagnosticFilters()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // Keeps only diagnostics whose severity is "error" ignoring case, so "Error" and
            // "ERROR" pass and "warning" does not.
            return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stateless, so one shared instance is reused.
        /// </summary>
        internal static readonly DiagnosticFilters Instance = new DiagnosticFilters();
    }

    /// <summary>
    /// Forwards each call unchanged to the inner function.
    /// </summary>
    internal sealed class StringFuncAdapter : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;

        internal StringFuncAdapter(FSharpFunc<string, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(string value)
        {
            return InnerFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Same currying shape as CurriedStringWrapper2, but the second stage is wrapped in
    /// StringFuncAdapter.
    /// </summary>
    internal sealed class CurriedStringAdapter2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

        internal CurriedStringAdapter2(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> applied = InnerFunction.Invoke(value);
            return new StringFuncAdapter(applied);
        }
    }

    internal sealed class LowercaseContainsMatcher : FSharpFunc<string, bool>
    {
        public string Needle;

        internal LowercaseContainsMatcher(string needle)
        {
            Needle = needle;
        }

        /// <summary>
        /// Only the text is lowercased before the substring test, so Needle must already be
        /// lowercase to match anything with capitals in it.
        /// </summary>
        public override bool Invoke(string text)
        {
            return text.ToLowerInvariant().Contains(Needle);
        }
    }

    internal sealed class NormalizedNameMatcher : FSharpFunc<string, bool>
    {
        public string reqNorm;
        public string cleanNorm;

        internal NormalizedNameMatcher(string reqNorm, string cleanNorm)
        {
            this.reqNorm = reqNorm;
            this.cleanNorm = cleanNorm;
        }

        public override bool Invoke(string alias)
        {
            // The alias is lowered and compared ordinally with both normalized forms. An alias
            // matches if it equals either one.
            string lowered = alias.ToLowerInvariant();
            return string.Equals(lowered, reqNorm) || string.Equals(lowered, cleanNorm);
        }
    }

    /// <summary>Exact match of the requested name against the example's name, file name or aliases.</summary>
    internal sealed class ExampleMatchPredicate : FSharpFunc<ExampleEntry, bool>
    {
        public string reqNorm;
        public string cleanNorm;

        internal ExampleMatchPredicate(string reqNorm, string cleanNorm)
        {
            this.reqNorm = reqNorm;
            this.cleanNorm = cleanNorm;
        }

        public override bool Invoke(ExampleEntry tupledArg)
        {
            string name = tupledArg.Item1;
            FSharpList<string> aliases = tupledArg.Item2;
            string fileName = tupledArg.Item3;
            // Five direct checks run before any alias is examined. For file "demo.ds2", reqNorm
            // "demo" matches through the extension-less file name, and cleanNorm "demo" matches
            // because "demo" + ".ds2" equals the lowered file name.
            if (string.Equals(name.ToLowerInvariant(), reqNorm)
                || string.Equals(fileName.ToLowerInvariant(), reqNorm)
                || string.Equals(Path.GetFileNameWithoutExtension(fileName).ToLowerInvariant(), reqNorm)
                || string.Equals(name.ToLowerInvariant(), cleanNorm)
                || string.Equals(fileName.ToLowerInvariant(), string.Concat(cleanNorm, ".ds2")))
            {
                return true;
            }
            // Aliases are scanned only when none of the direct checks succeed.
            return ListModule.Exists(new NormalizedNameMatcher(reqNorm, cleanNorm), aliases);
        }
    }

    internal sealed class CleanNameContainsMatcher : FSharpFunc<string, bool>
    {
        public string cleanNorm;

        internal CleanNameContainsMatcher(string cleanNorm)
        {
            this.cleanNorm = cleanNorm;
        }

        public override bool Invoke(string alias)
        {
            string lowered = alias.ToLowerInvariant();
            // Containment is tested both ways: alias "cell" matches cleanNorm "robot-cell", and
            // alias "robot-cell" matches cleanNorm "cell". An empty alias, or an empty cleanNorm,
            // matches every time.
            return lowered.Contains(cleanNorm) || cleanNorm.Contains(lowered);
        }
    }

    /// <summary>Loose match of the requested name against the example's name, title or aliases.</summary>
    internal sealed class ExampleContainsPredicate : FSharpFunc<ExampleEntry, bool>
    {
        public string cleanNorm;

        internal ExampleContainsPredicate(string cleanNorm)
        {
            this.cleanNorm = cleanNorm;
        }

        public override bool Invoke(ExampleEntry tupledArg)
        {
            string name = tupledArg.Item1;
            FSharpList<string> aliases = tupledArg.Item2;
            string title = tupledArg.Item4;
            string lowered = name.ToLowerInvariant();
            // The name is compared by containment both ways, but the title only by the title
            // containing cleanNorm. The file name is not consulted, unlike the exact predicates.
            // cleanNorm "robot" matches name "robot-assembly-cell-v2".
            if (lowered.Contains(cleanNorm) || cleanNorm.Contains(lowered) || title.ToLowerInvariant().Contains(cleanNorm))
            {
                return true;
            }
            // The alias scan runs only when neither the name nor the title matched.
            return ListModule.Exists(new CleanNameContainsMatcher(cleanNorm), aliases);
        }
    }

    internal sealed class TutorialBasicPredicate : FSharpFunc<ExampleEntry, bool>
    {
        internal TutorialBasicPredicate()
        {
        }

        public override bool Invoke(ExampleEntry tupledArg)
        {
            string name = tupledArg.Item1;
            // Exact, case-sensitive comparison against the two names; "Basic" does not match.
            return string.Equals(name, "tutorial-basic") || string.Equals(name, "basic");
        }

        internal static readonly TutorialBasicPredicate Instance = new TutorialBasicPredicate();
    }

    /// <summary>
    /// Forwards each call unchanged to the inner function.
    /// </summary>
    internal sealed class StringFuncBridge : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;

        internal StringFuncBridge(FSharpFunc<string, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(string value)
        {
            return InnerFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Same currying shape as the other two-string wrappers, ending in StringFuncBridge.
    /// </summary>
    internal sealed class CurriedStringBinder2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

        internal CurriedStringBinder2(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> applied = InnerFunction.Invoke(value);
            return new StringFuncBridge(applied);
        }
    }

    internal sealed class RequestedNameMatcher : FSharpFunc<string, bool>
    {
        public string reqNorm;

        internal RequestedNameMatcher(string reqNorm)
        {
            this.reqNorm = reqNorm;
        }

        public override bool Invoke(string alias)
        {
            return string.Equals(alias.ToLowerInvariant(), reqNorm);
        }
    }

    /// <summary>Exact match of the requested name against the example's name, file name or aliases.</summary>
    internal sealed class ExampleNameMatchPredicate : FSharpFunc<ExampleEntry, bool>
    {
        public string reqNorm;

        internal ExampleNameMatchPredicate(string reqNorm)
        {
            this.reqNorm = reqNorm;
        }

        public override bool Invoke(ExampleEntry tupledArg)
        {
            string name = tupledArg.Item1;
            FSharpList<string> aliases = tupledArg.Item2;
            string fileName = tupledArg.Item3;
            // Narrower than ExampleMatchPredicate: only reqNorm is tried, with no cleanNorm forms
            // and no ".ds2" suffixing.
            if (string.Equals(name.ToLowerInvariant(), reqNorm)
                || string.Equals(fileName.ToLowerInvariant(), reqNorm)
                || string.Equals(Path.GetFileNameWithoutExtension(fileName).ToLowerInvariant(), reqNorm))
            {
                return true;
            }
            // The alias scan runs only when the name and file name checks fail, and compares each
            // lowercased alias with reqNorm.
            return ListModule.Exists(new RequestedNameMatcher(reqNorm), aliases);
        }
    }

    /// <summary>
    /// The last stage of the format chain: the long argument goes to the inner function and its
    /// string comes back unchanged.
    /// </summary>
    internal sealed class LongToStringForwarder : FSharpFunc<long, string>
    {
        public FSharpFunc<long, string> InnerFunction;

        internal LongToStringForwarder(FSharpFunc<long, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(long value)
        {
            return InnerFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the int argument, then wraps what is left so that the long argument also passes
    /// through a forwarder.
    /// </summary>
    internal sealed class IntLongStringAdapter : FSharpFunc<int, FSharpFunc<long, string>>
    {
        public FSharpFunc<int, FSharpFunc<long, string>> InnerFunction;

        internal IntLongStringAdapter(FSharpFunc<int, FSharpFunc<long, string>> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override FSharpFunc<long, string> Invoke(int value)
        {
            FSharpFunc<long, string> applied = InnerFunction.Invoke(value);
            return new LongToStringForwarder(applied);
        }
    }

    /// <summary>
    /// Outer stage of a three-argument curried string, int, long formatter. Each stage wraps the
    /// next, so applying all three arguments gives exactly the inner function's string.
    /// </summary>
    internal sealed class CurriedFormatBinder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<long, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<long, string>>> InnerFunction;

        internal CurriedFormatBinder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<long, string>>> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override FSharpFunc<int, FSharpFunc<long, string>> Invoke(string value)
        {
            FSharpFunc<int, FSharpFunc<long, string>> applied = InnerFunction.Invoke(value);
            return new IntLongStringAdapter(applied);
        }
    }

    internal sealed class ErrorSeverityPredicate3 : FSharpFunc<Diagnostic, bool>
    {
        internal ErrorSeverityPredicate3()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // Same test as DiagnosticFilters: a case-insensitive match of the severity with
            // "error".
            return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly ErrorSeverityPredicate3 Instance = new ErrorSeverityPredicate3();
    }

    /// <summary>Reads "languageVersion" from the object stored under the given key.</summary>
    internal sealed class LanguageVersionLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject result;

        internal LanguageVersionLookup(JsonObject result)
        {
            this.result = result;
        }

        public override FSharpOption<string> Invoke(string key)
        {
            // A missing key, a value that is not a JSON object, or an absent or JSON-null
            // "languageVersion" all give None. GetValue<string> throws if the value is present but
            // is not a JSON string, for example a number.
            if (result[key] is JsonObject entry && entry["languageVersion"] != null)
            {
                return FSharpOption<string>.Some(entry["languageVersion"].GetValue<string>());
            }
            return null;
        }
    }
}
