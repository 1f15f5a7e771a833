/*
 * Holds the host state module's curried function objects, filter predicates and a two-level
 * admission gate, plus async-flowing ambient values. Each multi-argument wrapper's Invoke applies
 * one argument to its inner function and wraps the partial result in the next wrapper, so chained
 * Invoke calls consume the arguments one at a time. The predicates select background jobs, error
 * diagnostics, characters, shells and submodels. PublicExecutionGate counts admitted executions
 * per peer and in total under one lock, and every successful TryEnter needs a matching Exit for
 * the same peer. AmbientState keeps AsyncLocal slots and a compiled digits-only pattern.
 */
using Serialization;
using System;
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Melronor.Core;
using Melronor.Aas;
using Melronor.Runtime;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostSerializers;

namespace Melronor.Host{
public static partial class HostStateModule
{
  internal sealed partial class IntStringPipeStep2: FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
  {
    [DebuggerNonUserCode]
    internal
    IntStringPipeStep2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
    {
      this.Inner = inner;
    }
    public override
    FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
    {
      // Only the string argument is applied here; the remaining int and string arguments are taken
      // by the IntStringPipeStep wrapper returned below.
      FSharpFunc<int, FSharpFunc<string, string>> a = this.Inner.Invoke(arg10);
      return new IntStringPipeStep(a);
    }
  }

  [Serializable]
  internal sealed class ErrorDiagnosticPredicate2: FSharpFunc<Diagnostic, bool>
  {
    [DebuggerNonUserCode]
    internal
    ErrorDiagnosticPredicate2()
    {
    }
    public override
    bool Invoke(Diagnostic d)
    {
      // The comparison ignores case, so "Error" and "ERROR" both count as errors; any other
      // severity yields false.
      return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
    }

    internal static readonly ErrorDiagnosticPredicate2 Instance = new ErrorDiagnosticPredicate2();
  }

  [Serializable]
  internal sealed class ActiveJobForPrincipal: FSharpFunc<KeyValuePair<string, BgJobEntry>, bool>
  {
    public string principalId;
    [DebuggerNonUserCode]
    internal
    ActiveJobForPrincipal(string principalId)
    {
      this.principalId = principalId;
    }
    public override
    bool Invoke(KeyValuePair<string, BgJobEntry> kv)
    {
      // Both principal and state comparisons are ordinal and case-sensitive, so "running" in lower
      // case does not count as active.
      if (string.Equals(kv.Value.principalId, this.principalId))
      {
        bool d;
        if (string.Equals(kv.Value.state, "RUNNING"))
          d = true;
        else
          d = string.Equals(kv.Value.state, "QUEUED");
        if (d)
        {
          FSharpOption<Task> a = kv.Value.workerTask;
          // A null option is F# None, meaning no worker task has been attached yet; such a RUNNING
          // or QUEUED job is still counted as active by the return below.
          if ((object) a == null)
          {
          }
          else
          {
            FSharpOption<Task> b = a;
            Task c = b.Value;
            // With a task present, activity follows the task rather than the state string: a
            // RUNNING job whose task has already completed yields false.
            return !c.IsCompleted;
          }
          return true;
        }
      }
      return false;
    }
  }

  [Serializable]
  internal sealed class IntToStringWrapper4: FSharpFunc<int, string>
  {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> inner;
    [DebuggerNonUserCode]
    internal
    IntToStringWrapper4(FSharpFunc<int, string> inner)
      {this.inner = inner; }
    public override
    string Invoke(int arg30)
    {
      return this.inner.Invoke(arg30);
    }
  }

  [Serializable]
  internal sealed class IntIntToStringFunc: FSharpFunc<int, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> inner;
    [DebuggerNonUserCode]
    internal
    IntIntToStringFunc(FSharpFunc<int, FSharpFunc<int, string>> inner)
    {
      this.inner = inner;
    }
    public override
    FSharpFunc<int, string> Invoke(int arg20)
    {
      // For example, f.Invoke(3).Invoke(4) applies 3 here and 4 in IntToStringWrapper4, producing
      // the string from the innermost function.
      FSharpFunc<int, string> a = this.inner.Invoke(arg20);
      return new IntToStringWrapper4(a);
    }
  }

  [Serializable]
  internal sealed class StringIntIntToStringFunc: FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner;
    [DebuggerNonUserCode]
    internal
    StringIntIntToStringFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
    {
      this.inner = inner;
    }
    public override
    FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
    {
      // The string argument is applied first, then IntIntToStringFunc takes the two ints, so a
      // full call is f.Invoke("x").Invoke(1).Invoke(2).
      FSharpFunc<int, FSharpFunc<int, string>> a = this.inner.Invoke(arg10);
      return new IntIntToStringFunc(a);
    }
  }

  [Serializable]
  internal sealed class StringToStringWrapper: FSharpFunc<string, string>
  {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> inner;
    [DebuggerNonUserCode]
    internal
    StringToStringWrapper(FSharpFunc<string, string> inner)
    {
      this.inner = inner;
    }
    public override
    string Invoke(string arg20)
    {
      return this.inner.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class IntStringToStringFunc: FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> inner;
    [DebuggerNonUserCode]
    internal
    IntStringToStringFunc(FSharpFunc<int, FSharpFunc<string, string>> inner)
    {
      this.inner = inner;
    }
    public override
    FSharpFunc<string, string> Invoke(int arg10)
    {
      // The int is applied here and the string later through StringToStringWrapper, so each stage
      // adds one wrapper layer around the inner partial application.
      FSharpFunc<string, string> a = this.inner.Invoke(arg10);
      return new StringToStringWrapper(a);
    }
  }

  [Serializable]
  internal sealed class StringToStringForwarder3: FSharpFunc<string, string>
  {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> inner;
    [DebuggerNonUserCode]
    internal
    StringToStringForwarder3(FSharpFunc<string, string> inner)
    {
      this.inner = inner;
    }
    public override
    string Invoke(string arg20)
    {
      return this.inner.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class IntStringToStringForwarder: FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> inner;
    [DebuggerNonUserCode]
    internal
    IntStringToStringForwarder(FSharpFunc<int, FSharpFunc<string, string>> inner)
    {
      this.inner = inner;
    }
    public override
    FSharpFunc<string, string> Invoke(int arg10)
    {
      FSharpFunc<string, string> a = this.inner.Invoke(arg10);
      // Same two-step application as IntStringToStringFunc, but the second stage is
      // StringToStringForwarder3.
      return new StringToStringForwarder3(a);
    }
  }

  [CompilationMapping(SourceConstructFlags.ObjectType)]
  [Serializable]
  internal class PublicExecutionGate: object
  {
    /// <summary>
    /// Host-wide cap on concurrently admitted executions, compared against running.
    /// </summary>
    internal int total;
    /// <summary>
    /// Per-peer cap; a value of zero makes TryEnter refuse every peer with SlotBusyPeer, since a
    /// count of 0 already meets it.
    /// </summary>
    internal int perPeer;
    /// <summary>
    /// Private lock object guarding active and running together, so the two counters are updated as
    /// one step.
    /// </summary>
    internal object gate;
    /// <summary>
    /// Ordinal keys, so peer names differing only in case are counted separately; a peer with no
    /// admitted slot is absent rather than stored as zero.
    /// </summary>
    internal Dictionary<string, int> active;
    /// <summary>
    /// Equals the sum of the values in active as long as every admission is released by Exit with
    /// the same peer.
    /// </summary>
    internal int running;

    internal PublicExecutionGate(int total, int perPeer)
    {
      this.total = total;
      this.perPeer = perPeer;
      this.gate = new object();
      this.active = new Dictionary<string, int>(StringComparer.Ordinal);
      this.running = 0;
    }

    /// <summary>
    /// Admits one public execution for the peer unless the peer or the whole host is at its
    /// limit; an admitted slot is given back with Exit.
    /// </summary>
    internal PublicSlotResult TryEnter(string peer)
    {
      lock (this.gate)
      {
        // A peer with no entry leaves mine at 0.
        this.active.TryGetValue(peer, out var mine);
        // The per-peer limit is checked before the total, so a peer at its own cap gets
        // SlotBusyPeer even when the host is also full. Example: perPeer 2, total 8, peer holding
        // 2 gives SlotBusyPeer; peer holding 1 with running 8 gives SlotBusyTotal.
        if (mine >= this.perPeer) return PublicSlotResult.SlotBusyPeer;
        if (this.running >= this.total) return PublicSlotResult.SlotBusyTotal;
        this.active[peer] = mine + 1;
        this.running = this.running + 1;
        return PublicSlotResult.SlotAdmitted;
      }
    }

    internal void Exit(string peer)
    {
      lock (this.gate)
      {
        // An Exit for a peer with no recorded slot changes nothing, so running is not lowered for
        // peers that were never admitted.
        if (this.active.TryGetValue(peer, out var mine))
        {
          // The entry is removed when its last slot is returned, which keeps absent peers
          // equivalent to a count of zero.
          if (mine <= 1) this.active.Remove(peer); else this.active[peer] = mine - 1;
          // The clamp keeps running from going below zero.
          this.running = Math.Max(0, this.running - 1);
        }
      }
    }
  }

  [Serializable]
  internal sealed class IdleJobFilter: FSharpFunc<KeyValuePair<string, BgJobEntry>, bool>
  {
    [DebuggerNonUserCode]
    internal
    IdleJobFilter()
    {
    }
    public override
    bool Invoke(KeyValuePair<string, BgJobEntry> kv)
    {
      // Keeps only jobs that are neither RUNNING nor QUEUED, and always drops the entry keyed
      // "job-sync-0001" whatever its state; comparisons are ordinal and case-sensitive.
      if (!string.Equals(kv.Key, "job-sync-0001") && !string.Equals(kv.Value.state, "RUNNING"))
      {
        return !string.Equals(kv.Value.state, "QUEUED");
      }
      return false;
    }

    internal static readonly IdleJobFilter Instance = new IdleJobFilter();
  }

  [Serializable]
  internal sealed class Base64UrlCharPredicate: FSharpFunc<char, bool>
  {
    [DebuggerNonUserCode]
    internal
    Base64UrlCharPredicate()
    {
    }
    public override
    bool Invoke(char c)
    {
      bool a;
      // Accepts ASCII letters, digits, '-', '_' and '='; for example 'q' and '_' pass, while '+',
      // '/' and any non-ASCII letter fail.
      if (c >= 'A' && c <= 'Z')
        a = true;
      else if (c >= 'a')
        a = c <= 'z';
      else
        a = false;
      if (!a)
      {
        bool b;
        if (c >= '0')
          b = c <= '9';
        else
          b = false;
        // Once letters and digits are ruled out, only the padding character '=' can still be
        // accepted.
        if (!b && c != '-' && c != '_')
          return c == '=';
      }
      return true;
    }

    internal static readonly Base64UrlCharPredicate Instance = new Base64UrlCharPredicate();
  }

  [Serializable]
  internal sealed class PrintableCharPredicate: FSharpFunc<char, bool>
  {
    [DebuggerNonUserCode]
    internal
    PrintableCharPredicate()
    {
    }
    public override
    bool Invoke(char c)
    {
      // Rejects control characters below space and DEL; tab and newline fail, while every
      // character above DEL, including non-ASCII ones, passes.
      if (c >= ' ')
        return c != '\x7F';
      return false;
    }

    internal static readonly PrintableCharPredicate Instance = new PrintableCharPredicate();
  }

  [Serializable]
  internal sealed class ShellByIdShortPredicate: FSharpFunc<AasShellDoc, bool>
  {
    public string trimmed;
    [DebuggerNonUserCode]
    internal
    ShellByIdShortPredicate(string trimmed)
      {this.trimmed = trimmed; }
    public override
    bool Invoke(AasShellDoc s)
    {
      // Matching ignores case using ordinal rules; the stored value is compared as given, with no
      // trimming done here.
      return s.IdShort.Equals(this.trimmed, StringComparison.OrdinalIgnoreCase);
    }
  }

  [Serializable]
  internal sealed class SubmodelByIdShortPredicate: FSharpFunc<AasSubmodelDoc, bool>
  {
    public string trimmed;
    [DebuggerNonUserCode]
    internal
    SubmodelByIdShortPredicate(string trimmed)
      {this.trimmed = trimmed; }
    public override
    bool Invoke(AasSubmodelDoc sm)
    {
      return sm.IdShort.Equals(this.trimmed, StringComparison.OrdinalIgnoreCase);
    }
  }

  [Serializable]
  internal sealed class SubmodelIdShortMatchPredicate: FSharpFunc<AasSubmodelDoc, bool>
  {
    public string trimmed;
    [DebuggerNonUserCode]
    internal
    SubmodelIdShortMatchPredicate(string trimmed)
      {this.trimmed = trimmed; }
    public override
    bool Invoke(AasSubmodelDoc sm)
    {
      // Same case-insensitive idShort match as SubmodelByIdShortPredicate.
      return sm.IdShort.Equals(this.trimmed, StringComparison.OrdinalIgnoreCase);
    }
  }

}
}

namespace Serialization
{
  /// <summary>
  /// Each AsyncLocal value flows from the context that sets it into later awaits and tasks started
  /// there, while values set inside a child flow do not come back to the caller.
  /// </summary>
  internal static class AmbientState
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly AsyncLocal<string> AmbientText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly AsyncLocal<FSharpOption<string>> AmbientOptionalText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly AsyncLocal<Melronor.Host.HostStateModule.PublicSceneSlot> AmbientSceneSlot;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex DigitsOnlyPattern;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;
    static
    AmbientState()
    {
      AmbientState.AmbientText = new AsyncLocal<string>();
      AmbientState.AmbientOptionalText = new AsyncLocal<FSharpOption<string>>();
      AmbientState.AmbientSceneSlot = new AsyncLocal<Melronor.Host.HostStateModule.PublicSceneSlot>();
      // The pattern requires at least one ASCII digit, so an empty string fails; since '$' also
      // matches before a final newline, "12\n" is accepted.
      AmbientState.DigitsOnlyPattern = new Regex("^[0-9]+$", RegexOptions.CultureInvariant);
    }
  }
}
