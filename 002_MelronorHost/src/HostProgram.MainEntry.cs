/*
 * Reads the command line and environment to decide how the host runs: print help, run the
 * self-test, serve MCP JSON-RPC over standard input and output, or start an HTTP server. main
 * walks argv once, collecting flags and option values through ReadCliOptionValue, which shares the
 * argument index and a first-error cell with RecordCliUsageError; any usage error stops parsing
 * and exits with code 2. After help is handled, main resolves the repository root and the channel,
 * then picks a mode in a fixed order: self-test first, stdio next, HTTP last, and the self-test
 * again when no mode was asked for. runStdioMcp is the line-based stdio loop. The nested types are
 * small function wrappers and configuration callbacks for response compression, forwarded headers,
 * recovery cleanup and header filtering.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Rt;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Marks main as the program entry. The exit code is 0 after help, 2 for a usage, root,
        /// channel or loopback error, and otherwise whatever the chosen mode returns.
        /// </summary>
        [Microsoft.FSharp.Core.EntryPoint]
        public static int main(string[] argv)
        {
            // Input is read as UTF-8 without a byte-order mark and output is written as UTF-8, so
            // JSON lines in stdio mode keep non-ASCII text intact.
            Console.InputEncoding = new UTF8Encoding(false);
            Console.OutputEncoding = Encoding.UTF8;

            bool want_self_test = false;
            bool want_stdio = false;
            bool serve = false;
            bool local_agent = false;
            bool want_help = false;
            // Set only by a valid --host or --port. On its own it switches the run to HTTP mode.
            bool saw_host_or_port = false;
            // Set by --stdio, --mcp and any valid --transport. Combined with stdio_mode below, it
            // lets "--transport http" request HTTP mode.
            bool stdio_or_mcp = false;
            // A null FSharpOption means the option was not given. These overrides take precedence
            // over defaults and environment values later on.
            FSharpOption<string> transport_override = null;
            FSharpOption<string> host_override = null;
            FSharpOption<int> port_override = null;
            FSharpOption<string> channel_override = null;
            FSharpOption<string> serve_token_override = null;
            // A ref cell so the helpers can write the first usage error into it. Once it is
            // non-null, the loop stops and main exits with code 2.
            var cli_error = new FSharpRef<FSharpOption<string>>(null);
            {
                // The index is a ref cell because ReadCliOptionValue advances it when it consumes
                // a separate value argument.
                var i = new FSharpRef<int>(0);
                // The loop ends at the first recorded error, so arguments after a bad one are
                // never examined.
                while (i.contents < argv.Length && cli_error.contents == null)
                {
                    var arg = argv[i.contents];
                    // All comparisons are ordinal, so flags are case-sensitive: "--HELP" falls
                    // through to the unknown-argument error.
                    if (string.Equals(arg, "--help", StringComparison.Ordinal) ||
                        string.Equals(arg, "-h", StringComparison.Ordinal))
                    {
                        want_help = true;
                    }
                    else if (string.Equals(arg, "--self-test", StringComparison.Ordinal))
                    {
                        want_self_test = true;
                    }
                    else if (string.Equals(arg, "--stdio", StringComparison.Ordinal) ||
                             string.Equals(arg, "--mcp", StringComparison.Ordinal))
                    {
                        want_stdio = true;
                        stdio_or_mcp = true;
                    }
                    else if (string.Equals(arg, "--serve", StringComparison.Ordinal))
                    {
                        serve = true;
                    }
                    else if (string.Equals(arg, "--local-agent", StringComparison.Ordinal))
                    {
                        local_agent = true;
                    }
                    else if (string.Equals(arg, "--host", StringComparison.Ordinal) ||
                             arg.StartsWith("--host=", StringComparison.Ordinal))
                    {
                        // Seven is the length of "--host=", so "--host=::1" yields "::1". A bare
                        // "--host" passes null, and the value is taken from the next argument.
                        var inline = arg.StartsWith("--host=", StringComparison.Ordinal)
                            ? FSharpOption<string>.Some(arg.Substring(7))
                            : (FSharpOption<string>)null;
                        var taken = ReadCliOptionValue(argv, cli_error, i,
                            "--host", inline);
                        // A null result means no value was available; ReadCliOptionValue has
                        // already recorded the error.
                        if (taken != null)
                        {
                            var opt_value = taken.Value;
                            // A blank value such as "--host=" is rejected. An accepted value is
                            // stored trimmed.
                            if (!string.IsNullOrWhiteSpace(opt_value))
                            {
                                saw_host_or_port = true;
                                host_override = FSharpOption<string>.Some(opt_value.Trim());
                            }
                            else
                            {
                                RecordCliUsageError(cli_error,
                                    "CLI option '--host' requires a non-empty value.");
                            }
                        }
                    }
                    else if (string.Equals(arg, "--port", StringComparison.Ordinal) ||
                             arg.StartsWith("--port=", StringComparison.Ordinal))
                    {
                        // "--port=8080" yields "8080" here, since "--port=" is also seven
                        // characters long.
                        var inline = arg.StartsWith("--port=", StringComparison.Ordinal)
                            ? FSharpOption<string>.Some(arg.Substring(7))
                            : (FSharpOption<string>)null;
                        var taken = ReadCliOptionValue(argv, cli_error, i,
                            "--port", inline);
                        if (taken != null)
                        {
                            var port_raw = taken.Value;
                            int port_value = 0;
                            // The value is trimmed before parsing, so " 80 " is accepted. Port 0
                            // passes the range check, and "70000" fails it. The error message
                            // quotes the untrimmed text.
                            if (int.TryParse(port_raw.Trim(), out port_value) && port_value >= 0 && port_value <= 65535)
                            {
                                saw_host_or_port = true;
                                port_override = FSharpOption<int>.Some(port_value);
                            }
                            else
                            {
                                RecordCliUsageError(cli_error,
                                    $"Invalid --port '{port_raw}'. Expected integer in 0..65535.");
                            }
                        }
                    }
                    else if (string.Equals(arg, "--channel", StringComparison.Ordinal) ||
                             arg.StartsWith("--channel=", StringComparison.Ordinal))
                    {
                        // Ten is the length of "--channel=". A value like "--channel= Stable" is
                        // trimmed and lowercased to "stable" before it is checked.
                        var inline = arg.StartsWith("--channel=", StringComparison.Ordinal)
                            ? FSharpOption<string>.Some(arg.Substring(10))
                            : (FSharpOption<string>)null;
                        var taken = ReadCliOptionValue(argv, cli_error, i,
                            "--channel", inline);
                        if (taken != null)
                        {
                            var raw_channel = taken.Value;
                            var normalized = raw_channel.Trim().ToLowerInvariant();
                            if (string.Equals(normalized, @"stable", StringComparison.Ordinal) ||
                                string.Equals(normalized, @"experimental", StringComparison.Ordinal))
                            {
                                channel_override = FSharpOption<string>.Some(normalized);
                            }
                            else
                            {
                                RecordCliUsageError(cli_error,
                                    $"Invalid --channel '{raw_channel}'. Expected 'stable' or 'experimental'.");
                            }
                        }
                    }
                    else if (string.Equals(arg, "--transport", StringComparison.Ordinal) ||
                             arg.StartsWith("--transport=", StringComparison.Ordinal))
                    {
                        // Twelve is the length of "--transport=". The value is trimmed and
                        // lowercased the same way as --channel.
                        var inline = arg.StartsWith("--transport=", StringComparison.Ordinal)
                            ? FSharpOption<string>.Some(arg.Substring(12))
                            : (FSharpOption<string>)null;
                        var taken = ReadCliOptionValue(argv, cli_error, i,
                            "--transport", inline);
                        if (taken != null)
                        {
                            var raw_transport = taken.Value;
                            var normalized = raw_transport.Trim().ToLowerInvariant();
                            if (string.Equals(normalized, @"http", StringComparison.Ordinal) ||
                                string.Equals(normalized, @"stdio", StringComparison.Ordinal))
                            {
                                // Both accepted values set this flag, including "http". That is
                                // how an explicit "--transport http" turns on http_mode further
                                // down.
                                stdio_or_mcp = true;
                                transport_override = FSharpOption<string>.Some(normalized);
                            }
                            else
                            {
                                RecordCliUsageError(cli_error,
                                    $"Invalid --transport '{raw_transport}'. Expected 'http' or 'stdio'.");
                            }
                        }
                    }
                    else if (string.Equals(arg, "--agent-token", StringComparison.Ordinal) ||
                             arg.StartsWith("--agent-token=", StringComparison.Ordinal))
                    {
                        // Fourteen is the length of "--agent-token=". The value is only trimmed
                        // here; it is exported to the environment after parsing.
                        var inline = arg.StartsWith("--agent-token=", StringComparison.Ordinal)
                            ? FSharpOption<string>.Some(arg.Substring(14))
                            : (FSharpOption<string>)null;
                        var taken = ReadCliOptionValue(argv, cli_error, i,
                            "--agent-token", inline);
                        if (taken != null)
                        {
                            var tok = taken.Value;
                            serve_token_override = FSharpOption<string>.Some(tok.Trim());
                        }
                    }
                    else
                    {
                        // Anything not matched above, including a positional argument, ends
                        // parsing with this error.
                        RecordCliUsageError(cli_error,
                            $"Unknown CLI argument '{arg}'.");
                    }
                    // Steps past the current flag. If ReadCliOptionValue already moved onto a
                    // separate value, this also steps past that value: for
                    // ["--port","80","--serve"], i goes 0, then 1 while reading, then 2.
                    i.contents++;
                }
            }

            // Errors are checked before help, so "--help --bogus" exits 2. The message and the
            // usage line both go to standard error.
            if (cli_error.contents != null)
            {
                var msg_0 = cli_error.contents.Value;
                System.Console.Error.WriteLine(msg_0);
                System.Console.Error.WriteLine($@"Usage: Melronor.Host [--self-test] [--help|-h] [--stdio|--mcp] [--serve] [--local-agent] [--agent-token <token>] [--transport http|stdio] [--host <addr>] [--port <0..65535>] [--channel stable|experimental]");
                return 2;
            }

            // Help is printed to standard output and exits 0 before the root and channel are
            // checked, so it works even when MELRONOR_ROOT is bad.
            if (want_help)
            {
                System.Console.WriteLine($@"Usage: Melronor.Host [--self-test] [--help|-h] [--stdio|--mcp] [--serve] [--local-agent] [--agent-token <token>] [--transport http|stdio] [--host <addr>] [--port <0..65535>] [--channel stable|experimental]");
                return 0;
            }

            // The repository root is chosen in this order: MELRONOR_ROOT if it is set and not blank,
            // then the current directory if it holds grammar/ds2-v1.ebnf or an examples folder,
            // then a fixed path relative to the binary. Only the MELRONOR_ROOT branch can fail.
            var repo_root_env = Environment.GetEnvironmentVariable("MELRONOR_ROOT");
            // Holds either the chosen root path or an error message. Only the MELRONOR_ROOT branch
            // can produce an error.
            FSharpResult<string, string> roots;
            if (string.IsNullOrWhiteSpace(repo_root_env))
            {
                var cwd = System.IO.Directory.GetCurrentDirectory();
                // The current directory counts as the root only if it contains the grammar file or
                // an examples folder.
                if (System.IO.File.Exists(System.IO.Path.Combine(cwd, "grammar", "ds2-v1.ebnf")) ||
                    System.IO.Directory.Exists(System.IO.Path.Combine(cwd, "examples")))
                {
                    roots = FSharpResult<string, string>.NewOk(cwd);
                }
                else
                {
                    // The fallback is five directory levels above the binary's folder, normalized
                    // by GetFullPath. Its existence is not checked.
                    roots = FSharpResult<string, string>.NewOk(System.IO.Path.GetFullPath(
                        System.IO.Path.Combine(System.AppContext.BaseDirectory, "..", "..", "..", "..", "..")));
                }
            }
            else
            {
                // The value is trimmed and made absolute, so a relative MELRONOR_ROOT is resolved
                // against the current directory.
                var full_root = System.IO.Path.GetFullPath(repo_root_env.Trim());
                roots = System.IO.Directory.Exists(full_root)
                    ? FSharpResult<string, string>.NewOk(full_root)
                    : FSharpResult<string, string>.NewError($"MELRONOR_ROOT directory does not exist: '{full_root}'");
            }
            // A missing MELRONOR_ROOT directory is reported with a bracketed tag and exit code 2.
            if (roots.IsError)
            {
                var msg_0 = roots.ErrorValue;
                System.Console.Error.WriteLine($@"[NOT_RUN_MISSING_MELRONOR_ROOT] {msg_0}");
                return 2;
            }
            var repo_root = roots.ResultValue;

            var channel_env = Environment.GetEnvironmentVariable("MELRONOR_CHANNEL");
            // The channel comes from --channel first, then MELRONOR_CHANNEL, then "stable". The CLI
            // value was already checked during parsing, so the check below only rejects a bad
            // environment value, after it has been lowercased.
            var channel = channel_override != null
                ? channel_override.Value
                : (string.IsNullOrWhiteSpace(channel_env)
                    ? @"stable"
                    : channel_env.Trim().ToLowerInvariant());
            // For example, MELRONOR_CHANNEL=Beta becomes "beta", fails both comparisons and exits
            // 2. The message shows the lowercased value.
            if (!string.Equals(channel, @"stable", StringComparison.Ordinal) &&
                !string.Equals(channel, @"experimental", StringComparison.Ordinal))
            {
                System.Console.Error.WriteLine($@"Invalid MELRONOR_CHANNEL '{channel}'. Expected 'stable' or 'experimental'.");
                return 2;
            }

            // Set before the mode is chosen, so the HTTP path runs with it on. The stdio path
            // turns it on regardless of this flag.
            if (local_agent)
            {
                HostPrivacy.setLocalAgentMode(true);
            }

            // Exports the CLI token into this process's environment, replacing any inherited
            // MELRONOR_LOCAL_AGENT_TOKEN. Code that reads that variable later sees the CLI value.
            if (serve_token_override != null)
            {
                var tok = serve_token_override.Value;
                Environment.SetEnvironmentVariable("MELRONOR_LOCAL_AGENT_TOKEN", tok);
            }

            // Stdio is requested by --stdio, --mcp or "--transport stdio".
            var stdio_mode = want_stdio ||
                             (transport_override != null &&
                              string.Equals(transport_override.Value, @"stdio", StringComparison.Ordinal));
            // For example, "--transport http" sets stdio_or_mcp and leaves stdio_mode false, so
            // http_mode is true. With "--mcp --serve" both modes are true, and the stdio check
            // below wins.
            var http_mode = serve ||
                            local_agent ||
                            saw_host_or_port ||
                            (stdio_or_mcp && !stdio_mode);

            // The root and channel are validated before this point, so a bad MELRONOR_ROOT or
            // MELRONOR_CHANNEL makes even --self-test exit 2.
            if (want_self_test)
            {
                // The self-test outranks every other mode flag.
                return RunSelfTestCommand(repo_root, null);
            }

            if (stdio_mode)
            {
                // Stdio mode always enables local agent mode, even without --local-agent.
                HostPrivacy.setLocalAgentMode(true);
                return runStdioMcp(repo_root, channel);
            }

            if (http_mode)
            {
                var host_candidate = host_override != null
                    ? host_override.Value
                    : (local_agent ? @"127.0.0.1" : @"0.0.0.0");
                var port_candidate = port_override != null
                    ? port_override.Value
                    : (local_agent ? 19740 : 3001);

                if (local_agent)
                {
                    var normalized_host = host_candidate.Trim().ToLowerInvariant();
                    if (!string.Equals(normalized_host, @"127.0.0.1", StringComparison.Ordinal) &&
                        !string.Equals(normalized_host, @"localhost", StringComparison.Ordinal) &&
                        !string.Equals(normalized_host, @"::1", StringComparison.Ordinal))
                    {
                        System.Console.Error.WriteLine(@"[MELRONOR-LOCAL-AGENT] SECURITY REFUSAL: --local-agent may only bind to loopback (127.0.0.1 / localhost / ::1).");
                        return 2;
                    }
                    // The host is passed as given, not in its lowercased form.
                    return runHttpServer(repo_root, host_candidate, port_candidate, channel);
                }
                return runHttpServer(repo_root, host_candidate, port_candidate, channel);
            }

            // Reached when no mode was requested, for example with no arguments or with only
            // --channel or --agent-token.
            return RunSelfTestCommand(repo_root, null);
        }

        /// <summary>
        /// MCP over stdio: one JSON-RPC message per line in, one response per line out.
        /// Notifications (no id) are handled but not answered; unparseable input gets the
        /// protocol error. Returns 0 when stdin ends.
        /// </summary>
        internal static int runStdioMcp(string repoRoot, string channel)
        {
            // One state object serves every request in the session and is disposed when input
            // ends.
            var state = new HostStateModule.HostState(repoRoot, null);
            // Prewarming starts before the first line is read; the loop does not wait on any
            // result it returns.
            state.recovery.PrewarmAsync();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                // Blank lines are skipped and get no response.
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                // The parse returns a pair. When Item2 is set, it is a ready-made error response;
                // otherwise Item1 holds the request object.
                var parsed = HostMcpSpecs.parseMcpInput(line);
                JsonObject response;
                if (parsed.Item2 != null)
                {
                    response = parsed.Item2.Value;
                }
                else
                {
                    var rpc = parsed.Item1.Value;
                    // The channel fixed at startup is passed with every request.
                    response = state.HandleMcpJsonRpc(rpc, channel, false);
                    // A request without "id" is still handled, but its response is dropped.
                    // Parse-error responses are always written, because this check applies only to
                    // parsed requests.
                    if (!rpc.ContainsKey("id"))
                    {
                        continue;
                    }
                }
                Console.Out.WriteLine(response.ToJsonString(HostSerializers.jsonOptions));
                // Flushing after each line lets a client waiting on the pipe read the response
                // before it sends its next message.
                Console.Out.Flush();
            }
            // Disposal runs only when standard input reaches its end and the loop exits normally.
            new RecoveryDisposer(state).Invoke();
            return 0;
        }

        /// <summary>
        /// Records a usage error. Only the first one is kept, since parsing stops at the first.
        /// </summary>
        internal static void RecordCliUsageError(FSharpRef<FSharpOption<string>> cliError, string message)
        {
            // Only the first error is kept; later calls leave it unchanged.
            if (cliError.contents == null)
            {
                cliError.contents = FSharpOption<string>.Some(message);
            }
        }

        /// <summary>
        /// Reads the value of an option: the inline "--name=value" part when given, else the next
        /// argument, moving the shared index onto it. A missing value records a usage error.
        /// </summary>
        internal static FSharpOption<string> ReadCliOptionValue(string[] argv, FSharpRef<FSharpOption<string>> cliError, FSharpRef<int> i, string optionName, FSharpOption<string> inlineValue)
        {
            // An inline value is returned as is, even when it is empty. The caller decides whether
            // empty is acceptable.
            if (inlineValue != null)
            {
                return inlineValue;
            }
            // For ["--host","x"] with i at 0, i moves to 1 and "x" is returned. The next argument
            // is taken even when it looks like a flag, so "--host --serve" uses "--serve" as the
            // host.
            if (i.contents + 1 < argv.Length)
            {
                i.contents++;
                return FSharpOption<string>.Some(argv[i.contents]);
            }
            // For ["--host"] alone, 0 + 1 < 1 is false, so the error is recorded and null is
            // returned.
            RecordCliUsageError(cliError, $"CLI option '{optionName}' requires a value.");
            return null;
        }

        /// <summary>
        /// Lets the rt-gate serializer be used wherever an F# function from a report to JSON is
        /// expected. Instance is a shared singleton.
        /// </summary>
        [Serializable]
        internal sealed class ZeroAllocGateSerializer : FSharpFunc<ZeroAllocGateReport, JsonObject>
        {
            internal static readonly ZeroAllocGateSerializer Instance = new ZeroAllocGateSerializer();
            public override JsonObject Invoke(ZeroAllocGateReport g)
            {
                return HostSerializers.serializeRtGate(g);
            }
        }

        /// <summary>
        /// The last link of the five-argument chain: it applies the fifth string and returns the
        /// final string.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncClosure5 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> inner;
            internal StringFuncClosure5(FSharpFunc<string, string> inner)
            { this.inner = inner; }
            public override string Invoke(string value) { return this.inner.Invoke(value); }
        }

        /// <summary>
        /// Fourth link: it applies one string and wraps the remaining one-argument function in
        /// StringFuncClosure5.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringClosure4 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> inner;
            internal CurriedStringClosure4(FSharpFunc<string, FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.StringFuncClosure5(self);
            }
        }

        /// <summary>
        /// Third link: it applies one string and wraps the rest in CurriedStringClosure4.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringClosure3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;
            internal CurriedStringClosure3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            { this.inner = inner; }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.CurriedStringClosure4(self);
            }
        }

        /// <summary>
        /// Second link: it applies one string and wraps the rest in CurriedStringClosure3.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringClosure2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;
            internal CurriedStringClosure2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            { this.inner = inner; }
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.CurriedStringClosure3(self);
            }
        }

        /// <summary>
        /// Starting point for a curried function of five strings returning a string. Each Invoke
        /// applies the wrapped function to one argument and wraps the partial result in the next
        /// class (1 to 2 to 3 to 4 to 5), so five successive calls produce the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringClosure1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner;
            internal CurriedStringClosure1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            { this.inner = inner; }
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.CurriedStringClosure2(self);
            }
        }

        /// <summary>
        /// Second step of the two-string chain: it applies the last string and returns the result.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncClosure2 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> inner;
            internal StringFuncClosure2(FSharpFunc<string, string> inner)
            { this.inner = inner; }
            public override string Invoke(string value) { return this.inner.Invoke(value); }
        }

        /// <summary>
        /// Wraps a curried function of two strings. Invoke applies the first string and hands back
        /// the partial function inside StringFuncClosure2.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringPairClosure1 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> inner;
            internal CurriedStringPairClosure1(FSharpFunc<string, FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.StringFuncClosure2(self);
            }
        }

        /// <summary>
        /// Final step of the string-then-int chain: it applies the int and returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringFuncWrapper : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> inner;
            internal IntToStringFuncWrapper(FSharpFunc<int, string> inner)
            { this.inner = inner; }
            public override string Invoke(int value) { return this.inner.Invoke(value); }
        }

        /// <summary>
        /// Applies the string argument and wraps the resulting int-to-string function in
        /// IntToStringFuncWrapper.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntFuncWrapper : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> inner;
            internal StringToIntFuncWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner)
            { this.inner = inner; }
            public override FSharpFunc<int, string> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.IntToStringFuncWrapper(self);
            }
        }

        /// <summary>
        /// Configures response compression. EnableForHttps turns compression on for HTTPS responses
        /// as well. The MIME list is the framework defaults plus JSON, with and without a charset,
        /// and text/event-stream.
        /// </summary>
        [Serializable]
        internal static class ResponseCompressionConfig
        {
            internal static void Invoke(ResponseCompressionOptions opts)
            {
                opts.EnableForHttps = true;
                opts.MimeTypes = System.Linq.Enumerable.Concat(
                    ResponseCompressionDefaults.MimeTypes,
                    new[] { "application/json", "application/json; charset=utf-8", "text/event-stream" });
                return;
            }
        }

        [Serializable]
        internal static class ForwardedHeadersConfig
        {
            /// <summary>
            /// Honors X-Forwarded-For, -Proto and -Host only from loopback proxies: IPv4, IPv6 and
            /// the IPv4-mapped IPv6 form of 127.0.0.1. The mapped form lets a local proxy match
            /// whichever address form the connection reports. ForwardLimit 1 processes only one
            /// entry per header.
            /// </summary>
            internal static void Invoke(ForwardedHeadersOptions options)
            {
                options.ForwardedHeaders = Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedFor |
                                           Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedProto |
                                           Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedHost;
                options.ForwardLimit = new int?(1);
                options.KnownProxies.Add(System.Net.IPAddress.Loopback);
                options.KnownProxies.Add(System.Net.IPAddress.IPv6Loopback);
                options.KnownProxies.Add(System.Net.IPAddress.Parse("::ffff:127.0.0.1"));
                return;
            }
        }

        /// <summary>
        /// Holds the host state so its recovery component can be disposed later. runStdioMcp calls
        /// Invoke when standard input ends.
        /// </summary>
        [Serializable]
        internal sealed class RecoveryDisposer
        {
            public HostStateModule.HostState state;
            public RecoveryDisposer(HostStateModule.HostState state)
            {
                this.state = state;
                return;
            }
            internal void Invoke()
            {
                ((IDisposable)this.state.recovery).Dispose();
                return;
            }
        }

        /// <summary>
        /// Final step of the adapter pair: it applies the int and returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringFuncAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> inner;
            internal IntToStringFuncAdapter(FSharpFunc<int, string> inner)
            { this.inner = inner; }
            public override string Invoke(int value) { return this.inner.Invoke(value); }
        }

        /// <summary>
        /// Same shape as StringToIntFuncWrapper: it applies the string and wraps the resulting
        /// function in IntToStringFuncAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntFuncAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> inner;
            internal StringToIntFuncAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            { this.inner = inner; }
            public override FSharpFunc<int, string> Invoke(string value)
            {
                var self = this.inner.Invoke(value);
                return new HostProgram.IntToStringFuncAdapter(self);
            }
        }

        /// <summary>
        /// Predicate that is true only for header names in the set. F# set membership on strings
        /// compares ordinally, so "Content-Type" and "content-type" count as different names.
        /// </summary>
        [Serializable]
        internal sealed class HeaderAllowlistFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> allowedRequestHeaders;
            internal HeaderAllowlistFilter(FSharpSet<string> allowedRequestHeaders)
            { this.allowedRequestHeaders = allowedRequestHeaders; }
            public override bool Invoke(string value) { return this.allowedRequestHeaders.Contains(value); }
        }

    }
}
