// SealedPlcBundle: a sealed SILS PLC bundle as the bundle store keeps it (fields in the order
// readSealedBundleManifestFromDir constructs them); no file declared it (002-state).
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        [Serializable]
        public sealed class SealedPlcBundle
        {
            public string bundleId { get; }
            public string executionId2 { get; }
            public string artifactRevision { get; }
            public string sourceSha256 { get; }
            public string canonicalDs2Sha256 { get; }
            public string sealDigest { get; }
            public string manifestSha256 { get; }
            public int scanPeriodMs { get; }
            public string programHash { get; }
            public string ds2Source { get; }
            public byte[] stBytes { get; }
            public string stSha256 { get; }
            public byte[] ldXmlBytes { get; }
            public string ldXmlSha256 { get; }
            public string lockstepSha256 { get; }
            public FSharpOption<string> bundleDirOpt { get; }
            public FSharpOption<string> exportShaDirOpt { get; }

            public SealedPlcBundle(string bundleId, string executionId2, string artifactRevision, string sourceSha256, string canonicalDs2Sha256, string sealDigest, string manifestSha256, int scanPeriodMs, string programHash, string ds2Source, byte[] stBytes, string stSha256, byte[] ldXmlBytes, string ldXmlSha256, string lockstepSha256, FSharpOption<string> bundleDirOpt, FSharpOption<string> exportShaDirOpt)
            {
                this.bundleId = bundleId;
                this.executionId2 = executionId2;
                this.artifactRevision = artifactRevision;
                this.sourceSha256 = sourceSha256;
                this.canonicalDs2Sha256 = canonicalDs2Sha256;
                this.sealDigest = sealDigest;
                this.manifestSha256 = manifestSha256;
                this.scanPeriodMs = scanPeriodMs;
                this.programHash = programHash;
                this.ds2Source = ds2Source;
                this.stBytes = stBytes;
                this.stSha256 = stSha256;
                this.ldXmlBytes = ldXmlBytes;
                this.ldXmlSha256 = ldXmlSha256;
                this.lockstepSha256 = lockstepSha256;
                this.bundleDirOpt = bundleDirOpt;
                this.exportShaDirOpt = exportShaDirOpt;
            }
        }
    }
}
