// BgJobEntry: the background verification job record that the job filters, result writers and
// structural helpers (Melronor.Host.HostSerializers.cs) read; no file declared it (002-state).
using System;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSerializers
    {
        /// <summary>
        /// One background job. Identity fields are fixed; state, progress, timestamps, result and
        /// worker are updated while the job runs.
        /// </summary>
        [Serializable]
        public sealed class BgJobEntry : IEquatable<BgJobEntry>
        {
            public string jobId { get; }
            public string operation { get; }
            public string targetRevision { get; }
            public bool workspaceBound { get; }
            public string sourceSha256 { get; }
            public string state { get; set; }
            public bool cancelRequested { get; set; }
            public int progressPct { get; set; }
            public int scansVerified { get; set; }
            public bool autoAdoptEligible { get; set; }
            public string createdAt { get; }
            public string updatedAt { get; set; }
            public FSharpOption<JsonObject> resultSummary { get; set; }
            public CancellationTokenSource cts { get; }
            public FSharpOption<Task> workerTask { get; set; }
            public FSharpOption<JsonObject> requestPayload { get; }
            public bool ownerCreated { get; }
            public string principalId { get; }

            public BgJobEntry(string jobId, string operation, string targetRevision, bool workspaceBound, string sourceSha256, string state, bool cancelRequested, int progressPct, int scansVerified, bool autoAdoptEligible, string createdAt, string updatedAt, FSharpOption<JsonObject> resultSummary, CancellationTokenSource cts, FSharpOption<Task> workerTask, FSharpOption<JsonObject> requestPayload, bool ownerCreated, string principalId)
            {
                this.jobId = jobId;
                this.operation = operation;
                this.targetRevision = targetRevision;
                this.workspaceBound = workspaceBound;
                this.sourceSha256 = sourceSha256;
                this.state = state;
                this.cancelRequested = cancelRequested;
                this.progressPct = progressPct;
                this.scansVerified = scansVerified;
                this.autoAdoptEligible = autoAdoptEligible;
                this.createdAt = createdAt;
                this.updatedAt = updatedAt;
                this.resultSummary = resultSummary;
                this.cts = cts;
                this.workerTask = workerTask;
                this.requestPayload = requestPayload;
                this.ownerCreated = ownerCreated;
                this.principalId = principalId;
            }

            public bool Equals(BgJobEntry obj) =>
                obj != null && StructurallyEqualsWithComparer(this, obj, LanguagePrimitives.GenericEqualityComparer, null);

            public override bool Equals(object obj) => obj is BgJobEntry e && Equals(e);

            public override int GetHashCode() => ComputeStructuralHash(LanguagePrimitives.GenericEqualityComparer, this, null);
        }
    }
}
