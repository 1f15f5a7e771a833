using System;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The text pieces RewriteWithExecPermits and ReplaceVariableInitialValue splice into a
/// canonical ST program, in its declaration form "    NAME : TYPE := INIT;".
/// </summary>
public static partial class RuntimeEngine
{
    /// <summary>The VAR_INPUT declaration of a work's added command input (BOOL, initially FALSE).</summary>
    [Serializable]
    internal sealed class ExtraDeclarationFormatter : FSharpFunc<string, string>
    {
        public FSharpMap<string, string> extraCmdByWid;
        internal ExtraDeclarationFormatter(FSharpMap<string, string> extraCmdByWid) { this.extraCmdByWid = extraCmdByWid; }
        public override string Invoke(string wid) => "    " + extraCmdByWid[wid] + " : BOOL := FALSE;";
    }

    /// <summary>Keeps the matched VAR_INPUT line and adds the declarations after it.</summary>
    internal sealed class DeclLinesAppender
    {
        internal string lines;
        internal DeclLinesAppender(string lines) { this.lines = lines; }
        internal string Invoke(Match m) => m.Value + "\n" + lines;
    }

    /// <summary>Keeps the matched PROGRAM line and opens a VAR_INPUT block with the declarations after it.</summary>
    internal sealed class VarInputBlockAppender
    {
        internal string lines;
        internal VarInputBlockAppender(string lines) { this.lines = lines; }
        internal string Invoke(Match m) => m.Value + "\nVAR_INPUT\n" + lines + "\nEND_VAR";
    }

    [Serializable]
    internal sealed class OriginWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public string wid;
        internal OriginWorkMatcher(string wid) { this.wid = wid; }
        public override bool Invoke(IrWork w) => w.IsOriginWork && string.Equals(w.Id, wid, StringComparison.Ordinal);
    }

    /// <summary>ORs the gated command into the work's wanted assignment: "W := (expr) OR gate;".</summary>
    internal sealed class GatedCmdAssignmentFormatter
    {
        internal string gated;
        internal string wantedVar;
        internal GatedCmdAssignmentFormatter(string gated, string wantedVar) { this.gated = gated; this.wantedVar = wantedVar; }
        internal string Invoke(Match m) => wantedVar + " := (" + m.Groups[1].Value + ") OR " + gated + ";" + (m.Value.EndsWith("\r", StringComparison.Ordinal) ? "\r" : "");
    }

    /// <summary>Keeps the declaration head and the text after the semicolon, replacing only the initial value.</summary>
    internal sealed class LiteralReplacer
    {
        internal string literal;
        internal LiteralReplacer(string literal) { this.literal = literal; }
        internal string Invoke(Match m) => m.Groups[1].Value + literal + m.Groups[2].Value;
    }

    [Serializable]
    internal sealed class WidEqualityPredicate : FSharpFunc<IrWork, bool>
    {
        public string wid;
        internal WidEqualityPredicate(string wid) { this.wid = wid; }
        public override bool Invoke(IrWork w) => string.Equals(w.Id, wid, StringComparison.Ordinal);
    }
}
