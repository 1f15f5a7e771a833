/*
 * Renders one work declaration as text into a shared StringBuilder. It first gathers every
 * optional clause of the work into a list of body lines in a fixed order: when, skip when, while,
 * interlocks, duration, action, sensing, IO specs, token assignments, calls, required capability
 * and candidate pool. It then writes either a one-line declaration ending in a semicolon when no
 * clause applies, or a braced block holding those lines. Each body line is the caller's indent
 * plus four spaces, and the closing brace sits at the caller's indent.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas {

public static partial class AasxPackageEngine {
  /// <summary>
  /// Callers supply the indent for the header and closing brace, and fmtRefFn to turn call and
  /// candidate references into text. Reserved words are used to quote the work name and token field
  /// names.
  /// </summary>
  internal static void AppendWorkDecl(Melronor.Core.SdfDocument sdf, FSharpSet<string> reservedWords, StringBuilder sb, FSharpFunc<string, string> fmtRefFn, string indent, Melronor.Core.WorkDecl w) {
    // An empty dimension list gives an empty suffix. Otherwise each dimension goes through the
    // shared formatter and the results are joined inside brackets, so two dimensions give "[d1,
    // d2]" directly after the name.
    string dims = w.Dimensions.TailOrNull == null ? "" : String.Concat("[", String.Join(", ", ListModule.Map<Melronor.Core.DimensionDecl, string>(Melronor.Core.CoreEngine.DimensionFormatter.Instance, w.Dimensions)), "]");
    string finished = w.InitialFinished ? " finished" : "";
    string name = QuoteIdentifier(reservedWords, w.Name);
    // Clauses are buffered here rather than written straight to sb, because whether the header
    // ends in ";" or "{" depends on whether any clause was produced.
    List<string> lines = new List<string>();
    {
      FSharpOption<string> whenOpt = w.WhenExpr;
      if (whenOpt != null) {
        string expr = whenOpt.Value;
        // Guard expressions are not copied verbatim; they are rewritten for the document's
        // language version before printing, giving e.g. indent + "    when <expr>;".
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    when %s;")), indent, Melronor.Core.CoreEngine.expressionForExecution(sdf.LanguageVersion, expr)));
      }
    }
    {
      FSharpOption<string> skipWhenOpt = w.SkipWhenExpr;
      if (skipWhenOpt != null) {
        string expr = skipWhenOpt.Value;
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    skip when %s;")), indent, Melronor.Core.CoreEngine.expressionForExecution(sdf.LanguageVersion, expr)));
      }
    }
    {
      FSharpOption<string> whileOpt = w.WhileExpr;
      if (whileOpt != null) {
        string expr = whileOpt.Value;
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    while %s;")), indent, Melronor.Core.CoreEngine.expressionForExecution(sdf.LanguageVersion, expr)));
      }
    }
    {
      // An F# list is walked by hand: an empty list has a null TailOrNull, so the loop runs once
      // per element, reading the head and then stepping to the tail.
      FSharpList<Melronor.Core.InterlockDecl> list = w.Interlocks;
      FSharpList<Melronor.Core.InterlockDecl> tail = list.TailOrNull;
      while (tail != null) {
        Melronor.Core.InterlockDecl interlock = list.HeadOrDefault;
        string reason;
        {
          FSharpOption<string> reasonOpt = interlock.ReasonOpt;
          if (reasonOpt != null) {
            string text = reasonOpt.Value;
            // Backslashes are escaped before quotes and line breaks so the backslashes added by
            // later replacements are not doubled. For example, a reason of a"b becomes the suffix
            // "a\"b" with a leading space.
            reason = String.Concat(" ", String.Concat("\"", text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n"), "\""));
          } else {
            reason = "";
          }
        }
        // The interlock expression is rewritten for the language version like the guards; the
        // reason suffix is empty when no reason exists, leaving "interlock <expr>;".
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>("%s    interlock %s%s;")), indent, Melronor.Core.CoreEngine.expressionForExecution(sdf.LanguageVersion, interlock.Expr), reason));
        list = tail;
        tail = list.TailOrNull;
      }
    }
    // The numeric duration only decides whether the clause appears; the printed value is the raw
    // source text, so its original spelling and units are kept.
    if (w.DurationMs > 0) {
      lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    duration %s;")), indent, w.DurationRaw));
    }
    {
      Melronor.Core.ActionPolicy action = w.Action;
      // A pulse action always prints its milliseconds; 250 is rendered as "action pulse 250ms;".
      if (action is Melronor.Core.ActionPolicy.ActionPulse) { int ms = ((Melronor.Core.ActionPolicy.ActionPulse)action).durationMs;
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    action pulse %s;")), indent, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(ms)));
      } else if (action is Melronor.Core.ActionPolicy.ActionLatch) {
        lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s    action latch;")).Invoke(indent));
      } else { var normal = (Melronor.Core.ActionPolicy.ActionNormal)action; var msOpt = normal.durationMsOpt;
        if (msOpt != null) {
          int ms = msOpt.Value;
          lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    action normal %s;")), indent, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(ms)));
        }
      }
    }
    {
      // Sensing policies that match none of the four tested cases add no line. Pulse and latch
      // always carry a duration, and normal without a duration is omitted.
      Melronor.Core.SensingPolicy sensing = w.Sensing;
      if (sensing is Melronor.Core.SensingPolicy.SensingPulse pulse) {
        int ms = pulse.durationMs;
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    sensing pulse %s;")), indent, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(ms)));
      } else if (sensing is Melronor.Core.SensingPolicy.SensingLatch latch) {
        int ms = latch.durationMs;
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    sensing latch %s;")), indent, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(ms)));
      } else if (sensing is Melronor.Core.SensingPolicy.SensingVirtual virtualSensing) {
        var msOpt = virtualSensing.durationMsOpt;
        if (msOpt != null) {
          int ms = msOpt.Value;
          lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    sensing virtual %s;")), indent, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(ms)));
        } else {
          // Virtual sensing, unlike normal sensing, still prints a bare clause when it has no
          // duration.
          lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s    sensing virtual;")).Invoke(indent));
        }
      } else if (sensing is Melronor.Core.SensingPolicy.SensingNormal normalSensing) {
        var msOpt = normalSensing.durationMsOpt;
        if (msOpt != null) {
          int ms = msOpt.Value;
          lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    sensing normal %s;")), indent, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%dms")).Invoke(ms)));
        }
      }
    }
    {
      FSharpList<string> list = w.IoSpecs;
      FSharpList<string> tail = list.TailOrNull;
      while (tail != null) {
        string ioSpec = list.HeadOrDefault;
        // IO specs are appended exactly as stored, with no terminating semicolon added, so each
        // spec string must already carry its own ending.
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    %s")), indent, ioSpec));
        list = tail;
        tail = list.TailOrNull;
      }
    }
    {
      FSharpList<Melronor.Core.TokenAssignOp> list = w.TokenOps;
      FSharpList<Melronor.Core.TokenAssignOp> tail = list.TailOrNull;
      while (tail != null) {
        Melronor.Core.TokenAssignOp tokenOp = list.HeadOrDefault;
        // Only the field name is quoted against reserved words; the expression text is printed raw
        // and is not rewritten for the language version.
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>("%s    token.%s = %s;")), indent, QuoteIdentifier(reservedWords, tokenOp.Field), tokenOp.ExprText));
        list = tail;
        tail = list.TailOrNull;
      }
    }
    // Stored call specs take precedence. The Calls list is only formatted when there are no call
    // specs, so the two never both appear.
    bool noCallSpecs = w.CallSpecs.TailOrNull == null;
    if (!noCallSpecs) {
      {
        FSharpList<string> list = w.CallSpecs;
        FSharpList<string> tail = list.TailOrNull;
        while (tail != null) {
          string callSpec = list.HeadOrDefault;
          // Like IO specs, call specs are emitted verbatim with no semicolon appended.
          lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    %s")), indent, callSpec));
          list = tail;
          tail = list.TailOrNull;
        }
      }
    } else {
      bool noCalls = w.Calls.TailOrNull == null;
      if (!noCalls) {
        // Calls are rendered through fmtRefFn and chained with " > ", so calls A and B give "A >
        // B;".
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    %s;")), indent, String.Join(" > ", ListModule.Map(fmtRefFn, w.Calls))));
      }
    }
    {
      FSharpOption<string> capabilityOpt = w.RequiredCapability;
      if (capabilityOpt != null) {
        string capability = capabilityOpt.Value;
        // The capability text is printed unquoted and unmodified.
        lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    RequiredCapability = %s;")), indent, capability));
      }
    }
    bool noCandidates = w.CandidatePool.TailOrNull == null;
    if (!noCandidates) {
      // Candidates go through the same reference formatter as calls but are listed with commas
      // inside brackets, e.g. "CandidatePool = [A, B];".
      lines.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s    CandidatePool = [%s];")), indent, String.Join(", ", ListModule.Map(fmtRefFn, w.CandidatePool))));
    }
    // With no clauses the declaration collapses to a single statement, e.g. indent + "work Drill
    // finished;", and the method returns before any braces are written.
    if (lines.Count == 0) { sb.AppendLine(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("%swork %s%s%s;")), indent, name, dims, finished)); return; }
    // The header repeats the name, dimension and finished parts of the short form but opens a
    // block. The buffered lines follow in the order they were collected.
    sb.AppendLine(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("%swork %s%s%s {")), indent, name, dims, finished));
    foreach (var line in lines) sb.AppendLine(line);
    sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s}")).Invoke(indent));
  }
}
}
