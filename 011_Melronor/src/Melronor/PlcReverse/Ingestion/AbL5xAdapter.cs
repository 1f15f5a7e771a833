using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class AbL5xAdapter
    {
        /// <summary>
        /// Upper bound on the input file size, 200 × 1024 × 1024 = 209,715,200 bytes; parseFile
        /// rejects anything strictly larger, so a file of exactly this size still gets parsed.
        /// </summary>
        internal const long MaxL5xBytes = 200L * 1024L * 1024L;

        /// <summary>
        /// Each read returns the single compiled Regex held by ParserSettings, so the pattern is
        /// built once and shared rather than rebuilt per call.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxToken => Patterns.ParserSettings.TokenPattern;

        /// <summary>
        /// Separator set used by splitDeviceApi; it is the same shared array on every read, so
        /// changing an element here would change splitting everywhere.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static char[] s_devApiSeps => Patterns.ParserSettings.Separators;

        /// <summary>
        /// Predicate over XElement that matches on the local name only, so any XML namespace on the
        /// element is ignored; the comparison is ordinal and case-sensitive, and the other element
        /// predicates below follow the same pattern.
        /// </summary>
        [Serializable]
        internal sealed class TextElementPredicate : FSharpFunc<XElement, bool>
        {
            internal TextElementPredicate()
            {
            }

            public override bool Invoke(XElement c)
            {
                return string.Equals(c.Name.LocalName, "Text");
            }

            /// <summary>
            /// One shared instance per predicate; the class holds no state, so reuse across calls
            /// and threads needs no locking.
            /// </summary>
            internal static readonly TextElementPredicate Instance = new TextElementPredicate();
        }

        [Serializable]
        internal sealed class RungElementPredicate : FSharpFunc<XElement, bool>
        {
            internal RungElementPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Rung");
            }

            internal static readonly RungElementPredicate Instance = new RungElementPredicate();
        }

        /// <summary>
        /// Tests the same local name as ProgramElementPredicate, and
        /// TagsNodePredicate/TagsElementPredicate and the three Tag predicates likewise duplicate
        /// each other; they are interchangeable in behaviour.
        /// </summary>
        [Serializable]
        internal sealed class ProgramNodePredicate : FSharpFunc<XElement, bool>
        {
            internal ProgramNodePredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Program");
            }

            internal static readonly ProgramNodePredicate Instance = new ProgramNodePredicate();
        }

        [Serializable]
        internal sealed class ProgramElementPredicate : FSharpFunc<XElement, bool>
        {
            internal ProgramElementPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Program");
            }

            internal static readonly ProgramElementPredicate Instance = new ProgramElementPredicate();
        }

        [Serializable]
        internal sealed class RoutineElementPredicate : FSharpFunc<XElement, bool>
        {
            internal RoutineElementPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Routine");
            }

            internal static readonly RoutineElementPredicate Instance = new RoutineElementPredicate();
        }

        [Serializable]
        internal sealed class TagsNodePredicate : FSharpFunc<XElement, bool>
        {
            internal TagsNodePredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Tags");
            }

            internal static readonly TagsNodePredicate Instance = new TagsNodePredicate();
        }

        [Serializable]
        internal sealed class TagElementPredicate : FSharpFunc<XElement, bool>
        {
            internal TagElementPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Tag");
            }

            internal static readonly TagElementPredicate Instance = new TagElementPredicate();
        }

        [Serializable]
        internal sealed class TagsElementPredicate : FSharpFunc<XElement, bool>
        {
            internal TagsElementPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Tags");
            }

            internal static readonly TagsElementPredicate Instance = new TagsElementPredicate();
        }

        [Serializable]
        internal sealed class ControllerElementPredicate : FSharpFunc<XElement, bool>
        {
            internal ControllerElementPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Controller");
            }

            internal static readonly ControllerElementPredicate Instance = new ControllerElementPredicate();
        }

        [Serializable]
        internal sealed class DescriptionElementPredicate : FSharpFunc<XElement, bool>
        {
            internal DescriptionElementPredicate()
            {
            }

            public override bool Invoke(XElement c)
            {
                return string.Equals(c.Name.LocalName, "Description");
            }

            internal static readonly DescriptionElementPredicate Instance = new DescriptionElementPredicate();
        }

        /// <summary>
        /// Rejects null, empty and whitespace-only strings, so a string of spaces counts as blank.
        /// </summary>
        [Serializable]
        internal sealed class NonBlankStringPredicate : FSharpFunc<string, bool>
        {
            internal NonBlankStringPredicate()
            {
            }

            public override bool Invoke(string s)
            {
                return !string.IsNullOrWhiteSpace(s);
            }

            internal static readonly NonBlankStringPredicate Instance = new NonBlankStringPredicate();
        }

        [Serializable]
        internal sealed class TagLeafPredicate : FSharpFunc<XElement, bool>
        {
            internal TagLeafPredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Tag");
            }

            internal static readonly TagLeafPredicate Instance = new TagLeafPredicate();
        }

        [Serializable]
        internal sealed class TagNodePredicate : FSharpFunc<XElement, bool>
        {
            internal TagNodePredicate()
            {
            }

            public override bool Invoke(XElement x)
            {
                return string.Equals(x.Name.LocalName, "Tag");
            }

            internal static readonly TagNodePredicate Instance = new TagNodePredicate();
        }

        /// <summary>
        /// Returns the text before idx and the text after it, dropping the character at idx itself;
        /// the Min and Max clamps keep Substring in range, e.g. idx = -1 gives an empty head and
        /// the whole string as tail. unitVar is not read.
        /// </summary>
        internal static Tuple<string, string> SplitAroundIndex(string trimmed, int idx, Unit unitVar)
        {
            int headEnd = Math.Min(idx - 1, trimmed.Length - 1);
            int headLength = headEnd + 1;
            string head = headLength <= 0 ? string.Empty : trimmed.Substring(0, headLength);
            int tailStart = Math.Max(idx + 1, 0);
            int tailLength = trimmed.Length - tailStart;
            string tail = tailLength <= 0 ? string.Empty : trimmed.Substring(tailStart, tailLength);
            return new Tuple<string, string>(head, tail);
        }

        /// <summary>
        /// Splits a tag name into a device part and an api part at the last separator, after
        /// removing a trailing "_O" or "_I" suffix. For example, "Conveyor_Motor_O" loses "_O" to
        /// give "Conveyor_Motor", the last '_' is at index 8, and the result is ("Conveyor",
        /// "Motor").
        /// </summary>
        internal static Tuple<string, string> splitDeviceApi(string name)
        {
            string t;
            if (string.IsNullOrWhiteSpace(name))
            {
                t = "";
            }
            else if (name.EndsWith("_O", StringComparison.OrdinalIgnoreCase) || name.EndsWith("_I", StringComparison.OrdinalIgnoreCase))
            {
                // Keeps Length − 2 characters, which cuts exactly the two-character suffix; a name
                // that is only "_O" becomes empty. This branch does not Trim, unlike the else
                // branch.
                int end = Math.Min(name.Length - 3, name.Length - 1);
                int length = end + 1;
                t = length <= 0 ? string.Empty : name.Substring(0, length);
            }
            else
            {
                t = name.Trim();
            }
            int num = t.LastIndexOfAny(s_devApiSeps);
            // A separator at position 0 or as the last character would leave an empty side, so the
            // name is then returned whole with an empty api.
            if (num > 0 && num < t.Length - 1)
            {
                return SplitAroundIndex(t, num, null);
            }
            return new Tuple<string, string>(t, "");
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static IoKind inferIoKind(string name, string aliasFor, string externalAccess)
        {
            string a = string.IsNullOrWhiteSpace(aliasFor) ? "" : aliasFor.ToUpperInvariant();
            string text = name.ToUpperInvariant();
            if (a.Contains(":I") || (a.StartsWith("LOCAL:") && a.Contains(":I")))
            {
                return IoKind.In;
            }
            if (a.Contains(":O") || (a.StartsWith("LOCAL:") && a.Contains(":O")))
            {
                return IoKind.Out;
            }
            // A "_I" suffix on the name alone is enough to make the tag an input, even when the
            // alias says nothing about direction.
            if (text.EndsWith("_I") || text.EndsWith("_IN") || text.EndsWith("_FB") || text.EndsWith("_LS"))
            {
                return IoKind.In;
            }
            if (text.EndsWith("_O") || text.EndsWith("_OUT") || text.EndsWith("_CMD") || text.EndsWith("_SOL"))
            {
                return IoKind.Out;
            }
            if (externalAccess.Equals("Read Only", StringComparison.OrdinalIgnoreCase))
            {
                return IoKind.In;
            }
            return IoKind.Memory;
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpList<IlInstruction> parseRllText(int rungNum, string text)
        {
            List<IlInstruction> list = new List<IlInstruction>();
            if (!string.IsNullOrWhiteSpace(text))
            {
                TokenizeRllText(rungNum, text, list, null);
            }
            return SeqModule.ToList(list);
        }

        /// <summary>
        /// Builds one NormalizedTag from a tag element and appends it, unless its full path was
        /// already seen. For example, prefix "MainProgram" and name "Valve_Open_CMD" give path
        /// "MainProgram.Valve_Open_CMD", kind Out from the "_CMD" suffix, and device/api
        /// ("Valve_Open", "CMD").
        /// </summary>
        internal static void AddNormalizedTag(List<NormalizedTag> tags, HashSet<string> seen, string prefix, XElement el, string nameAttr, Unit unitVar)
        {
            string fullPath = string.IsNullOrWhiteSpace(prefix) ? nameAttr : string.Concat(prefix, ".", nameAttr);
            XAttribute aliasAttribute = el.Attribute(XName.Get("AliasFor"));
            string aliasFor = aliasAttribute == null ? "" : aliasAttribute.Value.Trim();
            XAttribute accessAttribute = el.Attribute(XName.Get("ExternalAccess"));
            string externalAccess = accessAttribute == null ? "" : accessAttribute.Value.Trim();
            // Only the first Description child is used. Its text is trimmed, and an empty or
            // whitespace result leaves description as None, which is null in the F# option
            // representation checked below.
            FSharpOption<XElement> descriptionElement = SeqModule.TryFind(DescriptionElementPredicate.Instance, el.Elements());
            FSharpOption<string> description = null;
            if (descriptionElement != null)
            {
                string descriptionText = descriptionElement.Value.Value.Trim();
                if (!string.IsNullOrWhiteSpace(descriptionText))
                {
                    description = FSharpOption<string>.Some(descriptionText);
                }
            }
            // Direction and device/api come from the bare name, not the prefixed path, so the same
            // tag name gets the same classification in every program scope.
            IoKind ioKind = inferIoKind(nameAttr, aliasFor, externalAccess);
            Tuple<string, string> tuple = splitDeviceApi(nameAttr);
            string device = tuple.Item1;
            string api = tuple.Item2;
            // Without an alias the tag stands for itself, so its full path is recorded as the
            // target.
            string aliasTarget = string.IsNullOrWhiteSpace(aliasFor) ? fullPath : aliasFor;
            // The check on seen makes the first element with a given full path win; later
            // duplicates are dropped silently. The shared list and set must therefore be passed
            // through every call for one parse.
            if (seen.Add(fullPath))
            {
                // If the split leaves an empty device, for example a name of only "_I", the raw
                // name is used so the device field is never blank.
                tags.Add(new NormalizedTag(string.IsNullOrWhiteSpace(device) ? nameAttr : device, api, ioKind, aliasTarget, fullPath, description));
            }
        }

        internal static void AddTagFromElement(List<NormalizedTag> tags, HashSet<string> seen, string prefix, XElement el)
        {
            // Elements with a missing or blank Name attribute are skipped rather than reported, so
            // unnamed tags never reach the output list.
            XAttribute xAttribute = el.Attribute(XName.Get("Name"));
            string text = xAttribute == null ? "" : xAttribute.Value.Trim();
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            AddNormalizedTag(tags, seen, prefix, el, text, null);
        }

        /// <summary>
        /// Entry point that validates the path before any parsing. A blank or missing path returns
        /// an Error naming the path. A file over MaxL5xBytes returns an Error with its size in
        /// whole megabytes, e.g. 314,572,800 bytes is shown as 300. Otherwise ParseL5xCore produces
        /// the result.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return FSharpResult<LsplcParseResult, string>.NewError("파일 없음: " + filePath);
            }
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Length > MaxL5xBytes)
            {
                return FSharpResult<LsplcParseResult, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, long>("L5X 파일이 너무 큽니다 (%P() MB > 200 MB)", new object[1] { fileInfo.Length / 1048576L }, null)));
            }
            return ParseL5xCore(filePath, null);
        }
    }
}
namespace Patterns
{
    internal static class ParserSettings
    {
        internal static readonly Regex TokenPattern;

        internal static readonly char[] Separators;

        static ParserSettings()
        {
            // Matches an identifier immediately followed by a parenthesised argument list that
            // contains no inner parentheses. For example, "XIC(Start)" gives group 1 "XIC" and
            // group 2 "Start"; in "A(B(C))" only "B(C)" matches.
            TokenPattern = new Regex("([A-Za-z_][A-Za-z0-9_]*)\\(([^()]*)\\)", RegexOptions.Compiled);
            // These three characters are the split points splitDeviceApi searches for with
            // LastIndexOfAny, so the rightmost of any of them wins.
            Separators = new char[3] { '_', '.', ':' };
        }
    }
}
