/*
 * Provides the small function objects that CoreEngine passes to F# list, string and option
 * functions during migration and guard-expression work: choosers and filters over system tuples
 * and declarations, LogicId key selectors, a descending comparer, mappers that rewrite causal
 * links, and deferred parse and render steps. Objects without state are shared through a static
 * Instance, while those that capture data get one object per use. RemapDiagnosticSpan reads its
 * edit offsets through FSharpRef cells, so it maps positions using whatever values those cells
 * hold when it is invoked, not when it was built. The guard helpers parse each binding's
 * expression or pulse reference and match it by formatted text, scope path or name against the
 * edge, origin, observe or system being resolved.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal sealed partial class ActiveSystemNameWithToken : FSharpFunc<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok> tupledArg)
        {
            var name = tupledArg.Item1;
            var kind = tupledArg.Item2;
            var firstToken = tupledArg.Item3;
            var secondToken = tupledArg.Item4;
            var active = SystemKind.ActiveSystem;
            // Kind is compared with F# generic equality, so union cases are compared structurally
            // rather than by reference.
            if (kind.Equals(active, LanguagePrimitives.GenericEqualityComparer))
            {
                bool hasToken;
                if (firstToken != null)
                {
                    hasToken = true;
                }
                else
                {
                    hasToken = secondToken != null;
                }
                if (hasToken)
                {
                    return FSharpOption<string>.Some(name);
                }
            }
            return null;
        }

        internal static readonly ActiveSystemNameWithToken Instance = new();
    }

    /// <summary>
    /// Predicate that picks out the tuple for the captured system: the name must equal
    /// singleSys.Name by ordinal comparison, the kind must be PassiveSystem, and at least one of
    /// the two optional tokens must be present. Any other name or kind returns false before the
    /// tokens are examined.
    /// </summary>
    private sealed class IsSinglePassiveSystemWithToken : FSharpFunc<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>, bool>
    {
        public SystemDecl singleSys;

        [DebuggerNonUserCode]
        internal IsSinglePassiveSystemWithToken(SystemDecl singleSys)
            : base()
        {
            this.singleSys = singleSys;
        }

        public override bool Invoke(Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok> tupledArg)
        {
            string name = tupledArg.Item1;
            SystemKind kind = tupledArg.Item2;
            FSharpOption<Tok> firstToken = tupledArg.Item3;
            FSharpOption<Tok> secondToken = tupledArg.Item4;
            if (string.Equals(name, singleSys.Name))
            {
                var passive = SystemKind.PassiveSystem;
                if (kind.Equals(passive, LanguagePrimitives.GenericEqualityComparer))
                {
                    if (firstToken != null)
                    {
                        return true;
                    }
                    return secondToken != null;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Wraps formatMigrationIdent as an F# function value, so it can be passed directly to a map
    /// over identifier strings; every call goes straight to that method.
    /// </summary>
    private sealed class FormatMigrationIdentFunc : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal FormatMigrationIdentFunc()
            : base()
        {
        }

        public override string Invoke(string name)
        {
            return formatMigrationIdent(name);
        }

        internal static readonly FormatMigrationIdentFunc Instance = new();
    }

    /// <summary>
    /// Comparer on the first tuple item that sorts in descending order. With left.Item1 = 2 and
    /// right.Item1 = 5, it returns 1 - 0 = 1, so left sorts after right. Equal keys return 0, and
    /// the second and third items never break ties.
    /// </summary>
    private sealed class CompareFirstDescending : OptimizedClosures.FSharpFunc<Tuple<int, int, string>, Tuple<int, int, string>, int>
    {
        [DebuggerNonUserCode]
        internal CompareFirstDescending()
            : base()
        {
        }

        public override int Invoke(Tuple<int, int, string> left, Tuple<int, int, string> right)
        {
            int rightKey = right.Item1;
            int leftKey = left.Item1;
            // Two comparisons are used instead of rightKey - leftKey. Subtraction can overflow for
            // keys near int.MinValue or int.MaxValue and flip the sign, while this form returns
            // only -1, 0 or 1.
            return (rightKey > leftKey ? 1 : 0) - (rightKey < leftKey ? 1 : 0);
        }

        internal static readonly CompareFirstDescending Instance = new();
    }

    /// <summary>
    /// Key selector returning a bundle's LogicId, for grouping, distinct or lookup by logic id;
    /// BundleKeySelector2 and the MintedKeySelector pair behave the same way.
    /// </summary>
    private sealed class BundleKeySelector : FSharpFunc<Minted4IdBundle, string>
    {
        [DebuggerNonUserCode]
        internal BundleKeySelector()
            : base()
        {
        }

        public override string Invoke(Minted4IdBundle item)
        {
            return item.LogicId;
        }

        internal static readonly BundleKeySelector Instance = new();
    }

    private sealed class BundleKeySelector2 : FSharpFunc<Minted4IdBundle, string>
    {
        [DebuggerNonUserCode]
        internal BundleKeySelector2()
            : base()
        {
        }

        public override string Invoke(Minted4IdBundle item)
        {
            return item.LogicId;
        }

        internal static readonly BundleKeySelector2 Instance = new();
    }

    /// <summary>
    /// Delegates each call to the captured inner function unchanged, so it gives the same results
    /// as that function.
    /// </summary>
    private sealed class StringForwarder : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal StringForwarder(FSharpFunc<string, string> inner)
            : base()
        {
            this.inner = inner;
        }

        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    /// <summary>
    /// Wraps a curried two-string function. Applying the first argument returns a new
    /// StringForwarder around the partially applied result, so a later call with the second
    /// argument gives the same string as calling curried directly with both arguments.
    /// </summary>
    private sealed class CurriedStringForwarder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> curried;

        [DebuggerNonUserCode]
        internal CurriedStringForwarder(FSharpFunc<string, FSharpFunc<string, string>> curried)
            : base()
        {
            this.curried = curried;
        }

        public override FSharpFunc<string, string> Invoke(string first)
        {
            FSharpFunc<string, string> applied = curried.Invoke(first);
            return new StringForwarder(applied);
        }
    }

    /// <summary>
    /// Maps every character except '\n' to a space. A match blanked this way keeps its length and
    /// its line breaks, so the line and column of everything after it in the text stay the same;
    /// "ab\ncd" becomes "  \n  ". A '\r' is blanked like any other character.
    /// </summary>
    private sealed class BlankExceptNewline : FSharpFunc<char, char>
    {
        [DebuggerNonUserCode]
        internal BlankExceptNewline()
            : base()
        {
        }

        public override char Invoke(char c)
        {
            if (c == '\n')
            {
                return '\n';
            }
            return ' ';
        }

        internal static readonly BlankExceptNewline Instance = new();
    }

    private static class BlankOutMatch
    {
        /// <summary>
        /// Returns the match's value with each character passed through BlankExceptNewline, so the
        /// replacement is exactly as long as the match, which suits a Regex replacement evaluator.
        /// </summary>
        internal static string Invoke(Match m)
        {
            return StringModule.Map(BlankExceptNewline.Instance, m.Value);
        }
    }

    /// <summary>
    /// Moves a diagnostic's start and end positions from the migrated text back into the normalized
    /// input. It uses dtg with the captured start arrays and the edit start, old length and new
    /// length cells. Because the three cells are FSharpRef values, each call sees their current
    /// contents.
    /// </summary>
    private sealed class RemapDiagnosticSpan : FSharpFunc<Diagnostic, Diagnostic>
    {
        public string normalizedInput;

        public int[] originalStarts;

        public int[] migratedStarts;

        public FSharpRef<int> editStart;

        public FSharpRef<int> oldLength;

        public FSharpRef<int> newLength;

        [DebuggerNonUserCode]
        internal RemapDiagnosticSpan(string normalizedInput, int[] originalStarts, int[] migratedStarts, FSharpRef<int> editStart, FSharpRef<int> oldLength, FSharpRef<int> newLength)
            : base()
        {
            this.normalizedInput = normalizedInput;
            this.originalStarts = originalStarts;
            this.migratedStarts = migratedStarts;
            this.editStart = editStart;
            this.oldLength = oldLength;
            this.newLength = newLength;
        }

        public override Diagnostic Invoke(Diagnostic diagnostic)
        {
            // Start and end are mapped separately with identical arguments, so an edit between
            // them can change the span's length or line count.
            Tuple<int, int> start = dtg(normalizedInput, originalStarts, migratedStarts, editStart, oldLength, newLength, diagnostic.Line, diagnostic.Column);
            Tuple<int, int> end = dtg(normalizedInput, originalStarts, migratedStarts, editStart, oldLength, newLength, diagnostic.EndLine, diagnostic.EndColumn);
            string message = diagnostic.Message;
            // The message is rewritten only when the start line moves; a change that affects only
            // the end line leaves the message text as it is.
            if (start.Item1 != diagnostic.Line)
            {
                message = message.Replace(linePrefix(diagnostic.Line), linePrefix(start.Item1));
            }
            // Only positions and the message change; code, spec code, severity, path and fix hint
            // are copied from the original diagnostic.
            return new Diagnostic(diagnostic.Code, diagnostic.SpecCode, diagnostic.Severity, diagnostic.Path, start.Item1, start.Item2, end.Item1, end.Item2, message, diagnostic.FixHint);
        }

        private static string linePrefix(int line)
        {
            // Formats the line number with the "%d행 '" pattern, producing exactly the text
            // searched for in the message, quote included.
            return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d행 '")).Invoke(line);
        }
    }

    /// <summary>
    /// Parses the migration input only when invoked with unit, so the parse can be deferred or
    /// passed around as a value.
    /// </summary>
    private sealed class ParseMigrationInput : FSharpFunc<Unit, SdfDocument>
    {
        public int migR04Count;

        public string migrationInput;

        [DebuggerNonUserCode]
        internal ParseMigrationInput(int migR04Count, string migrationInput)
            : base()
        {
            this.migR04Count = migR04Count;
            this.migrationInput = migrationInput;
        }

        public override SdfDocument Invoke(Unit unit)
        {
            Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = parseStrictWithLocatedDiagnostics(migrationInput);
            FSharpList<Diagnostic> diagnostics = parsed.Item2;
            SdfDocument document = parsed.Item1;
            // The exception carries the full diagnostic list and is raised only when migR04Count
            // is positive and at least one diagnostic passes IsErrorDiagnostic. When the count is
            // zero, the document is returned even if it has errors, and the diagnostics are not
            // returned to the caller.
            if (migR04Count > 0 && ListModule.Exists(IsErrorDiagnostic.Instance, diagnostics))
            {
                throw new Ds2StaticValidationException(diagnostics);
            }
            return document;
        }
    }

    /// <summary>
    /// Link mapper that changes only links whose op tag is 3, and returns every other link object
    /// unchanged.
    /// </summary>
    private sealed class NormalizeResetLink : FSharpFunc<CausalLink, CausalLink>
    {
        [DebuggerNonUserCode]
        internal NormalizeResetLink()
            : base()
        {
        }

        public override CausalLink Invoke(CausalLink lnk)
        {
            if (lnk.Op.Tag == 3)
            {
                Endpoint source = lnk.Source;
                Endpoint target = lnk.Target;
                // Endpoints are compared with F# generic equality: a link from an endpoint to an
                // equal endpoint becomes ExplicitReset, and one between different endpoints
                // becomes TokenReset. Source and target are kept as they are in both cases.
                if (source.Equals(target, LanguagePrimitives.GenericEqualityComparer))
                {
                    return new CausalLink(CausalOp.ExplicitReset, lnk.Source, lnk.Target);
                }
                return new CausalLink(CausalOp.TokenReset, lnk.Source, lnk.Target);
            }
            return lnk;
        }

        internal static readonly NormalizeResetLink Instance = new();
    }

    /// <summary>
    /// Rebuilds a flow with every link passed through rewriteLink, keeping link order. All other
    /// fields, including works, unrolled works and both mutex lists, are carried over as they are.
    /// </summary>
    private sealed class RewriteFlowLinks : FSharpFunc<FlowDecl, FlowDecl>
    {
        public FSharpFunc<CausalLink, CausalLink> rewriteLink;

        [DebuggerNonUserCode]
        internal RewriteFlowLinks(FSharpFunc<CausalLink, CausalLink> rewriteLink)
            : base()
        {
            this.rewriteLink = rewriteLink;
        }

        public override FlowDecl Invoke(FlowDecl f)
        {
            FSharpList<CausalLink> links = ListModule.Map(rewriteLink, f.Links);
            return new FlowDecl(f.Uid, f.Name, f.IsOrigin, f.Works, f.UnrolledWorks, links, f.Mutexes, f.ZoneMutexes);
        }
    }

    /// <summary>
    /// Rebuilds a system, applying rewriteLink both to its own links and, through a
    /// RewriteFlowLinks built from the same function, to the links of each of its flows. Works,
    /// APIs, variables, observes and mutexes are copied without changes, so links outside the
    /// system and flow lists are not rewritten.
    /// </summary>
    private sealed class RewriteSystemLinks : FSharpFunc<SystemDecl, SystemDecl>
    {
        public FSharpFunc<CausalLink, CausalLink> rewriteLink;

        [DebuggerNonUserCode]
        internal RewriteSystemLinks(FSharpFunc<CausalLink, CausalLink> rewriteLink)
            : base()
        {
            this.rewriteLink = rewriteLink;
        }

        public override SystemDecl Invoke(SystemDecl s)
        {
            FSharpList<CausalLink> links = ListModule.Map(rewriteLink, s.Links);
            return new SystemDecl(s.Uid, s.Name, s.Kind, s.Dimensions, s.Variables, s.Observes, s.Apis, s.Works, s.UnrolledWorks, ListModule.Map(new RewriteFlowLinks(rewriteLink), s.Flows), links, s.Mutexes, s.ZoneMutexes);
        }
    }

    /// <summary>
    /// Renders the captured document to text with sdfToDs2Text only when invoked, so the caller
    /// controls when rendering happens.
    /// </summary>
    private sealed class RenderDs2Text : FSharpFunc<Unit, string>
    {
        public SdfDocument sdf;

        [DebuggerNonUserCode]
        internal RenderDs2Text(SdfDocument sdf)
            : base()
        {
            this.sdf = sdf;
        }

        public override string Invoke(Unit unit)
        {
            return sdfToDs2Text(sdf);
        }
    }

    /// <summary>
    /// Returns true when the system's Dimensions list is non-empty; an F# list has a null
    /// TailOrNull only when it is empty. Despite the class name, this checks Dimensions only.
    /// </summary>
    private sealed class SystemHasCliItems : FSharpFunc<SystemDecl, bool>
    {
        [DebuggerNonUserCode]
        internal SystemHasCliItems()
            : base()
        {
        }

        public override bool Invoke(SystemDecl s)
        {
            return !(s.Dimensions.TailOrNull == null);
        }

        internal static readonly SystemHasCliItems Instance = new();
    }

    /// <summary>
    /// Returns true when the work's Dimensions list is non-empty; WorkHasItems2 applies the same
    /// test.
    /// </summary>
    private sealed class WorkHasItems : FSharpFunc<WorkDecl, bool>
    {
        [DebuggerNonUserCode]
        internal WorkHasItems()
            : base()
        {
        }

        public override bool Invoke(WorkDecl w)
        {
            return !(w.Dimensions.TailOrNull == null);
        }

        internal static readonly WorkHasItems Instance = new();
    }

    private sealed class WorkHasItems2 : FSharpFunc<WorkDecl, bool>
    {
        [DebuggerNonUserCode]
        internal WorkHasItems2()
            : base()
        {
        }

        public override bool Invoke(WorkDecl w)
        {
            return !(w.Dimensions.TailOrNull == null);
        }

        internal static readonly WorkHasItems2 Instance = new();
    }

    private sealed class MintedKeySelector : FSharpFunc<Minted4IdBundle, string>
    {
        [DebuggerNonUserCode]
        internal MintedKeySelector()
            : base()
        {
        }

        public override string Invoke(Minted4IdBundle m)
        {
            return m.LogicId;
        }

        internal static readonly MintedKeySelector Instance = new();
    }

    private sealed class MintedKeySelector2 : FSharpFunc<Minted4IdBundle, string>
    {
        [DebuggerNonUserCode]
        internal MintedKeySelector2()
            : base()
        {
        }

        public override string Invoke(Minted4IdBundle m)
        {
            return m.LogicId;
        }

        internal static readonly MintedKeySelector2 Instance = new();
    }

    /// <summary>
    /// Returns the first token's duq and dur pair for an origin. An origin with no tokens returns
    /// (int.MaxValue, int.MaxValue), which compares greater than any other pair, so such origins
    /// order after all others under an ascending comparison.
    /// </summary>
    private sealed class OriginFirstSpan : FSharpFunc<ExpressionOrigin, Tuple<int, int>>
    {
        [DebuggerNonUserCode]
        internal OriginFirstSpan()
            : base()
        {
        }

        public override Tuple<int, int> Invoke(ExpressionOrigin origin)
        {
            if (origin.Tokens.Length == 0)
            {
                return new Tuple<int, int>(System.Int32.MaxValue, System.Int32.MaxValue);
            }
            return new Tuple<int, int>(origin.Tokens[0].duq, origin.Tokens[0].dur);
        }

        internal static readonly OriginFirstSpan Instance = new();
    }

    private sealed class IsNonOutputOrigin : FSharpFunc<ExpressionOrigin, bool>
    {
        [DebuggerNonUserCode]
        internal IsNonOutputOrigin()
            : base()
        {
        }

        /// <summary>
        /// Uses exact, case-sensitive ordinal comparison with "output", so "Output" still counts as
        /// a non-output origin.
        /// </summary>
        public override bool Invoke(ExpressionOrigin origin)
        {
            return !string.Equals(origin.Kind, "output");
        }

        internal static readonly IsNonOutputOrigin Instance = new();
    }

    /// <summary>
    /// Captures project, system index, optional flow index and bound names so the resolver can be
    /// passed as a one-argument function over references.
    /// </summary>
    private sealed class ResolveForBindingPass : FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProjectDecl project;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int systemIndex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpOption<int> flowIndex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpList<string> boundNames;

        [DebuggerNonUserCode]
        internal ResolveForBindingPass(ProjectDecl project, int systemIndex, FSharpOption<int> flowIndex, FSharpList<string> boundNames)
            : base()
        {
            this.project = project;
            this.systemIndex = systemIndex;
            this.flowIndex = flowIndex;
            this.boundNames = boundNames;
        }

        public override FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> Invoke(GuardExpressions.Reference reference)
        {
            // This is the same rvelteria as ResolveReference below, but it calls the options
            // variant with both flags set to true. The binding pass therefore resolves references
            // under different rules from the plain resolver.
            return expressionResolveWithOptions(true, true, project, systemIndex, flowIndex, boundNames, reference);
        }
    }

    /// <summary>
    /// Plain resolver that keeps the same captured values as ResolveForBindingPass and forwards
    /// each reference to expressionResolve without extra options.
    /// </summary>
    private sealed class ResolveReference : FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProjectDecl project;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int systemIndex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpOption<int> flowIndex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpList<string> boundNames;

        [DebuggerNonUserCode]
        internal ResolveReference(ProjectDecl project, int systemIndex, FSharpOption<int> flowIndex, FSharpList<string> boundNames)
            : base()
        {
            this.project = project;
            this.systemIndex = systemIndex;
            this.flowIndex = flowIndex;
            this.boundNames = boundNames;
        }

        public override FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> Invoke(GuardExpressions.Reference reference)
        {
            return expressionResolve(project, systemIndex, flowIndex, boundNames, reference);
        }
    }

    /// <summary>
    /// Chooser over (index, binding) pairs that parses each binding's Expression with the flag set
    /// to true. It returns the pair when the formatted parse equals the formatted captured edge. A
    /// parse failure, indicated by a Tag other than 0, or a formatting mismatch gives None, so
    /// bindings that cannot be parsed are skipped rather than reported.
    /// </summary>
    private sealed class MatchEdgeBinding : FSharpFunc<Tuple<int, GuardEdgeBinding>, FSharpOption<Tuple<int, GuardEdgeBinding>>>
    {
        public GuardExpressions.Expr edge;

        [DebuggerNonUserCode]
        internal MatchEdgeBinding(GuardExpressions.Expr edge)
            : base()
        {
            this.edge = edge;
        }

        public override FSharpOption<Tuple<int, GuardEdgeBinding>> Invoke(Tuple<int, GuardEdgeBinding> tupledArg)
        {
            int index = tupledArg.Item1;
            GuardEdgeBinding binding = tupledArg.Item2;
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> result = GuardExpressions.parse(true, binding.Expression);
            if (result.Tag == 0)
            {
                GuardExpressions.Parsed parsed = result.ResultValue;
                // Expressions are matched by their text from GuardExpressions.format, not by
                // object equality. Two separately parsed trees match whenever they format to the
                // same string.
                if (string.Equals(GuardExpressions.format(true, parsed.Expression), GuardExpressions.format(true, edge)))
                {
                    return FSharpOption<Tuple<int, GuardEdgeBinding>>.Some(new Tuple<int, GuardEdgeBinding>(index, binding));
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps a binding only when its ScopePath is ordinally equal to the origin's ScopePath; the
    /// index in the pair is ignored.
    /// </summary>
    private sealed class BindingMatchesOrigin : FSharpFunc<Tuple<int, GuardEdgeBinding>, bool>
    {
        public ExpressionOrigin origin;

        [DebuggerNonUserCode]
        internal BindingMatchesOrigin(ExpressionOrigin origin)
            : base()
        {
            this.origin = origin;
        }

        public override bool Invoke(Tuple<int, GuardEdgeBinding> tupledArg)
        {
            GuardEdgeBinding binding = tupledArg.Item2;
            return string.Equals(binding.ScopePath, origin.ScopePath);
        }
    }

    /// <summary>
    /// Pairs an index with its binding, giving the shape that MatchEdgeBinding,
    /// BindingMatchesOrigin and the other binding helpers take as input.
    /// </summary>
    private sealed class PairIndexWithBinding : OptimizedClosures.FSharpFunc<int, GuardEdgeBinding, Tuple<int, GuardEdgeBinding>>
    {
        [DebuggerNonUserCode]
        internal PairIndexWithBinding()
            : base()
        {
        }

        public override Tuple<int, GuardEdgeBinding> Invoke(int index, GuardEdgeBinding binding)
        {
            return new Tuple<int, GuardEdgeBinding>(index, binding);
        }

        internal static readonly PairIndexWithBinding Instance = new();
    }

    /// <summary>
    /// Selects the reference text from a (text, reference) pair, for example as a key when grouping
    /// or removing duplicates.
    /// </summary>
    private sealed class ReferenceTextSelector : FSharpFunc<Tuple<string, GuardExpressions.Reference>, string>
    {
        [DebuggerNonUserCode]
        internal ReferenceTextSelector()
            : base()
        {
        }

        public override string Invoke(Tuple<string, GuardExpressions.Reference> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly ReferenceTextSelector Instance = new();
    }

    /// <summary>
    /// Parses a binding's PulseReference with the flag set to false and accepts it only when the
    /// whole result is a single reference. It returns that reference with its canonical text from
    /// referenceText. Parse failures and any other expression shape give None.
    /// </summary>
    private sealed class ParseBindingReference : FSharpFunc<Tuple<int, GuardEdgeBinding>, FSharpOption<Tuple<string, GuardExpressions.Reference>>>
    {
        [DebuggerNonUserCode]
        internal ParseBindingReference()
            : base()
        {
        }

        public override FSharpOption<Tuple<string, GuardExpressions.Reference>> Invoke(Tuple<int, GuardEdgeBinding> tupledArg)
        {
            GuardEdgeBinding binding = tupledArg.Item2;
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> result = GuardExpressions.parse(false, binding.PulseReference);
            if (result.Tag == 0 && result.ResultValue.Expression is GuardExpressions.Expr.Ref refExpr)
            {
                GuardExpressions.Reference reference = refExpr.item;
                return FSharpOption<Tuple<string, GuardExpressions.Reference>>.Some(new Tuple<string, GuardExpressions.Reference>(GuardExpressions.referenceText(reference), reference));
            }
            return null;
        }

        internal static readonly ParseBindingReference Instance = new();
    }

    /// <summary>
    /// Returns the raw PulseReference with surrounding whitespace removed, without parsing it, so
    /// text that ParseBindingReference rejects still comes through here.
    /// </summary>
    private sealed class TrimBindingValue : FSharpFunc<Tuple<int, GuardEdgeBinding>, string>
    {
        [DebuggerNonUserCode]
        internal TrimBindingValue()
            : base()
        {
        }

        public override string Invoke(Tuple<int, GuardEdgeBinding> tupledArg)
        {
            GuardEdgeBinding binding = tupledArg.Item2;
            return binding.PulseReference.Trim();
        }

        internal static readonly TrimBindingValue Instance = new();
    }

    /// <summary>
    /// Matches an observe declaration whose Name is ordinally equal to the alias segment's Name;
    /// ObserveMatchesAlias2 uses the same test.
    /// </summary>
    private sealed class ObserveMatchesAlias : FSharpFunc<ObserveDecl, bool>
    {
        public GuardExpressions.Segment @alias;

        [DebuggerNonUserCode]
        internal ObserveMatchesAlias(GuardExpressions.Segment @alias)
            : base()
        {
            this.@alias = @alias;
        }

        public override bool Invoke(ObserveDecl observe)
        {
            return string.Equals(observe.Name, @alias.Name);
        }
    }

    /// <summary>
    /// Matches the system whose Name is ordinally equal to the owner segment's Name, so names that
    /// differ only in case do not match.
    /// </summary>
    private sealed class SystemMatchesOwner : FSharpFunc<SystemDecl, bool>
    {
        public GuardExpressions.Segment owner;

        [DebuggerNonUserCode]
        internal SystemMatchesOwner(GuardExpressions.Segment owner)
            : base()
        {
            this.owner = owner;
        }

        public override bool Invoke(SystemDecl system)
        {
            return string.Equals(system.Name, owner.Name);
        }
    }

    private sealed class ObserveMatchesAlias2 : FSharpFunc<ObserveDecl, bool>
    {
        public GuardExpressions.Segment @alias;

        [DebuggerNonUserCode]
        internal ObserveMatchesAlias2(GuardExpressions.Segment @alias)
            : base()
        {
            this.@alias = @alias;
        }

        public override bool Invoke(ObserveDecl observe)
        {
            return string.Equals(observe.Name, @alias.Name);
        }
    }
}
