/*
 * Function objects that the host intake code calls in place of lambdas, each storing the values it
 * needs in fields at construction and doing its work in Invoke. Most forward to HostIntake helpers
 * such as IsMarkedLine, TryGetWorkById, FindWorkForKey, SystemNameAt and MakeQuickFix. The string
 * binders let a curried string function be applied one argument at a time, wrapping each partial
 * result in a forwarding object. The LineFact predicates and selectors filter facts by status, by
 * Notes text, by location or by whether their line is marked. The others resolve work ids, build
 * edge labels, match zones to a system or propose an "=> exit;" rewrite for a statement.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        internal sealed partial class ForwardStringFunc2 : FSharpFunc<string, string>
        {
            /// <summary>
            /// Stores the one-argument function that Invoke forwards to.
            /// </summary>
            internal ForwardStringFunc2(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns exactly what the wrapped function returns for the same input, null included,
            /// with no change to the value.
            /// </summary>
            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Lets a two-argument curried string function be applied in two steps: the first Invoke
        /// fixes the first argument and returns a forwarder that supplies the second. For example,
        /// if innerBinder joins its two arguments, Invoke("a") followed by Invoke("b") on the
        /// result gives "ab".
        /// </summary>
        [Serializable]
        internal sealed class BindStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerBinder;

            internal BindStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerBinder)
            {
                this.innerBinder = innerBinder;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // The inner binder sees the first argument here, so any work it does with that
                // argument runs before the second argument is known.
                FSharpFunc<string, string> next = innerBinder.Invoke(value);
                return new ForwardStringFunc2(next);
            }
        }

        /// <summary>
        /// Proposes a quick fix that rewrites a single-member statement on a work's own system into
        /// an "=&gt; exit;" form. It returns None (null) unless every guard in Invoke passes. The
        /// lines and tokens arrays are only read, never changed.
        /// </summary>
        [Serializable]
        internal sealed class ExitStatementQuickFix : FSharpFunc<Tuple<string, FSharpSet<string>, FSharpSet<string>, int>, FSharpOption<QuickFix>>
        {
            /// <summary>
            /// Rule set passed through unchanged to MakeQuickFix.
            /// </summary>
            public IntakeRules rules8;
            public string[] lines;
            public CoreEngine.SourceToken[] tokens;
            /// <summary>
            /// Spans that SystemNameAt searches to find which system the token at the given index
            /// belongs to.
            /// </summary>
            public FSharpList<Tuple<string, int, int, int>> systemSpans;
            /// <summary>
            /// The work being checked; its SystemName and SourceName are the values the tuple must
            /// match.
            /// </summary>
            public IrWork work;

            internal ExitStatementQuickFix(IntakeRules rules8, string[] lines, CoreEngine.SourceToken[] tokens, FSharpList<Tuple<string, int, int, int>> systemSpans, IrWork work)
            {
                this.rules8 = rules8;
                this.lines = lines;
                this.tokens = tokens;
                this.systemSpans = systemSpans;
                this.work = work;
            }

            /// <summary>
            /// Only Item3 (the member set) and Item4 (the token index) of the tuple are read; Item1
            /// and Item2 have no effect on the result.
            /// </summary>
            public override FSharpOption<QuickFix> Invoke(Tuple<string, FSharpSet<string>, FSharpSet<string>, int> tupledArg)
            {
                FSharpSet<string> members = tupledArg.Item3;
                int index = tupledArg.Item4;
                FSharpOption<string> systemName = SystemNameAt(systemSpans, index);
                // All four conditions must hold. The system at the index must be Some of the
                // work's own system, because structural option equality makes None fail. The
                // member set must equal the one-element set holding only the work's SourceName. At
                // least index + 3 tokens must exist, checked before tokens[index + 2] is read so
                // short arrays cannot throw. The token two places on must be exactly ";".
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(systemName, FSharpOption<string>.Some(work.SystemName))
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(members, new FSharpSet<string>(FSharpList<string>.Cons(work.SourceName, FSharpList<string>.Empty)))
                    && index + 2 < tokens.Length
                    && string.Equals(tokens[index + 2].Val, ";"))
                {
                    // Takes the source text that spans the token after the index through the
                    // semicolon token. That text is the statement the rewrite works on.
                    FSharpOption<string> text = GetTextBetweenTokens(lines, tokens, index + 1, index + 2);
                    // An F# None option is represented as null here, so a missing span yields no
                    // quick fix.
                    if (text == null)
                    {
                        return null;
                    }
                    // The rewrite strips every trailing semicolon and then trailing whitespace
                    // before appending " => exit;". For example, "Motor.Run ;" becomes "Motor.Run
                    // => exit;", and the fix is anchored at the line of the token that follows the
                    // index.
                    string statement = text.Value;
                    return MakeQuickFix(rules8, lines, tokens[index + 1].Line, statement, string.Concat(statement.TrimEnd(';').TrimEnd(), " => exit;"));
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class ForwardStringFuncTwo2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunc;

            internal ForwardStringFuncTwo2(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return innerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Same two-step application as BindStringFunc, but ending in a ForwardStringFuncTwo2;
        /// BindStringFuncThreeLevel builds one of these as its second stage.
        /// </summary>
        [Serializable]
        internal sealed class BindStringFuncTwo : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerBinder;

            internal BindStringFuncTwo(FSharpFunc<string, FSharpFunc<string, string>> innerBinder)
            {
                this.innerBinder = innerBinder;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = innerBinder.Invoke(value);
                return new ForwardStringFuncTwo2(next);
            }
        }

        /// <summary>
        /// Three-argument curried string function applied one argument at a time. The first Invoke
        /// returns a BindStringFuncTwo, whose Invoke returns a ForwardStringFuncTwo2, whose Invoke
        /// returns the final string.
        /// </summary>
        [Serializable]
        internal sealed class BindStringFuncThreeLevel : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerBinder;

            internal BindStringFuncThreeLevel(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerBinder)
            {
                this.innerBinder = innerBinder;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = innerBinder.Invoke(value);
                return new BindStringFuncTwo(next);
            }
        }

        [Serializable]
        internal sealed class ForwardStringTransform : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunc;

            internal ForwardStringTransform(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return innerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-step binder whose second stage is a ForwardStringTransform; the final result is
        /// whatever the inner function returns.
        /// </summary>
        [Serializable]
        internal sealed class BindStringTransform : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerBinder;

            internal BindStringTransform(FSharpFunc<string, FSharpFunc<string, string>> innerBinder)
            {
                this.innerBinder = innerBinder;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = innerBinder.Invoke(value);
                return new ForwardStringTransform(next);
            }
        }

        /// <summary>
        /// Matches a zone mutex to a row and a system. The zone's Name must equal the row's "name"
        /// column, and its Scope must be the system itself or nested under it.
        /// </summary>
        [Serializable]
        internal sealed class SystemZoneMatcher : FSharpFunc<IrZoneMutex, bool>
        {
            public Row row;
            public string system;

            internal SystemZoneMatcher(Row row, string system)
            {
                this.row = row;
                this.system = system;
            }

            /// <summary>
            /// The row's "name" value is read again on every call, not cached. Both comparisons are
            /// ordinal and case-sensitive.
            /// </summary>
            public override bool Invoke(IrZoneMutex z)
            {
                if (string.Equals(z.Name, ReadString(row, "name")))
                {
                    // Example with system "Plant": scope "Plant" matches here, "Plant.Line1"
                    // matches through the prefix test below, and "PlantB" fails because the prefix
                    // includes the dot.
                    if (string.Equals(z.Scope, system))
                    {
                        return true;
                    }
                    return z.Scope.StartsWith(string.Concat(system, "."), StringComparison.Ordinal);
                }
                return false;
            }
        }

        /// <summary>
        /// Resolves a member name to a work id by qualifying it with the row's "sys" column before
        /// the lookup.
        /// </summary>
        [Serializable]
        internal sealed class SystemQualifiedIdResolver : FSharpFunc<string, FSharpOption<string>>
        {
            public ControlProjectIr ir;
            public FSharpMap<string, string> @alias;
            public FSharpList<Row> doerRows;
            public Dictionary<Tuple<string, int>, IrWork> matchedRow;
            public Row row;

            internal SystemQualifiedIdResolver(ControlProjectIr ir, FSharpMap<string, string> @alias, FSharpList<Row> doerRows, Dictionary<Tuple<string, int>, IrWork> matchedRow, Row row)
            {
                this.ir = ir;
                this.@alias = @alias;
                this.doerRows = doerRows;
                this.matchedRow = matchedRow;
                this.row = row;
            }

            /// <summary>
            /// For example, a row whose "sys" is "Line1" and member "Start" looks up the key
            /// "Line1.Start". The work's Id is returned as Some, or None when FindWorkForKey finds
            /// nothing.
            /// </summary>
            public override FSharpOption<string> Invoke(string m)
            {
                FSharpOption<IrWork> found = FindWorkForKey(ir, @alias, doerRows, matchedRow, string.Concat(ReadString(row, "sys"), ".", m));
                if (found == null)
                {
                    return null;
                }
                return FSharpOption<string>.Some(found.Value.Id);
            }
        }

        /// <summary>
        /// Maps a name to its work's Id when TryGetWorkById finds a work, and otherwise returns the
        /// name unchanged. Callers therefore always get a string, even for unknown names.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdOrSelfResolver : FSharpFunc<string, string>
        {
            public Dictionary<string, IrWork> workById;

            internal WorkIdOrSelfResolver(Dictionary<string, IrWork> workById)
            {
                this.workById = workById;
            }

            public override string Invoke(string m)
            {
                FSharpOption<IrWork> found = TryGetWorkById(workById, m);
                if (found != null)
                {
                    return found.Value.Id;
                }
                return m;
            }
        }

        /// <summary>
        /// Keeps an endpoint only when its Ref resolves to a work and IsUnsheetedRearm accepts that
        /// work against the captured sheet work keys.
        /// </summary>
        [Serializable]
        internal sealed class EndpointSheetFilter : FSharpFunc<EndpointItem, bool>
        {
            public ControlProjectIr ir;
            public Dictionary<string, IrWork> workById;
            public FSharpSet<Tuple<string, string>> sheetWorkKeys;

            internal EndpointSheetFilter(ControlProjectIr ir, Dictionary<string, IrWork> workById, FSharpSet<Tuple<string, string>> sheetWorkKeys)
            {
                this.ir = ir;
                this.workById = workById;
                this.sheetWorkKeys = sheetWorkKeys;
            }

            public override bool Invoke(EndpointItem t)
            {
                // An endpoint whose Ref names no known work is dropped rather than passed to
                // IsUnsheetedRearm.
                FSharpOption<IrWork> found = TryGetWorkById(workById, t.Ref);
                if (found == null)
                {
                    return false;
                }
                return IsUnsheetedRearm(ir, sheetWorkKeys, found.Value);
            }
        }

        /// <summary>
        /// Builds a readable label for one edge of a group, in the form "from symbol to", using the
        /// group's operator symbol.
        /// </summary>
        [Serializable]
        internal sealed class EdgeLabelBuilder : FSharpFunc<Tuple<string, string>, string>
        {
            public Dictionary<string, IrWork> workById;
            public IrEdgeGroup edge;

            internal EdgeLabelBuilder(Dictionary<string, IrWork> workById, IrEdgeGroup edge)
            {
                this.workById = workById;
                this.edge = edge;
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                string from = tupledArg.Item1;
                string to = tupledArg.Item2;

                // Each end falls back to its raw id when no work is found. For example, from "w1"
                // (SourceName "Pump") to an unknown "w9" with symbol "->" gives "Pump -> w9".
                FSharpOption<IrWork> fromWork = TryGetWorkById(workById, from);
                string fromName = fromWork != null ? fromWork.Value.SourceName : from;

                FSharpOption<IrWork> toWork = TryGetWorkById(workById, to);
                string toName = toWork != null ? toWork.Value.SourceName : to;

                return string.Concat(new string[] { fromName, " ", edge.Op.Symbol, " ", toName });
            }
        }

        /// <summary>
        /// True for a fact whose line IsMarkedLine reports as marked. The per-line arrays, the
        /// marked test and the block pairs are passed through unchanged on every call.
        /// </summary>
        [Serializable]
        internal sealed class LineMarkedPredicate : FSharpFunc<LineFact, bool>
        {
            public IntakeRules rules9;
            public string[] lines;
            public string[] code;
            public FSharpOption<string>[] comment;
            public FSharpFunc<int, bool> marked;
            public FSharpList<Tuple<int, int>> blocks;

            internal LineMarkedPredicate(IntakeRules rules9, string[] lines, string[] code, FSharpOption<string>[] comment, FSharpFunc<int, bool> marked, FSharpList<Tuple<int, int>> blocks)
            {
                this.rules9 = rules9;
                this.lines = lines;
                this.code = code;
                this.comment = comment;
                this.marked = marked;
                this.blocks = blocks;
            }

            public override bool Invoke(LineFact f)
            {
                return IsMarkedLine(rules9, lines, code, comment, marked, blocks, f);
            }
        }

        /// <summary>
        /// Returns the integer key of a (key, facts) pair and ignores the facts sequence.
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector3 : FSharpFunc<Tuple<int, IEnumerable<LineFact>>, int>
        {
            internal FirstItemSelector3()
            {
            }

            public override int Invoke(Tuple<int, IEnumerable<LineFact>> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FirstItemSelector3 Instance = new FirstItemSelector3();
        }

        /// <summary>
        /// Returns a fact's Location, the line number that LineOrBlockMatcher and LineSpanMatcher
        /// compare against.
        /// </summary>
        [Serializable]
        internal sealed class LineNumberSelector2 : FSharpFunc<LineFact, int>
        {
            internal LineNumberSelector2()
            {
            }

            public override int Invoke(LineFact f)
            {
                return f.Location;
            }

            internal static readonly LineNumberSelector2 Instance = new LineNumberSelector2();
        }

        [Serializable]
        internal sealed class FactAssumedCheck : FSharpFunc<LineFact, bool>
        {
            internal FactAssumedCheck()
            {
            }

            /// <summary>
            /// The type test matches any FactAssumed case whatever rule it carries;
            /// AssumedRuleSelector is the one that reads that rule.
            /// </summary>
            public override bool Invoke(LineFact f)
            {
                return f.FactStatusValue is FactStatus.FactAssumed;
            }

            internal static readonly FactAssumedCheck Instance = new FactAssumedCheck();
        }

        /// <summary>
        /// Negation of LineMarkedPredicate with the same captured context, keeping only facts whose
        /// line is not marked.
        /// </summary>
        [Serializable]
        internal sealed class NotLineMarkedPredicate : FSharpFunc<LineFact, bool>
        {
            public IntakeRules rules10;
            public string[] lines;
            public string[] code;
            public FSharpOption<string>[] comment;
            public FSharpFunc<int, bool> marked;
            public FSharpList<Tuple<int, int>> blocks;

            internal NotLineMarkedPredicate(IntakeRules rules10, string[] lines, string[] code, FSharpOption<string>[] comment, FSharpFunc<int, bool> marked, FSharpList<Tuple<int, int>> blocks)
            {
                this.rules10 = rules10;
                this.lines = lines;
                this.code = code;
                this.comment = comment;
                this.marked = marked;
                this.blocks = blocks;
            }

            public override bool Invoke(LineFact x)
            {
                return !IsMarkedLine(rules10, lines, code, comment, marked, blocks, x);
            }
        }

        /// <summary>
        /// Selects unknown facts on unmarked lines.
        /// </summary>
        [Serializable]
        internal sealed class UnknownFactNotMarked : FSharpFunc<LineFact, bool>
        {
            public IntakeRules rules11;
            public string[] lines;
            public string[] code;
            public FSharpOption<string>[] comment;
            public FSharpFunc<int, bool> marked;
            public FSharpList<Tuple<int, int>> blocks;

            internal UnknownFactNotMarked(IntakeRules rules11, string[] lines, string[] code, FSharpOption<string>[] comment, FSharpFunc<int, bool> marked, FSharpList<Tuple<int, int>> blocks)
            {
                this.rules11 = rules11;
                this.lines = lines;
                this.code = code;
                this.comment = comment;
                this.marked = marked;
                this.blocks = blocks;
            }

            public override bool Invoke(LineFact f)
            {
                FactStatus status = f.FactStatusValue;
                FactStatus unknown = FactStatus.FactUnknown;
                // Structural equality against the FactUnknown case. IsMarkedLine runs only for
                // unknown facts, so any other status returns false without that call.
                if (status.Equals(unknown, LanguagePrimitives.GenericEqualityComparer))
                {
                    return !IsMarkedLine(rules11, lines, code, comment, marked, blocks, f);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class NotInSheetFactCheck : FSharpFunc<LineFact, bool>
        {
            internal NotInSheetFactCheck()
            {
            }

            /// <summary>
            /// True only for facts whose status is structurally equal to FactNotInSheet.
            /// </summary>
            public override bool Invoke(LineFact f)
            {
                FactStatus status = f.FactStatusValue;
                FactStatus notInSheet = FactStatus.FactNotInSheet;
                return status.Equals(notInSheet, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly NotInSheetFactCheck Instance = new NotInSheetFactCheck();
        }

        /// <summary>
        /// Same test as NotLineMarkedPredicate: true when IsMarkedLine reports the fact's line as
        /// unmarked.
        /// </summary>
        [Serializable]
        internal sealed class NotMarkedLinePredicate : FSharpFunc<LineFact, bool>
        {
            public IntakeRules rules12;
            public string[] lines;
            public string[] code;
            public FSharpOption<string>[] comment;
            public FSharpFunc<int, bool> marked;
            public FSharpList<Tuple<int, int>> blocks;

            internal NotMarkedLinePredicate(IntakeRules rules12, string[] lines, string[] code, FSharpOption<string>[] comment, FSharpFunc<int, bool> marked, FSharpList<Tuple<int, int>> blocks)
            {
                this.rules12 = rules12;
                this.lines = lines;
                this.code = code;
                this.comment = comment;
                this.marked = marked;
                this.blocks = blocks;
            }

            public override bool Invoke(LineFact x)
            {
                return !IsMarkedLine(rules12, lines, code, comment, marked, blocks, x);
            }
        }

        [Serializable]
        internal sealed class NonEmptyFactCommentSelector : FSharpFunc<LineFact, FSharpOption<string>>
        {
            internal NonEmptyFactCommentSelector()
            {
            }

            /// <summary>
            /// Gives Some of the fact's SourceText, or None when it is the empty string. A null
            /// SourceText is not equal to "", so it comes back as Some(null).
            /// </summary>
            public override FSharpOption<string> Invoke(LineFact f)
            {
                if (!string.Equals(f.SourceText, ""))
                {
                    return FSharpOption<string>.Some(f.SourceText);
                }
                return null;
            }

            internal static readonly NonEmptyFactCommentSelector Instance = new NonEmptyFactCommentSelector();
        }

        [Serializable]
        internal sealed class FactValueSelector : FSharpFunc<LineFact, string>
        {
            internal FactValueSelector()
            {
            }

            /// <summary>
            /// Returns the fact's Summary text unchanged, including empty or null values.
            /// </summary>
            public override string Invoke(LineFact f)
            {
                return f.Summary;
            }

            internal static readonly FactValueSelector Instance = new FactValueSelector();
        }

        [Serializable]
        internal sealed class NonEmptyStringCheck : FSharpFunc<string, bool>
        {
            internal NonEmptyStringCheck()
            {
            }

            /// <summary>
            /// Only the exact empty string is rejected; a null input compares unequal to "" and so
            /// returns true.
            /// </summary>
            public override bool Invoke(string x)
            {
                return !string.Equals(x, "");
            }

            internal static readonly NonEmptyStringCheck Instance = new NonEmptyStringCheck();
        }

        [Serializable]
        internal sealed class AssumedRuleSelector : FSharpFunc<LineFact, string>
        {
            internal AssumedRuleSelector()
            {
            }

            /// <summary>
            /// Yields the rule text of an assumed fact. Every other status yields "", so each fact
            /// still maps to a string.
            /// </summary>
            public override string Invoke(LineFact f)
            {
                if (f.FactStatusValue is FactStatus.FactAssumed assumed)
                {
                    return assumed._rule;
                }
                return "";
            }

            internal static readonly AssumedRuleSelector Instance = new AssumedRuleSelector();
        }

        [Serializable]
        internal sealed class ForwardStringFuncThree2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunc;

            internal ForwardStringFuncThree2(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return innerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-step binder whose second stage is a ForwardStringFuncThree2; same call pattern as
        /// BindStringFunc.
        /// </summary>
        [Serializable]
        internal sealed class BindStringFuncFour : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerBinder;

            internal BindStringFuncFour(FSharpFunc<string, FSharpFunc<string, string>> innerBinder)
            {
                this.innerBinder = innerBinder;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = innerBinder.Invoke(value);
                return new ForwardStringFuncThree2(next);
            }
        }

        [Serializable]
        internal sealed class NonEmptyFactKindCheck : FSharpFunc<LineFact, bool>
        {
            internal NonEmptyFactKindCheck()
            {
            }

            /// <summary>
            /// True when Notes is anything but the exact empty string.
            /// </summary>
            public override bool Invoke(LineFact f)
            {
                return !string.Equals(f.Notes, "");
            }

            internal static readonly NonEmptyFactKindCheck Instance = new NonEmptyFactKindCheck();
        }

        [Serializable]
        internal sealed class TimeFactKindCheck : FSharpFunc<LineFact, bool>
        {
            internal TimeFactKindCheck()
            {
            }

            /// <summary>
            /// Ordinal, case-sensitive match, so only Notes equal to exactly "time" pass; "Time" or
            /// " time" do not.
            /// </summary>
            public override bool Invoke(LineFact f)
            {
                return string.Equals(f.Notes, "time");
            }

            internal static readonly TimeFactKindCheck Instance = new TimeFactKindCheck();
        }

        [Serializable]
        internal sealed class LineSpanMatcher : FSharpFunc<Tuple<int, int>, bool>
        {
            public int line;

            internal LineSpanMatcher(int line)
            {
                this.line = line;
            }

            public override bool Invoke(Tuple<int, int> tupledArg)
            {
                return tupledArg.Item1 == line;
            }
        }

        /// <summary>
        /// Matches a fact by location, against an inclusive block when one is given and otherwise
        /// against a single line.
        /// </summary>
        [Serializable]
        internal sealed class LineOrBlockMatcher : FSharpFunc<LineFact, bool>
        {
            public int line;
            public FSharpOption<Tuple<int, int>> block;

            internal LineOrBlockMatcher(int line, FSharpOption<Tuple<int, int>> block)
            {
                this.line = line;
                this.block = block;
            }

            /// <summary>
            /// When a block is present the captured line is ignored. With block (10, 14), locations
            /// 10 and 14 match and 15 does not. With no block (None, null), only a location equal
            /// to line matches.
            /// </summary>
            public override bool Invoke(LineFact f)
            {
                if (block != null)
                {
                    int first = block.Value.Item1;
                    int last = block.Value.Item2;
                    if (first <= f.Location)
                    {
                        return f.Location <= last;
                    }
                    return false;
                }
                return f.Location == line;
            }
        }

        [Serializable]
        internal sealed class SeenFactCheck : FSharpFunc<LineFact, bool>
        {
            internal SeenFactCheck()
            {
            }

            /// <summary>
            /// True only for facts whose status is structurally equal to FactSeen.
            /// </summary>
            public override bool Invoke(LineFact f)
            {
                FactStatus status = f.FactStatusValue;
                FactStatus seen = FactStatus.FactSeen;
                return status.Equals(seen, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly SeenFactCheck Instance = new SeenFactCheck();
        }
    }
}
