using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostCapabilityFixture
{
    /// <summary>
    /// Runs the fixture module with node as a stdio MCP server: initialize (id 1), the initialized
    /// notification, then the tool call made by makeRequest (id 2). The first two reply lines go to
    /// ParseToolResponse; no reply within 30 s, or a failed start, is CAP-E503.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> RunFixtureTool(string op, FSharpOption<JsonObject> payload, string nodeOp, JsonObject nodePayload, string path, Unit unitVar)
    {
        var unavailable = FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E503_UNAVAILABLE", "Synthetic fixture SDK module is unavailable."));
        var psi = new ProcessStartInfo("node")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = Path.GetDirectoryName(path)
        };
        psi.ArgumentList.Add(path);
        Process proc;
        try
        {
            proc = Process.Start(psi);
        }
        catch (Exception)
        {
            return unavailable;
        }
        using (proc)
        {
            try
            {
                var init = new JsonObject
                {
                    ["jsonrpc"] = "2.0",
                    ["id"] = 1,
                    ["method"] = "initialize",
                    ["params"] = new JsonObject
                    {
                        ["protocolVersion"] = "2025-06-18",
                        ["capabilities"] = new JsonObject(),
                        ["clientInfo"] = new JsonObject { ["name"] = "melronor-host", ["version"] = "1.0" }
                    }
                };
                proc.StandardInput.WriteLine(init.ToJsonString());
                proc.StandardInput.WriteLine("{\"jsonrpc\":\"2.0\",\"method\":\"notifications/initialized\"}");
                proc.StandardInput.WriteLine(makeRequest(nodeOp, nodePayload));
                proc.StandardInput.Close();
                proc.ErrorDataReceived += (_, _) => { };
                proc.BeginErrorReadLine();
                var lines = new List<string>();
                var reader = Task.Run(() =>
                {
                    string line;
                    while (lines.Count < 2 && (line = proc.StandardOutput.ReadLine()) != null)
                    {
                        if (line.Trim().Length > 0) lines.Add(line);
                    }
                });
                if (!reader.Wait(TimeSpan.FromSeconds(30)) || lines.Count < 2)
                {
                    return unavailable;
                }
                return ParseToolResponse(op, payload, lines.ToArray(), null);
            }
            catch (Exception)
            {
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E502_RESPONSE", "Synthetic fixture runtime returned an invalid response."));
            }
            finally
            {
                try
                {
                    if (!proc.HasExited) proc.Kill(true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
