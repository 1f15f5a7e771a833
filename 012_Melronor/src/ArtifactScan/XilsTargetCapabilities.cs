using System;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

/// <summary>
/// What this host can run as a SILS controller target: the built-in artifact scan backends
/// always, and an external IEC 61131-3 runner only when one is configured
/// (MELRONOR_EXTERNAL_IEC_CMD) or a matiec iec2c compiler is on the PATH.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class XilsTargetCapabilities
{
  /// <summary>Result of the external toolchain probe.</summary>
  public sealed class ExternalIecToolchainEvidence
  {
    internal readonly FSharpOption<string> CustomRunnerCmdValue;
    internal readonly FSharpOption<string> Iec2cPathValue;
    internal readonly string ReasonCodeText;

    internal ExternalIecToolchainEvidence(FSharpOption<string> customRunnerCmd, FSharpOption<string> iec2cPath, string reasonCode)
    {
      CustomRunnerCmdValue = customRunnerCmd;
      Iec2cPathValue = iec2cPath;
      ReasonCodeText = reasonCode;
    }
  }

  internal static FSharpOption<string> findOnPath(string exe)
  {
    string path = Environment.GetEnvironmentVariable("PATH") ?? "";
    foreach (string dir in path.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
      foreach (string name in new[] { exe, exe + ".exe" })
      {
        string full = Path.Combine(dir, name);
        if (File.Exists(full)) return FSharpOption<string>.Some(full);
      }
    return null;
  }

  /// <summary>
  /// A non-blank MELRONOR_EXTERNAL_IEC_CMD is the runner command. iec2c alone compiles ST but
  /// gives no scan-exchange runner, so it is reported without a command.
  /// </summary>
  public static ExternalIecToolchainEvidence probeExternalIecToolchain()
  {
    string cmd = Environment.GetEnvironmentVariable("MELRONOR_EXTERNAL_IEC_CMD");
    FSharpOption<string> iec2c = findOnPath("iec2c");
    if (!string.IsNullOrWhiteSpace(cmd))
      return new ExternalIecToolchainEvidence(FSharpOption<string>.Some(cmd.Trim()), iec2c, "EXTERNAL_IEC_CUSTOM_CMD");
    return new ExternalIecToolchainEvidence(null, iec2c, iec2c != null ? "EXTERNAL_IEC_RUNNER_NOT_CONFIGURED" : "EXTERNAL_IEC_TOOLCHAIN_NOT_INSTALLED");
  }

  public static JsonNode getCapabilitiesJson()
  {
    ExternalIecToolchainEvidence ev = probeExternalIecToolchain();
    var backends = new JsonArray();
    foreach (string b in new[] { "ST_SCAN", "LD_XML_SCAN", "VENDOR_ST_SCAN", "XGI_XGWX_2D_SCAN", "TIA_FLGNET_LAD_SCAN", "ROCKWELL_L5X_RLL_SCAN", "GXW3_IEC61131_10_SCAN", "TWINCAT_TCPLCOBJECT_SCAN" })
      backends.Add(b);
    return new JsonObject
    {
      ["schema"] = "melronor-sils-capabilities/1.0",
      ["artifactScanBackends"] = backends,
      ["externalIec"] = new JsonObject
      {
        ["available"] = ev.CustomRunnerCmdValue != null,
        ["reasonCode"] = ev.ReasonCodeText,
        ["iec2cPath"] = ev.Iec2cPathValue != null ? ev.Iec2cPathValue.Value : null
      }
    };
  }
}
