namespace Melronor.Aas
{
    /// <summary>
    /// In-memory transaction state entry for a staged artefact awaiting commit.
    /// </summary>
    internal sealed class StagedTxEntry
    {
        /// <summary>
        /// Nothing here checks the ids or other strings for null or empty; callers must supply
        /// valid values.
        /// </summary>
        internal string TxId { get; }
        internal string ShellId { get; }
        internal string StagingKind { get; }
        internal string StagingPath { get; }
        internal string Status { get; }
        /// <summary>
        /// Held as a string rather than a DateTime, so no parsing or time-zone handling happens
        /// here.
        /// </summary>
        internal string CreatedAtUtc { get; }
        internal AasStagingValidation Validation { get; }
        /// <summary>First shell parsed from the staged artefact, if any.</summary>
        internal Microsoft.FSharp.Core.FSharpOption<AasShellDoc> PrimaryShell { get; }
        /// <summary>Every shell parsed from the staged artefact.</summary>
        internal Microsoft.FSharp.Collections.FSharpList<AasShellDoc> AllShells { get; }
        /// <summary>
        /// Parsed submodels from the staged artefact, kept beside RawSubmodelJsons so both the
        /// typed and the verbatim form stay available until commit.
        /// </summary>
        internal Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc> Submodels { get; }
        /// <summary>Original AAS-JSON submodel docs, paired by identifier.</summary>
        internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> RawSubmodelJsons { get; }
        /// <summary>Original AAS-JSON shell docs, paired by identifier.</summary>
        internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> RawShellJsons { get; }
        /// <summary>Top-level conceptDescriptions[] JSON docs from the staged
        /// environment, paired by identifier.</summary>
        internal Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> ConceptDescJsons { get; }
        /// <summary>The staged environment JSON text, kept verbatim when
        /// available.</summary>
        internal Microsoft.FSharp.Core.FSharpOption<string> EnvironmentV3JsonOpt { get; }
        /// <summary>SHA-256 of the staged AASX bytes, when the artefact was
        /// an AASX package.</summary>
        internal Microsoft.FSharp.Core.FSharpOption<string> AasxSha256Opt { get; }
        /// <summary>Original AASX bytes captured at staging time, when the
        /// artefact was an AASX package.</summary>
        internal Microsoft.FSharp.Core.FSharpOption<byte[]> AasxBytesOpt { get; }

        /// <summary>
        /// Every value is set once here and only get accessors exist, so an entry never changes
        /// after construction; to change its status, build a new entry.
        /// </summary>
        internal StagedTxEntry(
            string txId,
            string shellId,
            string stagingKind,
            string stagingPath,
            string status,
            string createdAtUtc,
            AasStagingValidation validation,
            Microsoft.FSharp.Core.FSharpOption<AasShellDoc> primaryShell,
            Microsoft.FSharp.Collections.FSharpList<AasShellDoc> allShells,
            Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc> submodels,
            Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> rawShellJsons,
            Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> rawSubmodelJsons,
            Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> conceptDescJsons,
            Microsoft.FSharp.Core.FSharpOption<string> environmentV3JsonOpt,
            Microsoft.FSharp.Core.FSharpOption<string> aasxSha256Opt,
            Microsoft.FSharp.Core.FSharpOption<byte[]> aasxBytesOpt)
        {
            TxId = txId;
            ShellId = shellId;
            StagingKind = stagingKind;
            StagingPath = stagingPath;
            Status = status;
            CreatedAtUtc = createdAtUtc;
            Validation = validation;
            PrimaryShell = primaryShell;
            AllShells = allShells;
            Submodels = submodels;
            RawShellJsons = rawShellJsons;
            RawSubmodelJsons = rawSubmodelJsons;
            ConceptDescJsons = conceptDescJsons;
            EnvironmentV3JsonOpt = environmentV3JsonOpt;
            AasxSha256Opt = aasxSha256Opt;
            // The byte array is stored by reference, not copied, so a caller that later writes
            // into the same array changes what this entry holds.
            AasxBytesOpt = aasxBytesOpt;
        }
    }
}
