/*
 * Runs the `claude` command-line program as a child process in print mode with stream-json output,
 * sends the prompt on stdin and reads stdout one line at a time. Only the last "result" event is
 * kept: its text, error flag and cost. makePsi builds the launch settings with a fixed
 * comma-joined list of disallowed tools and without two inherited credential variables.
 * GenerateText reports failures as ClaudeCliUnavailable when the program cannot start,
 * ClaudeCliRunFailed for a bad run, and TimeoutException when the call is cancelled or times out.
 * isAuthError and isLimitError sort error text by lowercase substring markers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    /// Spawns the local Claude Code CLI in headless JSON mode and parses its
    /// stream-json stdout.
    public static class ClaudeCli
    {
        /// <summary>
        /// Signals that the CLI process could not be started. Equality and hashing depend only on
        /// the exception type and payload, so two instances with the same payload are equal
        /// whatever their stack traces.
        /// </summary>
        [Serializable]
        public class ClaudeCliUnavailable : Exception, IStructuralEquatable
        {
            internal string payload;

            public ClaudeCliUnavailable(string data0)
            {
                payload = data0;
            }

            /// <summary>
            /// Leaves payload null, and the interpolated Message then shows empty quotes.
            /// </summary>
            public ClaudeCliUnavailable()
            {
            }

            protected ClaudeCliUnavailable(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public string Data0 => payload;

            public override string Message => $"ClaudeCliUnavailable \"{payload}\"";

            public int GetHashCode(IEqualityComparer comp) => -1640531527 + (payload == null ? 0 : payload.GetHashCode());

            public override int GetHashCode() => GetHashCode(EqualityComparer<object>.Default);

            public bool Equals(Exception obj, IEqualityComparer comp) =>
                obj is ClaudeCliUnavailable other && string.Equals(payload, other.payload);

            public bool Equals(object obj, IEqualityComparer comp) => obj is Exception e && Equals(e, comp);

            public bool Equals(Exception obj) =>
                obj is ClaudeCliUnavailable other && string.Equals(payload, other.payload);

            public override bool Equals(object obj) => obj is Exception e && Equals(e);
        }

        /// <summary>
        /// Signals that the CLI started but its run cannot be used: a non-zero exit, no result
        /// event, or a result flagged as an error. Equality depends only on the payload string.
        /// </summary>
        [Serializable]
        public class ClaudeCliRunFailed : Exception, IStructuralEquatable
        {
            internal string payload;

            public ClaudeCliRunFailed(string data0)
            {
                payload = data0;
            }

            public ClaudeCliRunFailed()
            {
            }

            protected ClaudeCliRunFailed(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public string Data0 => payload;

            public override string Message => $"ClaudeCliRunFailed \"{payload}\"";

            public int GetHashCode(IEqualityComparer comp) => -1640531527 + (payload == null ? 0 : payload.GetHashCode());

            public override int GetHashCode() => GetHashCode(EqualityComparer<object>.Default);

            public bool Equals(Exception obj, IEqualityComparer comp) =>
                obj is ClaudeCliRunFailed other && string.Equals(payload, other.payload);

            public bool Equals(object obj, IEqualityComparer comp) => obj is Exception e && Equals(e, comp);

            public bool Equals(Exception obj) =>
                obj is ClaudeCliRunFailed other && string.Equals(payload, other.payload);

            public override bool Equals(object obj) => obj is Exception e && Equals(e);
        }

        /// <summary>
        /// Passed to the CLI as one comma-separated argument value, not one argument per tool.
        /// </summary>
        internal static readonly FSharpList<string> DisallowedToolList = ListModule.OfArray(new[]
        {
            "Bash", "BashOutput", "KillShell", "KillBash", "PowerShell", "Monitor",
            "Read", "Grep", "Glob", "Edit", "MultiEdit", "Write", "NotebookEdit",
            "WebFetch", "WebSearch", "Task", "Agent", "Skill", "SlashCommand", "Workflow",
            "CronCreate", "CronDelete", "CronList", "ScheduleWakeup", "RemoteTrigger", "PushNotification",
            "SendMessage", "ListAgents", "TaskStop", "EnterWorktree", "ExitWorktree", "DesignSync",
            "ReportFindings"
        });

        internal static readonly FSharpList<string> ToolNameList = DisallowedToolList;

        internal static readonly string disallowedTools = string.Join(",", ToolNameList);

        internal static ProcessStartInfo makePsi(string workingDir, FSharpOption<string> model)
        {
            var psi = new ProcessStartInfo("claude");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // The false argument means no byte order mark is written, so the prompt does not begin
            // with extra bytes.
            psi.StandardInputEncoding = new UTF8Encoding(false);
            psi.StandardOutputEncoding = Encoding.UTF8;
            psi.StandardErrorEncoding = Encoding.UTF8;
            // Falls back to the host's current directory when workingDir does not exist, so a
            // stale path does not stop the process from starting.
            psi.WorkingDirectory = Directory.Exists(workingDir) ? workingDir : Environment.CurrentDirectory;
            psi.ArgumentList.Add("-p");
            psi.ArgumentList.Add("--output-format");
            psi.ArgumentList.Add("stream-json");
            psi.ArgumentList.Add("--verbose");
            psi.ArgumentList.Add("--disallowedTools");
            psi.ArgumentList.Add(disallowedTools);
            // An F# None arrives as null, so both None and Some "" leave out --model and the CLI's
            // own default applies.
            if (model != null && !string.Equals(model.Value, ""))
            {
                psi.ArgumentList.Add("--model");
                psi.ArgumentList.Add(model.Value);
            }
            // Removed so the child does not inherit these values from the host's environment.
            psi.EnvironmentVariables.Remove("ANTHROPIC_API_KEY");
            psi.EnvironmentVariables.Remove("ANTHROPIC_AUTH_TOKEN");
            return psi;
        }

        private static readonly FSharpList<string> authMarkers = ListModule.OfArray(new[]
        {
            "authenticat", "oauth", "/login", "not logged in", "log in again",
            "credential", "invalid api key", "401", "unauthori"
        });

        private static readonly FSharpList<string> limitMarkers = ListModule.OfArray(new[]
        {
            "usage limit", "limit reached", "rate limit", "429", "overloaded", "529"
        });

        /// <summary>
        /// Only the haystack is lowercased, so every needle must already be lowercase. Markers
        /// match anywhere as substrings; for example "HTTP 429 Too Many" lowercases to text
        /// containing "429", and isLimitError returns true.
        /// </summary>
        internal static bool containsAny(FSharpList<string> needles, string haystack)
        {
            var h = haystack.ToLowerInvariant();
            return needles.Any(n => h.Contains(n));
        }

        internal static readonly FSharpFunc<string, bool> isAuthError =
            FSharpFunc<string, bool>.FromConverter(haystack => containsAny(authMarkers, haystack));

        internal static readonly FSharpFunc<string, bool> isLimitError =
            FSharpFunc<string, bool>.FromConverter(haystack => containsAny(limitMarkers, haystack));

        /// <summary>
        /// Returns null, which is F# None, when the property is absent. The element must be a JSON
        /// object, because JsonElement.TryGetProperty throws for any other kind.
        /// </summary>
        internal static FSharpOption<JsonElement> tryGetProperty(string name, JsonElement element)
        {
            if (element.TryGetProperty(name, out var v))
            {
                return FSharpOption<JsonElement>.Some(v);
            }
            return null;
        }

        /// Spawns the real `claude` binary, writes the prompt on stdin, and
        /// extracts the final result text from the stream-json stdout. The child
        /// process is killed if the call is cancelled or times out, so no
        /// `claude` process is left running.
        public static async Task<Reply> GenerateText(string workingDir, FSharpOption<string> model, double timeoutSeconds, string prompt, CancellationToken ct)
        {
            // Disposing the Process releases its handles but does not kill the child. The
            // cancellation registration below does the killing.
            using var proc = new Process { StartInfo = makePsi(workingDir, model), EnableRaisingEvents = false };
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // The caller's token and the timeout share one source, so whichever fires first
            // cancels the reads and the wait.
            linkedCts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            // Kill(true) ends the whole process tree. Its exceptions are swallowed, for example
            // when the process has not started or has already exited. Disposing the registration
            // at return stops a later cancellation from firing the kill.
            await using var registration = linkedCts.Token.Register(() =>
            {
                try { proc.Kill(true); }
                catch (Exception) { }
            });
            var linkedToken = linkedCts.Token;

            try
            {
                bool started;
                // Process.Start throws Win32Exception when the executable cannot be found or
                // launched, and this is reported as unavailable rather than as a run failure.
                try { started = proc.Start(); }
                catch (Win32Exception e) { throw new ClaudeCliUnavailable($"claude CLI failed to start: {e.Message}"); }
                if (!started)
                    throw new ClaudeCliUnavailable("claude CLI failed to start");

                // Closing stdin after writing gives the CLI end-of-file, which it needs before it
                // treats the prompt as complete.
                await proc.StandardInput.WriteAsync(prompt);
                proc.StandardInput.Close();

                // Stderr is drained at the same time, before the stdout loop, so a full stderr
                // pipe cannot block the child while stdout is being read.
                var errTask = proc.StandardError.ReadToEndAsync();
                var sb = new StringBuilder();

                string resultText = null;
                var isError = false;
                var costUsd = 0.0;
                var keepReading = true;

                while (keepReading)
                {
                    // Returns null at end of stream. Cancellation of the linked token throws
                    // OperationCanceledException, which the outer catch turns into a timeout.
                    var line = await proc.StandardOutput.ReadLineAsync(linkedToken).AsTask();
                    if (line == null) keepReading = false;
                    else
                    {
                        // Every stdout line is kept, including non-JSON lines, but the buffer is
                        // used only in the message for an is_error result.
                        sb.AppendLine(line);
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            JsonElement evt;
                            try
                            {
                                evt = JsonSerializer.Deserialize<JsonElement>(line);
                            }
                            catch (JsonException)
                            {
                                continue; // non-JSON line (version notice etc.)
                            }

                            var type = tryGetProperty("type", evt);
                            // Only events whose type is the string "result" change state. If more
                            // than one arrives, the last one wins.
                            if (type != null && type.Value.ValueKind == JsonValueKind.String && type.Value.GetString() == "result")
                            {
                                var result = tryGetProperty("result", evt);
                                // A missing or JSON-null result leaves resultText null, which is
                                // later reported as "no result event".
                                resultText = result != null ? result.Value.GetString() : null;
                                var isErr = tryGetProperty("is_error", evt);
                                isError = isErr != null && isErr.Value.ValueKind == JsonValueKind.True;
                                var cost = tryGetProperty("total_cost_usd", evt);
                                // A missing or non-numeric total_cost_usd gives 0.0 rather than
                                // failing the call.
                                costUsd = cost != null && cost.Value.ValueKind == JsonValueKind.Number ? cost.Value.GetDouble() : 0.0;
                            }
                        }
                    }
                }

                var err = await errTask;
                // Waiting for exit happens only after stdout reaches end-of-file and stderr is
                // fully read, so ExitCode is valid afterwards.
                await proc.WaitForExitAsync(linkedToken);

                // The checks run in order: exit code first, then a missing result, then the error
                // flag. A run that exits 1 with an error result is reported by its exit code.
                if (proc.ExitCode != 0)
                    throw new ClaudeCliRunFailed($"claude exited {proc.ExitCode}: {err}");

                if (resultText == null)
                    throw new ClaudeCliRunFailed($"claude returned no result event, stderr: {err}");
                // For example, stdout "x\n" and stderr "" give just "x\n", because empty parts are
                // dropped before joining with a newline.
                if (isError)
                    throw new ClaudeCliRunFailed(string.Join("\n", new[] { sb.ToString(), err }.Where(s => !string.Equals(s, ""))));
                return new Reply(resultText, costUsd);
            }
            catch (OperationCanceledException)
            {
                // Caller cancellation and the timeout both end up here and cannot be told apart.
                // F0 prints whole seconds, so 120.0 appears as "120s". ClaudeCliUnavailable and
                // ClaudeCliRunFailed are not caught and pass through unchanged.
                throw new TimeoutException($"claude CLI timed out or was cancelled after {timeoutSeconds:F0}s");
            }
        }

        /// <summary>
        /// Immutable pair of result text and cost, with structural equality and ordering.
        /// </summary>
        [Serializable]
        public sealed class Reply : IEquatable<Reply>, IStructuralEquatable, IComparable<Reply>, IComparable, IStructuralComparable
        {
            internal string text;
            internal double costUsd2;

            public Reply(string text, double costUsd)
            {
                this.text = text;
                costUsd2 = costUsd;
            }

            public string Text => text;

            public double CostUsd => costUsd2;

            /// <summary>
            /// For example, text hi with cost 0.5 prints as { Text = "hi"; CostUsd = 0.5 }.
            /// </summary>
            public override string ToString() => $"{{ Text = \"{text}\"; CostUsd = {costUsd2} }}";

            /// <summary>
            /// Orders by ordinal text comparison first, then by cost. A null argument sorts before
            /// this instance.
            /// </summary>
            public int CompareTo(Reply obj)
            {
                if (obj == null) return 1;
                var c = string.CompareOrdinal(text, obj.text);
                if (c != 0) return c;
                return costUsd2.CompareTo(obj.costUsd2);
            }

            /// <summary>
            /// Casts without checking, so an argument that is not a Reply throws
            /// InvalidCastException.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((Reply)obj);

            public int CompareTo(object obj, IComparer comp) => CompareTo((Reply)obj);

            public int GetHashCode(IEqualityComparer comp)
            {
                // The cost hash goes through the supplied comparer, while the text uses its own
                // GetHashCode. The two are mixed with shifts so that equal pairs hash alike.
                var a = -1640531527 + comp.GetHashCode(costUsd2);
                a = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((a << 6) + (a >> 2)));
                return a;
            }

            public override int GetHashCode() => GetHashCode(EqualityComparer<object>.Default);

            /// <summary>
            /// Compares cost with ==, so a NaN cost is never equal here.
            /// </summary>
            public bool Equals(Reply obj, IEqualityComparer comp) =>
                obj != null && string.Equals(text, obj.text) && costUsd2 == obj.costUsd2;

            public bool Equals(object obj, IEqualityComparer comp) => obj is Reply other && Equals(other, comp);

            /// <summary>
            /// Compares cost with double.Equals, which treats NaN as equal to NaN, unlike the
            /// comparer overload above.
            /// </summary>
            public bool Equals(Reply obj) =>
                obj != null && string.Equals(text, obj.text) && costUsd2.Equals(obj.costUsd2);

            public override bool Equals(object obj) => obj is Reply other && Equals(other);
        }
    }
}
