/*
 * Defines the contracts for scanning over state held as F# maps of string keys to scalar values,
 * in two steps: a prepare step and a commit step.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan;

public interface IArtifactScanRunner
{
    string ProgramName { get; }
    string BackendKind { get; }
    int UsesModelStep { get; }
    FSharpMap<string, ScalarValue> ReadState();
    void SetInputs(FSharpMap<string, ScalarValue> inputs);
    PreparedArtifactScan PrepareScan();
    /// <summary>
    /// Takes the value that PrepareScan returned, so PrepareScan must run first.
    /// </summary>
    FSharpMap<string, ScalarValue> CommitPreparedScan(PreparedArtifactScan scan);
}

public interface IArtifactInstructionObserver
{
    ObservedArtifactScan PrepareObservedScan(int maxRecords, int maxOperandReads);
}
