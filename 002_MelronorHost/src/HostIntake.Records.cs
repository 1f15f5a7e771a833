using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// The intake record types whose declarations the other HostIntake pieces use, and the fields of
/// the records whose constructors and comparers stand in those pieces.
/// </summary>
public static partial class HostIntake
{
    public sealed partial class IntakeRules
    {
        internal readonly string version;
        internal readonly string sha256;
        internal readonly FSharpList<string> kinds;
        internal readonly FSharpMap<string, string> aliases;
        internal readonly Regex marker;
        internal readonly FSharpList<string> markerPrefixes;
        internal readonly Regex assumptionMarker;
        internal readonly FSharpList<Regex> badMarkers;
        internal readonly FSharpList<Regex> addr2;
        internal readonly Regex qty;
        internal readonly Regex quoted;
        internal readonly Regex wordScan;
        internal readonly Regex wordPattern;
        internal readonly FSharpSet<string> wordRoles;
        internal readonly FSharpSet<string> stopWords;
        internal readonly FSharpSet<string> coverRoles;
        internal readonly FSharpMap<string, decimal> timeUnits;
        internal readonly Regex timeText;
        internal readonly FSharpSet<string> commaLangs;
        internal readonly Regex distributive;
        internal readonly Regex realTime;
        internal readonly FSharpSet<char> foldRemove;
        internal readonly FSharpList<string> ruleIds;
        internal readonly FSharpMap<string, string> ruleTexts;
        internal readonly FSharpMap<string, string> ruleDefaults;
        internal readonly FSharpMap<string, FSharpList<string>> kindTables;
        internal readonly FSharpMap<string, string> kindCards;
        internal readonly FSharpMap<string, FSharpList<string>> kindRules;
        internal readonly FSharpMap<string, FSharpList<string>> kindSyntaxKeys;
        internal readonly FSharpMap<string, FSharpList<FSharpList<string>>> kindRequiredRoles;
        internal readonly FSharpMap<string, string> severity;
        internal readonly FSharpMap<string, FSharpMap<string, string>> severityOverrides;
        internal readonly FSharpList<Tuple<string, string>> partialSheetSeverity;
        internal readonly FSharpMap<string, CapSet> caps2;
        internal readonly int sheetBytes;
        internal readonly int sheetRows;
        internal readonly int echoChars;
        internal readonly int quickFixChars;
        internal readonly FSharpList<string> truncationOrder;
        internal readonly Regex sheetPlaceholder;
        internal readonly FSharpList<decimal> timeGrid;
        internal readonly int makespanBase;
        internal readonly int makespanPerTransferEdge;
        internal readonly int makespanPerZeroMsWork;
    }

    public sealed partial class Sheet
    {
        internal JsonObject Node2 { get; }
        internal JsonObject Received3 { get; }
        internal bool AsString3 { get; }
        internal FSharpList<Row> Sources3 { get; }
        internal FSharpList<Row> Lines2 { get; }
        internal FSharpList<Row> Visuals3 { get; }
        internal FSharpMap<string, FSharpList<Row>> Facts3 { get; }
        internal FSharpList<Row> Assumptions3 { get; }
        internal FSharpList<Row> Unknowns2 { get; }
        internal FSharpList<Row> Ignored3 { get; }
    }

    public sealed partial class Token
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Class3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Value3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Unit2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int Start3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int End3;

        internal Token(string cls, string value, string unit, int start, int end)
        {
            Class3 = cls;
            Value3 = value;
            Unit2 = unit;
            Start3 = start;
            End3 = end;
        }

        public int CompareTo(Token obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            if (obj == null) return 1;
            int n = string.CompareOrdinal(Class3, obj.Class3);
            return n < 0 ? n : HostIntake.CompareTokensWithOrder(this, obj, n, null);
        }

        public int CompareTo(object obj) => CompareTo((Token)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            Token other = (Token)obj;
            if (this == null) return other == null ? 0 : -1;
            if (other == null) return 1;
            return HostIntake.CompareTokens(this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null) return 0;
            int num = 0;
            num = -1640531527 + (End3 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (Start3 + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((Unit2?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((Value3?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            return -1640531527 + ((Class3?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        }
    }

    internal sealed partial class Ctx
    {
        internal IntakeRules Rules2 { get; }
        internal Sheet Sheet2 { get; }
        internal FSharpMap<string, Row> RowsById { get; }
        internal FSharpMap<string, string> LineTexts { get; }
        internal FSharpMap<string, string> LineNormalizedTexts { get; }
        internal FSharpMap<string, FSharpList<Token>> LineTokens2 { get; }
        internal FSharpMap<string, Row> RowsByName { get; }
        internal FSharpSet<string> SourceIds { get; }
        internal FSharpSet<string> TargetIds { get; }
        internal FSharpMap<string, TimeAxis> TimeAxes { get; }
        internal FSharpList<Lane> Lanes2 { get; }

        internal Ctx(IntakeRules rules, Sheet sheet, FSharpMap<string, Row> rowsById, FSharpMap<string, string> lineTexts, FSharpMap<string, string> lineNormalizedTexts, FSharpMap<string, FSharpList<Token>> lineTokens, FSharpMap<string, Row> rowsByName, FSharpSet<string> sourceIds, FSharpSet<string> targetIds, FSharpMap<string, TimeAxis> timeAxes, FSharpList<Lane> lanes)
        {
            Rules2 = rules;
            Sheet2 = sheet;
            RowsById = rowsById;
            LineTexts = lineTexts;
            LineNormalizedTexts = lineNormalizedTexts;
            LineTokens2 = lineTokens;
            RowsByName = rowsByName;
            SourceIds = sourceIds;
            TargetIds = targetIds;
            TimeAxes = timeAxes;
            Lanes2 = lanes;
        }
    }

    internal sealed partial class LineFact
    {
        internal int Location { get; }
        internal FSharpList<int> Alternates { get; }
        internal FactStatus FactStatusValue { get; }
        internal string Summary { get; }
        internal string SourceText { get; }
        internal string Notes { get; }
    }

    internal sealed partial class RunView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool PlanExceedsCap;
    }

    /// <summary>
    /// One row of an intake sheet table: the table, its index there, the JSON object, its "st"
    /// status, its optional "rule" and its "ev" evidence list.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Row
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string tableName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int rowIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly JsonObject jsonObj;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string stValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<string> ruleOption;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> evList;

        internal Row(string table, int index, JsonObject obj, string status, FSharpOption<string> rule, FSharpList<string> ev)
        {
            tableName = table;
            rowIndex = index;
            jsonObj = obj;
            stValue = status;
            ruleOption = rule;
            evList = ev;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Row, string>>(new PrintfFormat<FSharpFunc<Row, string>, Unit, string, string, Row>("%+A")).Invoke(this);
        }
    }

    /// <summary>
    /// A replacement of one source line's text, offered with a finding.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class QuickFix : IEquatable<QuickFix>, IStructuralEquatable, IComparable<QuickFix>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int fixLineNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string fromText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string toText;

        internal QuickFix(int line, string from, string to)
        {
            fixLineNumber = line;
            fromText = from;
            toText = to;
        }

        public int CompareTo(QuickFix obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            if (obj == null) return 1;
            int n = (fixLineNumber > obj.fixLineNumber ? 1 : 0) - (fixLineNumber < obj.fixLineNumber ? 1 : 0);
            if (n != 0) return n;
            n = string.CompareOrdinal(fromText, obj.fromText);
            return n != 0 ? n : string.CompareOrdinal(toText, obj.toText);
        }

        public int CompareTo(object obj) => CompareTo((QuickFix)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((QuickFix)obj);

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null) return 0;
            int num = 0;
            num = -1640531527 + ((toText?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((fromText?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            return -1640531527 + (fixLineNumber + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(QuickFix obj)
        {
            if (this == null) return obj == null;
            return obj != null && fixLineNumber == obj.fixLineNumber && string.Equals(fromText, obj.fromText) && string.Equals(toText, obj.toText);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is QuickFix other && Equals(other);

        public override bool Equals(object obj) => obj is QuickFix other && Equals(other);
    }

    /// <summary>
    /// One intake finding. Ordering and hashing stand in CompareFindings, CompareFindingsWithComparer
    /// and HashFinding.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Finding : IEquatable<Finding>, IStructuralEquatable, IComparable<Finding>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string codeText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string severityText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string pathText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string messageText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<string> fixText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<int> lineNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<QuickFix> quickFixValue;

        internal Finding(string code, string sev, string path, string msg, FSharpOption<string> fix, FSharpOption<int> line, FSharpOption<QuickFix> quickFix)
        {
            codeText = code;
            severityText = sev;
            pathText = path;
            messageText = msg;
            fixText = fix;
            lineNumber = line;
            quickFixValue = quickFix;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Finding, string>>(new PrintfFormat<FSharpFunc<Finding, string>, Unit, string, string, Finding>("%+A")).Invoke(this);
        }

        public int CompareTo(Finding obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            return obj == null ? 1 : HostIntake.CompareFindings(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((Finding)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            Finding other = (Finding)obj;
            if (this == null) return other == null ? 0 : -1;
            return other == null ? 1 : HostIntake.CompareFindingsWithComparer(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : HostIntake.HashFinding(comp, this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(Finding obj, IEqualityComparer comp)
        {
            if (this == null) return obj == null;
            return obj != null && string.Equals(codeText, obj.codeText) && string.Equals(severityText, obj.severityText)
                && string.Equals(pathText, obj.pathText) && string.Equals(messageText, obj.messageText)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, fixText, obj.fixText)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, lineNumber, obj.lineNumber)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, quickFixValue, obj.quickFixValue);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is Finding other && Equals(other, comp);

        public bool Equals(Finding obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override bool Equals(object obj) => obj is Finding other && Equals(other);
    }

    /// <summary>
    /// The sheet object read from a request, and whether it came as a JSON string.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SheetInput
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly JsonObject sheet2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly bool asStringFlag;

        internal SheetInput(JsonObject sheet, bool asString)
        {
            sheet2 = sheet;
            asStringFlag = asString;
        }
    }

    /// <summary>
    /// A time on an axis and the samples that bracket it (Low = High = Point when it is exact).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class Boundary
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly decimal Point;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly decimal Low;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly decimal High;

        internal Boundary(decimal point, decimal low, decimal high)
        {
            Point = point;
            Low = low;
            High = high;
        }
    }

    /// <summary>
    /// One timeline fact placed on its source's time axis.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class Lane
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Key;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Entity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Row Row;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly TimeAxis Axis;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Boundary Start;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<Boundary> End;

        internal Lane(string key, string entity, Row row, TimeAxis axis, Boundary start, FSharpOption<Boundary> end)
        {
            Key = key;
            Entity = entity;
            Row = row;
            Axis = axis;
            Start = start;
            End = end;
        }
    }

    /// <summary>
    /// How two timeline lanes relate in time.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    internal sealed class Relation : IEquatable<Relation>, IStructuralEquatable
    {
        internal static class Tags
        {
            public const int Before = 0;
            public const int After = 1;
            public const int Parallel = 2;
            public const int Unresolved = 3;
            public const int Undecided = 4;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        private Relation(int tag)
        {
            _tag = tag;
        }

        internal static readonly Relation _unique_Before = new Relation(Tags.Before);
        internal static readonly Relation _unique_After = new Relation(Tags.After);
        internal static readonly Relation _unique_Parallel = new Relation(Tags.Parallel);
        internal static readonly Relation _unique_Unresolved = new Relation(Tags.Unresolved);
        internal static readonly Relation _unique_Undecided = new Relation(Tags.Undecided);

        internal static Relation Before => _unique_Before;
        internal static Relation After => _unique_After;
        internal static Relation Parallel => _unique_Parallel;
        internal static Relation Unresolved => _unique_Unresolved;
        internal static Relation Undecided => _unique_Undecided;

        internal int Tag => _tag;
        internal bool IsBefore => _tag == Tags.Before;
        internal bool IsParallel => _tag == Tags.Parallel;
        internal bool IsUnresolved => _tag == Tags.Unresolved;

        public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : _tag;

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(Relation obj) => this == null ? obj == null : obj != null && _tag == obj._tag;

        public bool Equals(object obj, IEqualityComparer comp) => obj is Relation other && Equals(other);

        public override bool Equals(object obj) => obj is Relation other && Equals(other);
    }

    /// <summary>
    /// How many source-line tokens the sheet bound, used or ignored, and the unused ones as
    /// (line, token, class).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Coverage : IComparable<Coverage>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int tokenCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int boundCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int usedCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int ignoredCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<Tuple<string, string, string>> unusedList;

        internal Coverage(int tokens, int bound, int used, int ignored, FSharpList<Tuple<string, string, string>> unused)
        {
            tokenCount = tokens;
            boundCount = bound;
            usedCount = used;
            ignoredCount = ignored;
            unusedList = unused;
        }

        public int CompareTo(Coverage obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            if (obj == null) return 1;
            int n = (tokenCount > obj.tokenCount ? 1 : 0) - (tokenCount < obj.tokenCount ? 1 : 0);
            return n != 0 ? n : HostIntake.CompareCoverage(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((Coverage)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            Coverage other = (Coverage)obj;
            if (this == null) return other == null ? 0 : -1;
            if (other == null) return 1;
            int n = (tokenCount > other.tokenCount ? 1 : 0) - (tokenCount < other.tokenCount ? 1 : 0);
            return n != 0 ? n : HostIntake.CompareCoverageWith(comp, this, other, null);
        }
    }

    /// <summary>
    /// What the sheet says about one fact of the source: seen, assumed under a rule, unknown, or
    /// not in the sheet at all.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    internal class FactStatus : IEquatable<FactStatus>, IStructuralEquatable, IComparable<FactStatus>, IComparable, IStructuralComparable
    {
        internal static class Tags
        {
            public const int FactSeen = 0;
            public const int FactAssumed = 1;
            public const int FactUnknown = 2;
            public const int FactNotInSheet = 3;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        internal FactStatus(int tag)
        {
            _tag = tag;
        }

        internal static readonly FactStatus _unique_FactSeen = new FactStatus(Tags.FactSeen);
        internal static readonly FactStatus _unique_FactUnknown = new FactStatus(Tags.FactUnknown);
        internal static readonly FactStatus _unique_FactNotInSheet = new FactStatus(Tags.FactNotInSheet);

        internal static FactStatus FactSeen => _unique_FactSeen;
        internal static FactStatus FactUnknown => _unique_FactUnknown;
        internal static FactStatus FactNotInSheet => _unique_FactNotInSheet;

        internal int Tag => _tag;

        [Serializable]
        internal sealed class FactAssumed : FactStatus
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _rule;

            internal FactAssumed(string rule) : base(Tags.FactAssumed)
            {
                _rule = rule;
            }
        }

        public int CompareTo(FactStatus obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            if (obj == null) return 1;
            if (_tag != obj._tag) return _tag < obj._tag ? -1 : 1;
            return this is FactAssumed a ? string.CompareOrdinal(a._rule, ((FactAssumed)obj)._rule) : 0;
        }

        public int CompareTo(object obj) => CompareTo((FactStatus)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((FactStatus)obj);

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null) return 0;
            return this is FactAssumed a ? -1640531527 + ((a._rule?.GetHashCode() ?? 0) + 64) : _tag;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(FactStatus obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(FactStatus obj)
        {
            if (this == null) return obj == null;
            if (obj == null || _tag != obj._tag) return false;
            return !(this is FactAssumed a) || string.Equals(a._rule, ((FactAssumed)obj)._rule);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is FactStatus other && Equals(other);

        public override bool Equals(object obj) => obj is FactStatus other && Equals(other);
    }

    /// <summary>
    /// The source audit's counts and findings. Ordering past the first two fields stands in
    /// CompareAuditResults.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class AuditResult
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<Finding> FindingList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int FactCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int RealizedCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int AssumedMarkedCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int UnmarkedCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int NotInSheetCount;

        internal AuditResult(FSharpList<Finding> findings, int facts, int realized, int assumedMarked, int unmarked, int notInSheet)
        {
            FindingList = findings;
            FactCount = facts;
            RealizedCount = realized;
            AssumedMarkedCount = assumedMarked;
            UnmarkedCount = unmarked;
            NotInSheetCount = notInSheet;
        }
    }
}
