/*
 * Bundles what a scan consults: a curried guard predicate over an IrWork, a bool and an optional
 * string, one string-to-int map and four string sets. The constructor stores each argument as
 * given and get-only properties expose them. The class overrides neither Equals nor GetHashCode,
 * so two instances are equal only when they are the same object.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Rt;
namespace Melronor.Runtime
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class MilsScanSettings
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> evaluateGuard;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, int> ownDurations;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> completionPermitted;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> durationPermitted;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> executionPermitted;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> acknowledgedCallResets;
    [CompilationMapping(SourceConstructFlags.Field)]
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> EvaluateGuard
    {
      [DebuggerNonUserCode]
      get { return this.evaluateGuard; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpMap<string, int> OwnDurations
    {
      [DebuggerNonUserCode]
      get { return this.ownDurations; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpSet<string> CompletionPermitted
    {
      [DebuggerNonUserCode]
      get { return this.completionPermitted; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpSet<string> DurationPermitted
    {
      [DebuggerNonUserCode]
      get { return this.durationPermitted; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpSet<string> ExecutionPermitted
    {
      [DebuggerNonUserCode]
      get { return this.executionPermitted; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpSet<string> AcknowledgedCallResets
    {
      [DebuggerNonUserCode]
      get { return this.acknowledgedCallResets; }
    }
    /// <summary>
    /// Arguments are stored without null checks, so a null passed here surfaces only when a caller
    /// reads and uses the matching property.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsScanSettings))]
    public MilsScanSettings(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> evaluateGuard, FSharpMap<string, int> ownDurations, FSharpSet<string> completionPermitted, FSharpSet<string> durationPermitted, FSharpSet<string> executionPermitted, FSharpSet<string> acknowledgedCallResets)
    {
      this.evaluateGuard = evaluateGuard;
      this.ownDurations = ownDurations;
      this.completionPermitted = completionPermitted;
      this.durationPermitted = durationPermitted;
      this.executionPermitted = executionPermitted;
      this.acknowledgedCallResets = acknowledgedCallResets;
    }
    /// <summary>
    /// %+A is F#'s structured formatting, printing the record with its field names and values; the
    /// guard field prints as a function value, not as its code.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsScanSettings, string>>(new PrintfFormat<FSharpFunc<MilsScanSettings, string>, Unit, string, string, MilsScanSettings>("%+A")).Invoke(this);
  }
}
