using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using CompilerServices = Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Host;

public static partial class StudioWeb
{
    /// <summary>Rejects malformed attachment metadata as 400 STUDIO_ATTACHMENT_INVALID; typed so it can stand in any expression.</summary>
    internal static T invalidAttachment<T>()
    {
        throw new HostWorkbench.InputError(400, "STUDIO_ATTACHMENT_INVALID", "Attachment name, type or content is invalid.", null);
    }

    /// <summary>A repository text file (UTF-8); a missing file reads as "", which marks the guidance not ready.</summary>
    internal static string ReadRepoFile(string repoRoot, string relative)
    {
        string path = Path.Combine(repoRoot, relative);
        return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : "";
    }

    internal sealed partial class CombineStep
    {
        public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task1;
        public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task2;
    }
}
