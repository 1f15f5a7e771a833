/*
 * Function objects, each an FSharpFunc subclass, that the engine hands to F# collection functions
 * (ListModule, ArrayModule, SeqModule) while parsing endpoint text, dimension declarations and
 * flow and work references. Endpoint text flows through EndpointParser, which strips one outer
 * parenthesis pair, splits on commas and sends each piece through EndpointItemParser to
 * ParseEndpointItem, then wraps one result as a single endpoint and several as a group. Flow
 * tuples of name, flag and work declarations become name sets through FlowWorkNamesBuilder and
 * work-to-flow pairs through WorkPairMapper, while SingleDistinctPairFinder keeps a key only when
 * its pairs agree on one value. The curried link classes apply a function that returns functions
 * one string at a time, keeping each stage typed as FSharpFunc. Instances keep only what their
 * constructors receive, and those needing nothing are shared through a static singleton field.
 */
namespace Melronor.Aas;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class AasxPackageEngine
{
    internal sealed partial class CallTargetRewriter : FSharpFunc<Tuple<string, bool, FSharpList<string>, FSharpList<string>>, Tuple<string, bool, FSharpList<string>, FSharpList<string>>>
    {
        /// <summary>
        /// The map is not read here; each Invoke hands it to a new CallTargetResolver that decides
        /// which targets survive.
        /// </summary>
        internal CallTargetRewriter(FSharpMap<int, string> callTargetByIdx)
        {
            this.callTargetByIdx = callTargetByIdx;
        }

        /// <summary>
        /// Only the third element changes: ListModule.Choose runs CallTargetResolver over the
        /// targets, drops any for which it returns None and keeps the rest in their original order.
        /// The name, the flag and the fourth list pass through untouched.
        /// </summary>
        public override Tuple<string, bool, FSharpList<string>, FSharpList<string>> Invoke(Tuple<string, bool, FSharpList<string>, FSharpList<string>> tupledArg)
        {
            var name = tupledArg.Item1;
            var flag = tupledArg.Item2;
            var targets = tupledArg.Item3;
            var rest = tupledArg.Item4;
            return new Tuple<string, bool, FSharpList<string>, FSharpList<string>>(name, flag, ListModule.Choose<string, string>(new CallTargetResolver(callTargetByIdx), targets), rest);
        }
    }

    [Serializable]
    internal sealed class ConsWhenNonEmpty : FSharpFunc<Tuple<string, bool, FSharpList<string>, FSharpList<string>>, FSharpList<string>>
    {
        internal static readonly ConsWhenNonEmpty ConsWhenNonEmptyInstance = new ConsWhenNonEmpty();

        internal ConsWhenNonEmpty()
        {
        }

        /// <summary>
        /// Yields the name followed by its targets, or an empty list when there are no targets, so
        /// collecting the results makes a target-less entry vanish entirely. Example: ("A", _,
        /// ["x"; "y"], _) gives ["A"; "x"; "y"], while ("B", _, [], _) gives [].
        /// </summary>
        public override FSharpList<string> Invoke(Tuple<string, bool, FSharpList<string>, FSharpList<string>> tupledArg)
        {
            var name = tupledArg.Item1;
            var targets = tupledArg.Item3;
            if (targets.IsEmpty)
            {
                return FSharpList<string>.Empty;
            }
            return FSharpList<string>.Cons(name, targets);
        }
    }

    [Serializable]
    internal sealed class NestedNameQualifier : FSharpFunc<string, FSharpOption<string>>
    {
        /// <summary>
        /// Chooses the reserved keyword set passed to QuotePath for both halves of the result.
        /// </summary>
        public string langVer;
        /// <summary>
        /// The full dotted reference that each candidate name sn is matched against.
        /// </summary>
        public string Target;

        internal NestedNameQualifier(string langVer, string target)
        {
            this.langVer = langVer;
            this.Target = target;
        }

        /// <summary>
        /// Returns Target split after the prefix sn and quoted as two parts, or None when sn is not
        /// followed by '[' or '.'. The match is ordinal and case-sensitive, and the separator is
        /// required, so sn "Pump" does not match "PumpX.Speed".
        /// </summary>
        public override FSharpOption<string> Invoke(string sn)
        {
            if (Target.StartsWith(sn + "[", StringComparison.Ordinal))
            {
                // The search starts at the '[' itself. Example: sn "Pump", Target "Pump[2].Speed"
                // gives closeIdx 6, which exceeds 4, and Target[7] is '.', so the halves are
                // "Pump[2]" and "Speed". A missing ']' returns -1 and fails the first test.
                int closeIdx = Target.IndexOf(']', sn.Length);
                if (closeIdx > sn.Length && closeIdx + 1 < Target.Length && Target[closeIdx + 1] == '.')
                {
                    return FSharpOption<string>.Some(QuotePath(Melronor.Core.CoreEngine.ReservedKeywordsFor(langVer), Target.Substring(0, closeIdx + 1)) + "." + QuotePath(Melronor.Core.CoreEngine.ReservedKeywordsFor(langVer), Target.Substring(closeIdx + 2)));
                }
                // An indexed prefix with nothing or no dot after the ']' (for example "Pump[2]"
                // alone) ends here with None; the plain-dot form below is not tried.
                return null;
            }
            // Example: sn "Pump", Target "Pump.Speed" yields the quoted "Pump", a dot, then the
            // quoted "Speed". Everything after the first separator stays in the second half, dots
            // included.
            if (Target.StartsWith(sn + ".", StringComparison.Ordinal))
            {
                return FSharpOption<string>.Some(QuotePath(Melronor.Core.CoreEngine.ReservedKeywordsFor(langVer), sn) + "." + QuotePath(Melronor.Core.CoreEngine.ReservedKeywordsFor(langVer), Target.Substring(sn.Length + 1)));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, JsonArray>, string>
    {
        internal static readonly FirstItemSelector FirstItemSelectorInstance = new FirstItemSelector();

        internal FirstItemSelector()
        {
        }

        /// <summary>
        /// Keeps only the string key of the pair; the JsonArray is ignored.
        /// </summary>
        public override string Invoke(Tuple<string, JsonArray> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    [Serializable]
    internal sealed class LengthComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal static readonly LengthComparer LengthComparerInstance = new LengthComparer();

        internal LengthComparer()
        {
        }

        /// <summary>
        /// Returns 1 when right is longer, -1 when left is longer and 0 on equal length, so sorting
        /// with it puts longer strings first. Example: ("ab", "abcd") gives 1, placing "abcd" ahead
        /// of "ab".
        /// </summary>
        public override int Invoke(string left, string right)
        {
            int rightLen = right.Length;
            int leftLen = left.Length;
            return (rightLen > leftLen ? 1 : 0) - (rightLen < leftLen ? 1 : 0);
        }
    }

    [Serializable]
    internal sealed class StringFuncLink1 : FSharpFunc<string, string>
    {
        /// <summary>
        /// The already-applied function that receives the last remaining argument.
        /// </summary>
        public FSharpFunc<string, string> Inner;

        internal StringFuncLink1(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Final stage of the A-to-B chain: forwards the last argument, so the overall result
        /// equals Inner applied to all three strings.
        /// </summary>
        public override string Invoke(string arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncLinkB : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncLinkB(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the second argument and wraps the returned function so the third argument also
        /// passes through a link object.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            var next = Inner.Invoke(arg20);
            return new StringFuncLink1(next);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncLinkA : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringFuncLinkA(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Entry point for a three-argument curried string function: applying arg10 yields a
        /// CurriedStringFuncLinkB, whose result is a StringFuncLink1.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            var next = Inner.Invoke(arg10);
            return new CurriedStringFuncLinkB(next);
        }
    }

    [Serializable]
    internal sealed class StringFuncLink2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncLink2(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            // Last stage of the two-argument C chain; forwards to the function left after
            // CurriedStringFuncLinkC applied the first argument.
            return Inner.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncLinkC : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncLinkC(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the first of two string arguments and returns a StringFuncLink2 awaiting the
        /// second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            var next = Inner.Invoke(arg10);
            return new StringFuncLink2(next);
        }
    }

    [Serializable]
    internal sealed class StringFuncLink3 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncLink3(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            // Last stage of the two-argument D chain, forwarding unchanged.
            return Inner.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncLinkD : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncLinkD(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Same shape as CurriedStringFuncLinkC, but returns a StringFuncLink3 awaiting the second
        /// argument.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            var next = Inner.Invoke(arg10);
            return new StringFuncLink3(next);
        }
    }

    [Serializable]
    internal sealed class NonEmptyPredicate : FSharpFunc<string, bool>
    {
        internal static readonly NonEmptyPredicate NonEmptyPredicateInstance = new NonEmptyPredicate();

        internal NonEmptyPredicate()
        {
        }

        /// <summary>
        /// Rejects only the exact empty string; whitespace-only strings and null both return true.
        /// </summary>
        public override bool Invoke(string s)
        {
            return !string.Equals(s, "");
        }
    }

    [Serializable]
    internal sealed class DimensionDeclParser : FSharpFunc<string, FSharpOption<DimensionDecl>>
    {
        internal static readonly DimensionDeclParser DimensionDeclParserInstance = new DimensionDeclParser();

        internal DimensionDeclParser()
        {
        }

        /// <summary>
        /// Accepts "name:size" or a bare "size" and yields a DimensionDecl, or None for blank or
        /// invalid text. Examples: " k : 4 " gives ("k", 4), ":3" and "5" give ("i", 3) and ("i",
        /// 5), while "0", "-2" and "k:x" give None. The split is at the first colon only, so
        /// "a:b:3" leaves "b:3" as the size text and fails.
        /// </summary>
        public override FSharpOption<DimensionDecl> Invoke(string rawPart)
        {
            string part = rawPart.Trim();
            if (string.IsNullOrWhiteSpace(part))
            {
                return null;
            }
            int colonIdx = part.IndexOf(':');
            int size;
            if (colonIdx >= 0)
            {
                string name = part.Substring(0, colonIdx).Trim();
                string sizeText = part.Substring(colonIdx + 1).Trim();
                // Invariant culture keeps parsing independent of the current locale; a leading
                // sign is accepted by NumberStyles.Integer but size > 0 then rejects zero and
                // negatives, and values that overflow int make TryParse fail, giving None.
                if (int.TryParse(sizeText, NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && size > 0)
                {
                    // An empty name before the colon falls back to the same default index name "i"
                    // used for a bare size.
                    string indexName = string.Equals(name, "") ? "i" : name;
                    return FSharpOption<DimensionDecl>.Some(new DimensionDecl(indexName, size));
                }
                return null;
            }
            if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && size > 0)
            {
                return FSharpOption<DimensionDecl>.Some(new DimensionDecl("i", size));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class StringFuncLink4 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncLink4(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Last stage of the F-to-E chain, forwarding the third argument unchanged.
        /// </summary>
        public override string Invoke(string arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncLinkE : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncLinkE(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the second argument and wraps the result in StringFuncLink4.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            var next = Inner.Invoke(arg20);
            return new StringFuncLink4(next);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncLinkF : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringFuncLinkF(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Entry point for another three-argument curried string function, built like
        /// CurriedStringFuncLinkA.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            var next = Inner.Invoke(arg10);
            return new CurriedStringFuncLinkE(next);
        }
    }

    [Serializable]
    internal sealed class EntryNameSelector2 : FSharpFunc<Tuple<string, bool, FSharpList<string>, FSharpList<string>>, string>
    {
        internal static readonly EntryNameSelector2 EntryNameSelectorInstance = new EntryNameSelector2();

        internal EntryNameSelector2()
        {
        }

        /// <summary>
        /// Extracts the name from the four-part entry.
        /// </summary>
        public override string Invoke(Tuple<string, bool, FSharpList<string>, FSharpList<string>> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    [Serializable]
    internal sealed class EndpointItemParser : FSharpFunc<string, FSharpOption<EndpointItem>>
    {
        public FSharpOption<string> stripSysPrefixOpt;

        internal EndpointItemParser(FSharpOption<string> stripSysPrefixOpt)
        {
            this.stripSysPrefixOpt = stripSysPrefixOpt;
        }

        /// <summary>
        /// Blank pieces give None so a surrounding Choose drops them; the rest go to
        /// ParseEndpointItem with the stored prefix option and None as the third argument.
        /// </summary>
        public override FSharpOption<EndpointItem> Invoke(string part)
        {
            string trimmed = part.Trim();
            if (string.Equals(trimmed, ""))
            {
                return null;
            }
            return ParseEndpointItem(stripSysPrefixOpt, trimmed, null);
        }
    }

    [Serializable]
    internal sealed class EndpointParser : FSharpFunc<string, FSharpOption<Endpoint>>
    {
        public FSharpOption<string> stripSysPrefixOpt;

        internal EndpointParser(FSharpOption<string> stripSysPrefixOpt)
        {
            this.stripSysPrefixOpt = stripSysPrefixOpt;
        }

        /// <summary>
        /// Only the whole text "exit", in any letter case, maps to ExitEndpoint; this test runs
        /// before parentheses are stripped, so "(exit)" goes through item parsing instead.
        /// </summary>
        public override FSharpOption<Endpoint> Invoke(string rawText)
        {
            string text = rawText.Trim();
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            if (text.Equals("exit", StringComparison.OrdinalIgnoreCase))
            {
                return FSharpOption<Endpoint>.Some(Endpoint.ExitEndpoint);
            }
            string inner;
            // Removes a single outer pair only. Example: "(A.B, C.D)" leaves "A.B, C.D" to split.
            if (text.StartsWith("(", StringComparison.Ordinal) && text.EndsWith(")", StringComparison.Ordinal) && text.Length >= 2)
            {
                inner = text.Substring(1, text.Length - 2).Trim();
            }
            else
            {
                inner = text;
            }
            // RemoveEmptyEntries drops zero-length pieces, EndpointItemParser drops whitespace
            // pieces, and any piece ParseEndpointItem returns None for is skipped without error;
            // surviving items keep their written order.
            var items = ArrayModule.ToList<EndpointItem>(ArrayModule.Choose<string, EndpointItem>(new EndpointItemParser(stripSysPrefixOpt), inner.Split(',', StringSplitOptions.RemoveEmptyEntries)));
            // Text in which no piece parses, such as "()" or ", ,", produces no endpoint.
            if (items.IsEmpty)
            {
                return null;
            }
            // Exactly one item gives a single endpoint even when it was written in parentheses, as
            // in "(A.B)".
            if (items.Tail.IsEmpty)
            {
                return FSharpOption<Endpoint>.Some(Endpoint.NewSingleEndpoint(items.Head));
            }
            return FSharpOption<Endpoint>.Some(Endpoint.NewGroupEndpoint(items));
        }
    }

    [Serializable]
    internal sealed class NonEmptyStringPredicate2 : FSharpFunc<string, bool>
    {
        internal static readonly NonEmptyStringPredicate2 NonEmptyStringPredicateInstance = new NonEmptyStringPredicate2();

        internal NonEmptyStringPredicate2()
        {
        }

        /// <summary>
        /// Same rule as NonEmptyPredicate: only "" is rejected.
        /// </summary>
        public override bool Invoke(string s)
        {
            return !string.Equals(s, "");
        }
    }

    [Serializable]
    internal sealed class WorkNameSelector : FSharpFunc<WorkDecl, string>
    {
        internal static readonly WorkNameSelector WorkNameSelectorInstance = new WorkNameSelector();

        internal WorkNameSelector()
        {
        }

        /// <summary>
        /// Projects a work declaration to its name.
        /// </summary>
        public override string Invoke(WorkDecl w)
        {
            return w.Name;
        }
    }

    [Serializable]
    internal sealed class FlowWorkNamesBuilder : FSharpFunc<Tuple<string, bool, FSharpList<WorkDecl>>, Tuple<string, FSharpSet<string>>>
    {
        internal static readonly FlowWorkNamesBuilder FlowWorkNamesBuilderInstance = new FlowWorkNamesBuilder();

        internal FlowWorkNamesBuilder()
        {
        }

        /// <summary>
        /// The flag is discarded and the set removes duplicate work names. Example: ("F", _, [W1;
        /// W2; W1]) gives ("F", {W1, W2}).
        /// </summary>
        public override Tuple<string, FSharpSet<string>> Invoke(Tuple<string, bool, FSharpList<WorkDecl>> tupledArg)
        {
            string flowName = tupledArg.Item1;
            var works = tupledArg.Item3;
            var workNames = ListModule.Map<WorkDecl, string>(WorkNameSelector.WorkNameSelectorInstance, works);
            return new Tuple<string, FSharpSet<string>>(flowName, new FSharpSet<string>(workNames));
        }
    }

    [Serializable]
    internal sealed class WorkDeclNameGetter : FSharpFunc<WorkDecl, string>
    {
        internal static readonly WorkDeclNameGetter WorkDeclNameGetterInstance = new WorkDeclNameGetter();

        internal WorkDeclNameGetter()
        {
        }

        /// <summary>
        /// Projects a work declaration to its name, like WorkNameSelector.
        /// </summary>
        public override string Invoke(WorkDecl w)
        {
            return w.Name;
        }
    }

    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly SecondItemSelector SecondItemSelectorInstance = new SecondItemSelector();

        internal SecondItemSelector()
        {
        }

        /// <summary>
        /// Takes the second element of a pair.
        /// </summary>
        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }
    }

    [Serializable]
    internal sealed class SingleDistinctPairFinder : FSharpFunc<Tuple<string, IEnumerable<Tuple<string, string>>>, FSharpOption<Tuple<string, string>>>
    {
        internal static readonly SingleDistinctPairFinder SingleDistinctPairFinderInstance = new SingleDistinctPairFinder();

        internal SingleDistinctPairFinder()
        {
        }

        /// <summary>
        /// Keeps the key only when all its pairs agree on a single second value. Example: key "W1"
        /// with (W1, F1) and (W1, F1) gives Some (W1, F1), but (W1, F1) with (W1, F2) gives None,
        /// as does an empty group.
        /// </summary>
        public override FSharpOption<Tuple<string, string>> Invoke(Tuple<string, IEnumerable<Tuple<string, string>>> tupledArg)
        {
            string key = tupledArg.Item1;
            var pairs = tupledArg.Item2;
            var distinctValues = SeqModule.ToList<string>(SeqModule.Distinct<string>(SeqModule.Map<Tuple<string, string>, string>(SecondItemSelector.SecondItemSelectorInstance, pairs)));
            if (!distinctValues.IsEmpty && distinctValues.Tail.IsEmpty)
            {
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(key, distinctValues.Head));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class PairFirstSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly PairFirstSelector PairFirstSelectorInstance = new PairFirstSelector();

        internal PairFirstSelector()
        {
        }

        /// <summary>
        /// Takes the first element of a pair.
        /// </summary>
        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    [Serializable]
    internal sealed class WorkPairWithFlowName : FSharpFunc<WorkDecl, Tuple<string, string>>
    {
        /// <summary>
        /// Flow name attached as the second element of every pair this instance builds.
        /// </summary>
        public string FlowName;

        internal WorkPairWithFlowName(string flowName)
        {
            this.FlowName = flowName;
        }

        /// <summary>
        /// Builds a (work name, flow name) pair, with the name first so pairs can be keyed by work.
        /// </summary>
        public override Tuple<string, string> Invoke(WorkDecl w)
        {
            return new Tuple<string, string>(w.Name, FlowName);
        }
    }

    [Serializable]
    internal sealed class WorkPairMapper : FSharpFunc<Tuple<string, bool, FSharpList<WorkDecl>>, FSharpList<Tuple<string, string>>>
    {
        internal static readonly WorkPairMapper WorkPairMapperInstance = new WorkPairMapper();

        internal WorkPairMapper()
        {
        }

        /// <summary>
        /// Pairs every work in the flow with the flow's name, ignoring the flag. Example: ("F", _,
        /// [W1; W2]) gives [(W1, F); (W2, F)].
        /// </summary>
        public override FSharpList<Tuple<string, string>> Invoke(Tuple<string, bool, FSharpList<WorkDecl>> tupledArg)
        {
            string flowName = tupledArg.Item1;
            return ListModule.Map<WorkDecl, Tuple<string, string>>(new WorkPairWithFlowName(flowName), tupledArg.Item3);
        }
    }

    [Serializable]
    internal sealed class EndpointResolver : OptimizedClosures.FSharpFunc<string, string, string>
    {
        /// <summary>
        /// System name passed unchanged to every NormalizeFlowRef call.
        /// </summary>
        public string sysName;
        /// <summary>
        /// Maps each flow name to the set of its work names, in the shape produced by
        /// FlowWorkNamesBuilder.
        /// </summary>
        public FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow;

        internal EndpointResolver(string sysName, FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow)
        {
            this.sysName = sysName;
            this.flowWorkNamesByFlow = flowWorkNamesByFlow;
        }

        /// <summary>
        /// Takes the flow name and raw reference together, as a two-argument optimized closure, and
        /// passes both with the captured system name and map to NormalizeFlowRef.
        /// </summary>
        public override string Invoke(string flName, string rawRef)
        {
            return NormalizeFlowRef(sysName, flowWorkNamesByFlow, flName, rawRef);
        }
    }
}
