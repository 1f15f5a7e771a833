/*
 * Runs a Python recovery service as one long-lived child process and talks to it over redirected
 * pipes. Each Invoke writes one JSON line to the worker's stdin and reads one line back from its
 * stdout, while stderr lines are forwarded asynchronously to the host's stderr. Client keeps the
 * process in child and holds gate around start, stop and every round trip, so a dead or silent
 * worker is torn down and the next call relaunches it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

namespace Melronor.Host {
  public static partial class HostEvdazaRecovery {
    /// <summary>
    /// Walks the F# list node by node; the empty list is the node whose TailOrNull is null, so
    /// every element is compared ordinally. Returns true at the first element equal to errCode, and
    /// false for an empty list or no match.
    /// </summary>
    internal static bool ContainsError<T>(string errCode, T e, FSharpList<string> xs1) {
      while (xs1.TailOrNull != null) {
        if (string.Equals(errCode, xs1.HeadOrDefault)) {
          return true;
        }
        xs1 = xs1.TailOrNull;
      }
      return false;
    }

    /// <summary>
    /// Same walk as ContainsError; for ["A"; "B"] and kind "B", the second pass returns true.
    /// </summary>
    internal static bool ContainsKind<T>(string kind, T e, FSharpList<string> xs1) {
      while (xs1.TailOrNull != null) {
        if (string.Equals(kind, xs1.HeadOrDefault)) {
          return true;
        }
        xs1 = xs1.TailOrNull;
      }
      return false;
    }

    public partial class Client : IDisposable {
      internal readonly string repoRoot;
      /// <summary>
      /// Guards every start, stop and request, so only one request is in flight on the pipes and
      /// two callers never launch two workers.
      /// </summary>
      internal readonly object gate;
      internal FSharpOption<Process> child;
      internal readonly string storeDir;
      internal readonly Lazy<JsonObject> schema;
      /// <summary>
      /// Separate from gate, so stderr forwarding on event threads never waits behind a request
      /// blocked reading stdout.
      /// </summary>
      internal readonly object diagnosticGate;

      /// <summary>
      /// The worker starts on first use (or on prewarm); its store lives under the repository's
      /// obj folder and the contract schema is read from the repository when first needed.
      /// </summary>
      public Client(string repoRoot) {
        this.repoRoot = repoRoot;
        this.gate = new object();
        this.child = null;
        this.storeDir = Path.Combine(repoRoot, "obj", "evdaza-recovery");
        this.schema = LazyExtensions.Create<JsonObject>(new RepoSchemaLoader { @this = this });
        this.diagnosticGate = new object();
      }

      void IDisposable.Dispose() {
        lock (this.gate) {
          this.stop();
        }
      }

      public JsonObject InputSchema(string name) => HostEvdazaContracts.inputSchema(this.schema.Value, name);
      public JsonObject OutputSchema(string name) => HostEvdazaContracts.outputSchema(this.schema.Value, name);

      public void PrewarmAsync() {
        var raw = Environment.GetEnvironmentVariable("MELRONOR_EVDAZA_PREWARM");
        // Prewarm is opt-in: after trimming, "1" or "true" in any case enables it, so " TRUE "
        // starts the worker and "yes" does not.
        if (!String.IsNullOrWhiteSpace(raw)) {
          var value = raw.Trim();
          var enabled = String.Equals(value, "1", StringComparison.OrdinalIgnoreCase) ||
                        value.Equals("true", StringComparison.OrdinalIgnoreCase);
          if (enabled)
          {
            _ = Task.Run(new Action(new PrewarmRunner(this).Invoke));
          }
        }
      }

      /// <summary>
      /// Callers hold gate. Errors from HasExited or Kill (for example, a process already gone) are
      /// swallowed, so the handle is still disposed and child cleared.
      /// </summary>
      internal void stop() {
        var current = this.child;
        if (current != null) {
          var worker = current.Value;
          try {
            if (!worker.HasExited) {
              worker.Kill(entireProcessTree: true);
            }
          }
          catch (Exception)
          {
          }

          worker.Dispose();
          this.child = null;
        }
      }

      /// <summary>
      /// Returns a live worker unchanged; otherwise it clears an exited one, ensures the store
      /// folder exists and launches a fresh interpreter.
      /// </summary>
      internal Process start() {
        var client = this;
        var current = this.child;
        if (current != null) {
          var running = current.Value;
          if (!running.HasExited) {
            return running;
          }
        }
        client.stop();
        var storeInfo = Directory.CreateDirectory(this.storeDir);
        var pythonFromEnv = Environment.GetEnvironmentVariable("MELRONOR_EVDAZA_PYTHON");
        // A non-blank MELRONOR_EVDAZA_PYTHON wins; otherwise "python" on Windows, "python3"
        // elsewhere, resolved through PATH.
        var python = !String.IsNullOrWhiteSpace(pythonFromEnv)
            ? pythonFromEnv
            : OperatingSystem.IsWindows() ? "python" : "python3";
        var psi = new ProcessStartInfo(python) {
          UseShellExecute = false,
          CreateNoWindow = true,
          RedirectStandardInput = true,
          RedirectStandardOutput = true,
          RedirectStandardError = true,
          StandardInputEncoding = new UTF8Encoding(false),
          StandardOutputEncoding = new UTF8Encoding(false),
          StandardErrorEncoding = new UTF8Encoding(false),
          WorkingDirectory = this.repoRoot
        };
        // The worker inherits the host's environment, so a value the host already sets passes
        // through; only a blank one is filled in here.
        if (String.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MELRONOR_RECOVERY_ASSEMBLY_DIR")))
        {
          psi.Environment["MELRONOR_RECOVERY_ASSEMBLY_DIR"] = AppContext.BaseDirectory;
        }
        if (String.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MELRONOR_RECOVERY_DOTNET")))
        {
          var processPath = Environment.ProcessPath;
          if (processPath is not null
              && Path.GetFileNameWithoutExtension(processPath).Equals("dotnet", StringComparison.OrdinalIgnoreCase))
          {
            psi.Environment["MELRONOR_RECOVERY_DOTNET"] = processPath;
          }
        }

        var evdazaRequest0 = Path.Combine(this.repoRoot, "src", "Melronor.Evdaza", "melronor_evdaza_service.py");
        // -X utf8 puts Python in UTF-8 mode to match the encodings above; ArgumentList quotes each
        // entry, so spaces in paths survive.
        var evdazaRequest = ListModule.OfArray(new[] {
          "-X", "utf8",
          evdazaRequest0,
          "--store-dir", this.storeDir,
          "--repo-root", this.repoRoot
        });
        foreach (var argument in evdazaRequest)
        {
          psi.ArgumentList.Add(argument);
        }
        var worker = new Process { StartInfo = psi };
        var diagnosticHandler = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<DataReceivedEventHandler, DataReceivedEventArgs>(
          new ErrorHandlerAttacher(worker),
          new ErrorHandlerDetacher(worker),
          HandlerFactory.Instance
        );
        CommonExtensions.AddToObservable<DataReceivedEventArgs>(diagnosticHandler, new DiagnosticForwarder(client));
        if (!worker.Start()) {
          throw new InvalidOperationException("Recovery service worker did not start.");
        }
        // Drains stderr asynchronously while Invoke reads stdout synchronously; an unread stderr
        // pipe could fill and stall the worker.
        worker.BeginErrorReadLine();
        this.child = FSharpOption<Process>.Some(worker);
        return worker;
      }

      /// <summary>
      /// One request to the worker: the tool and its arguments as one JSON line on its stdin, the
      /// answer as one JSON line read back from its stdout. A worker that cannot start, ends or
      /// answers no JSON object is stopped (the next request starts it again) and the caller
      /// gets the contract's error.
      /// </summary>
      public JsonObject Invoke(string tool, JsonObject arguments) {
        var requestId = this.textProperty(arguments, "requestId", "");
        lock (this.gate) {
          try {
            var worker = this.start();
            // A JsonNode can have only one parent, so attaching the caller's object directly would
            // throw or rebind it; the clone leaves it untouched.
            var request = new JsonObject {
              ["tool"] = JsonValue.Create(tool),
              ["arguments"] = arguments.DeepClone()
            };
            worker.StandardInput.WriteLine(request.ToJsonString());
            // Redirected stdin is buffered; without Flush the worker may never see the line and
            // ReadLine would block.
            worker.StandardInput.Flush();
            var line = worker.StandardOutput.ReadLine();
            // Null means stdout closed because the worker ended; a JSON array or scalar counts as
            // no answer, while non-JSON text makes Parse throw.
            if (line is not null && JsonNode.Parse(line) is JsonObject answer) {
              return answer;
            }
            this.stop();
            return this.failure(requestId, "EVDAZA_SERVICE_NO_ANSWER", "The recovery service ended without answering " + tool + ".");
          }
          catch (Exception ex)
          {
            // Covers a failed launch, broken pipes and unparsable output; stopping here means the
            // next call starts fresh.
            this.stop();
            return this.failure(requestId, "EVDAZA_SERVICE_UNAVAILABLE", ex.Message);
          }
        }
      }

      /// <summary>
      /// One stderr line of the worker, written to the host's stderr; the gate keeps lines of
      /// concurrent workers whole.
      /// </summary>
      internal void diagnostic(string line) {
        lock (this.diagnosticGate) {
          Console.Error.WriteLine("[evdaza-recovery] " + line);
        }
      }

      internal String textProperty(JsonObject o, string key, string fallback) {
        try {
          // The null test covers both a missing key and JSON null; GetValue throws for
          // non-strings, so {"requestId": 42} yields the fallback.
          return o[key] is null ? fallback : o[key].GetValue<string>();
        }
        catch (Exception)
        {
          return fallback;
        }
      }

      internal JsonObject failure(string requestId, string code, string detail) =>
        new JsonObject {
          ["schemaVersion"] = JsonValue.Create("evdaza-recovery-design/1"),
          ["kind"] = JsonValue.Create("ERROR"),
          ["requestId"] = JsonValue.Create(requestId),
          ["context"] = null,
          ["code"] = JsonValue.Create(code),
          ["detail"] = JsonValue.Create(detail),
          ["retryable"] = JsonValue.Create(false),
          ["missingEvidence"] = new JsonArray()
        };

    }

    internal sealed class RepoSchemaLoader : FSharpFunc<Unit, JsonObject> {
      public Client @this;

      public override JsonObject Invoke(Unit unitVar) => HostEvdazaContracts.load(this.@this.repoRoot);
    }

    internal sealed partial class PrewarmRunner {
      public Client Owner;

      public PrewarmRunner(Client owner) {
        this.Owner = owner;
      }

      /// <summary>
      /// Starts the worker ahead of first use. A failed start is dropped: the next request starts
      /// the worker again and reports the failure there.
      /// </summary>
      internal void Invoke() {
        try {
          // Takes gate like Invoke, so a request arriving during prewarm waits and then reuses
          // this worker.
          lock (this.Owner.gate) {
            this.Owner.start();
          }
        }
        catch (Exception)
        {
        }
      }
    }

    internal sealed class ErrorHandlerAttacher : FSharpFunc<DataReceivedEventHandler, Unit> {
      public Process worker;

      internal ErrorHandlerAttacher(Process worker) {
        this.worker = worker;
      }

      public override Unit Invoke(DataReceivedEventHandler eventDelegate) {
        worker.ErrorDataReceived += eventDelegate;
        return null;
      }
    }

    internal sealed class ErrorHandlerDetacher : FSharpFunc<DataReceivedEventHandler, Unit> {
      public Process worker;

      internal ErrorHandlerDetacher(Process worker) {
        this.worker = worker;
      }

      public override Unit Invoke(DataReceivedEventHandler eventDelegate) {
        worker.ErrorDataReceived -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Adapts a curried F# handler (sender, then args) to the two-argument .NET delegate;
    /// InvokeFast applies both arguments at once.
    /// </summary>
    internal sealed class CallbackBridge {
      public FSharpFunc<object, FSharpFunc<DataReceivedEventArgs, Unit>> callback;

      public CallbackBridge(FSharpFunc<object, FSharpFunc<DataReceivedEventArgs, Unit>> callback) {
        this.callback = callback;
      }

      internal void Invoke(object sender, DataReceivedEventArgs args) {
        FSharpFunc<object, DataReceivedEventArgs>.InvokeFast<Unit>(callback, sender, args);
      }
    }

    internal sealed class HandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DataReceivedEventArgs, Unit>>, DataReceivedEventHandler> {
      internal HandlerFactory() {
      }

      public override DataReceivedEventHandler Invoke(FSharpFunc<object, FSharpFunc<DataReceivedEventArgs, Unit>> callback) {
        return new DataReceivedEventHandler(new CallbackBridge(callback).Invoke);
      }

      internal static readonly HandlerFactory Instance = new HandlerFactory();
    }

    internal sealed partial class DiagnosticForwarder : FSharpFunc<DataReceivedEventArgs, Unit> {
      public Client @this;

      internal DiagnosticForwarder(Client client) {
        this.@this = client;
      }

      public override Unit Invoke(DataReceivedEventArgs @event) {
        // Data is null when stderr closes, marking end of output rather than an empty line, so
        // nothing is printed.
        if (@event.Data != null) {
          this.@this.diagnostic(@event.Data);
        }
        return null;
      }
    }
  }
}
