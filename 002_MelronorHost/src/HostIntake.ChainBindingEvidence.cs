/*
 * Static helpers for the HostIntake intake checks over sheet rows, evidence lines and bindings.
 * chainOrder takes a controller's "works" rows and the edges from its "order" rows and puts the
 * rows in dependency order, leaving any rows it cannot place at the end. The other members are
 * separate queries or tests that the rest of the partial class calls. They include an evidence
 * check, an occurrence counter, a mutex-conflict test, row filters and counts, and a binding
 * multimap update. Several membership helpers all use the same ordinal scan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostIntake
  {
    /// <summary>
    /// Orders the controller's "works" rows so that a row comes after the rows with edges into it,
    /// in the manner of Kahn's algorithm. The result holds the same rows as the input, so no row is
    /// dropped.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> chainOrder(HostIntake.Sheet sheet, string controller)
    {
      global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> opened = global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.ControllerRowFilter(controller), HostIntake.facts(sheet, "works"));
      global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> edges = global::Microsoft.FSharp.Collections.ListModule.Collect<HostIntake.Row, global::System.Tuple<string, string>>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>)HostIntake.OrderRowExpander.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.OrderControllerFilter(controller), HostIntake.facts(sheet, "order")));
      // Holds the in-degree of each opened row, keyed by name. Rows that share a name share one
      // counter.
      global::System.Collections.Generic.Dictionary<string, int> refcount = new global::System.Collections.Generic.Dictionary<string, int>();
      foreach (HostIntake.Row row in opened)
      {
        refcount[HostIntake.ReadString(row, "name")] = 0;
      }
      foreach (global::System.Tuple<string, string> edge in edges)
      {
        string target = edge.Item2;
        // Edges that point at a name outside the opened rows are skipped, so they never hold a row
        // back. A repeated edge counts twice.
        if (refcount.ContainsKey(target))
        {
          refcount[target] = refcount[target] + 1;
        }
      }
      global::System.Collections.Generic.List<HostIntake.Row> ordered = new global::System.Collections.Generic.List<HostIntake.Row>();
      global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> loop = opened;
      // Loops while the remaining list is non-empty. Each pass picks the first remaining row that
      // ReadyRowFinder accepts for the current counts, so rows that are ready together keep their
      // input order. For example, with rows A, B, C and edges A→C and B→C, C starts at 2 and goes
      // to 0 only after A and B are placed.
      while ((object)loop.TailOrNull != null)
      {
        global::Microsoft.FSharp.Core.FSharpOption<HostIntake.Row> ready = global::Microsoft.FSharp.Collections.ListModule.TryFind<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.ReadyRowFinder(refcount), loop);
        if ((object)ready == null)
        {
          // No row qualifies, which can happen when the remaining rows form a cycle. The leftovers
          // are appended after the loop in their input order.
          break;
        }
        HostIntake.Row r = ready.Value;
        ordered.Add(r);
        loop = global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.DifferentIdFilter(r), loop);
        // Lowers the count of every target of an edge out of the placed row, so that its
        // successors can become ready on a later pass.
        foreach (global::System.Tuple<string, string> edge in edges)
        {
          string target = edge.Item2;
          if (string.Equals(edge.Item1, HostIntake.ReadString(r, "name")) && refcount.ContainsKey(target))
          {
            refcount[target] = refcount[target] - 1;
          }
        }
      }
      ordered.AddRange((global::System.Collections.Generic.IEnumerable<HostIntake.Row>)loop);
      return global::Microsoft.FSharp.Collections.SeqModule.ToList<HostIntake.Row>((global::System.Collections.Generic.IEnumerable<HostIntake.Row>)ordered);
    }

    /// <summary>
    /// Appends (path, shared, owner) to the list stored under the (line, start) key, and creates
    /// the list on first use. Repeated calls with the same values add duplicate entries, and
    /// insertion order is kept.
    /// </summary>
    internal static void AddBinding(global::System.Collections.Generic.Dictionary<global::System.Tuple<string, int>, global::System.Collections.Generic.List<global::System.Tuple<string, bool, string>>> bound, string line, int start, string path, bool shared, string owner)
    {
      global::System.Collections.Generic.List<global::System.Tuple<string, bool, string>> existing;
      if (bound.TryGetValue(new global::System.Tuple<string, int>(line, start), out existing))
      {
        existing.Add(new global::System.Tuple<string, bool, string>(path, shared, owner));
      }
      else
      {
        global::System.Collections.Generic.List<global::System.Tuple<string, bool, string>> one_ = new global::System.Collections.Generic.List<global::System.Tuple<string, bool, string>>();
        one_.Add(new global::System.Tuple<string, bool, string>(path, shared, owner));
        bound[new global::System.Tuple<string, int>(line, start)] = one_;
      }
    }

    /// <summary>
    /// Counts ordinal, overlapping matches by restarting the search one character after each hit.
    /// For example, "aa" in "aaaa" gives 3.
    /// </summary>
    internal static int CountOccurrences(string quote, string text)
    {
      int n = 0;
      int i = text.IndexOf(quote, global::System.StringComparison.Ordinal);
      // The bound check stops the search once the next start index would go past the end of the
      // text, which IndexOf would reject.
      for (; i >= 0; i = i + 1 <= text.Length ? text.IndexOf(quote, i + 1, global::System.StringComparison.Ordinal) : -1)
      {
        n = n + 1;
      }
      return n;
    }

    /// <summary>
    /// A row with no evidence lines passes, so an empty list gives true. Otherwise at least one
    /// line must satisfy EvidenceMatcher against the value after fold.
    /// </summary>
    internal static bool HasMatchingEvidence(HostIntake.Ctx ctx, HostIntake.IntakeRules r, HostIntake.Row row, string value)
    {
      global::Microsoft.FSharp.Collections.FSharpList<string> ev_ = HostIntake.evLines(ctx, row);
      string v = HostIntake.fold(r, value);
      if ((object)ev_.TailOrNull == null)
      {
        return true;
      }
      else
      {
        return global::Microsoft.FSharp.Collections.ListModule.Exists<string>((global::Microsoft.FSharp.Core.FSharpFunc<string, bool>)new HostIntake.EvidenceMatcher(ctx, v), ev_);
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Text.RegularExpressions.Regex segmentSplit
    {
      // Each read returns the shared regex held by IntakeConstants.SeparatorPattern.
      get
      {
        return global::Serialization.IntakeConstants.SeparatorPattern;
      }
    }

    /// <summary>
    /// Linear scan with string.Equals, which is ordinal and treats two nulls as equal. It returns
    /// on the first hit and gives false for an empty list.
    /// </summary>
    internal static bool ContainsValue2<a>(string value, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(value, x))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Same ordinal linear membership test as ContainsValue2.
    /// </summary>
    internal static bool HasValue<a>(string value, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(value, x))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Keeps the rows that ActiveRowSelector accepts, in their original order.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> FilterRows(global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> rows)
    {
      return global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)HostIntake.ActiveRowSelector.Instance, rows);
    }

    /// <summary>
    /// Counts the rows of ctx.Sheet2.Lines2 that pass SourceRoleRowFilter for this source id and
    /// role.
    /// </summary>
    internal static int CountMatchingRows(HostIntake.Ctx ctx, string sourceId, string role)
    {
      return global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.SourceRoleRowFilter(sourceId, role), ctx.Sheet2.Lines2).Length;
    }

    /// <summary>
    /// Ordinal linear membership test for a kind. It gives false on an empty list.
    /// </summary>
    internal static bool ContainsKind<a>(string kind, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(kind, x))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Same ordinal scan as ContainsKind.
    /// </summary>
    internal static bool HasKind<a>(string kind, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(kind, x))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Filters the action rows with ActionNameFilter for the device, then maps each survivor
    /// through ActionRowName. Input order is kept.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<string> DeviceActionNames(global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> actions, string device)
    {
      return global::Microsoft.FSharp.Collections.ListModule.Map<HostIntake.Row, string>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, string>)HostIntake.ActionRowName.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.ActionNameFilter(device), actions));
    }

    /// <summary>
    /// True only when systemRow finds a row whose role is exactly "device" and whose kind is
    /// exactly "double". A missing row gives false.
    /// </summary>
    internal static bool IsDoubleDeviceRole(HostIntake.Ctx ctx, string device)
    {
      global::Microsoft.FSharp.Core.FSharpOption<HostIntake.Row> match = HostIntake.systemRow(ctx, device);
      if ((object)match == null)
      {
        return false;
      }
      HostIntake.Row r = match.Value;
      if (string.Equals(HostIntake.ReadString(r, "role"), "device"))
      {
        return string.Equals(HostIntake.ReadString(r, "kind"), "double");
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Two different keys conflict only when splitKey gives them the same first part. The pair is
    /// then checked as an unordered set, so {a, b} and {b, a} match the same mutexPairs entry. If
    /// the pair is not listed, the shared first part conflicts when it names a double device.
    /// Identical keys never conflict.
    /// </summary>
    internal static bool ConflictsWithMutex(HostIntake.Ctx ctx, global::Microsoft.FSharp.Collections.FSharpSet<global::Microsoft.FSharp.Collections.FSharpSet<string>> mutexPairs, string a, string b)
    {
      global::System.Tuple<string, string> pa = HostIntake.splitKey(a);
      global::System.Tuple<string, string> pb = HostIntake.splitKey(b);
      string fst = pb.Item1;
      string fst_ = pa.Item1;
      if (!string.Equals(a, b))
      {
        if (string.Equals(fst_, fst))
        {
          global::Microsoft.FSharp.Collections.FSharpSet<string> listElement = new global::Microsoft.FSharp.Collections.FSharpSet<string>((global::System.Collections.Generic.IEnumerable<string>)global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(a, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(b, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
          bool ofMaybe = mutexPairs.Contains(listElement);
          if (ofMaybe)
          {
            return true;
          }
          else
          {
            return HostIntake.IsDoubleDeviceRole(ctx, fst_);
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Ordinal linear membership test that stops at the first equal entry.
    /// </summary>
    internal static bool ContainsItem<a>(string value, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(value, x))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Same ordinal scan used for init names.
    /// </summary>
    internal static bool ContainsInit<a>(string init, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(init, x))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A controller with no "works" rows is reported as not satisfied, unlike HasMatchingEvidence,
    /// which passes on an empty list. Otherwise every row must pass ChainSecondaryFilter.
    /// </summary>
    internal static bool AllWorksSatisfied(HostIntake.Ctx ctx, string controller)
    {
      global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> opened = global::Microsoft.FSharp.Collections.ListModule.Filter<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.ControllerSysFilter(controller), HostIntake.facts(ctx.Sheet2, "works"));
      if ((object)opened.TailOrNull == null)
      {
        return false;
      }
      return global::Microsoft.FSharp.Collections.ListModule.ForAll<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)HostIntake.ChainSecondaryFilter.Instance, opened);
    }

    /// <summary>
    /// Same ordinal membership test as ContainsInit. It gives false for an empty list.
    /// </summary>
    internal static bool HasInit<a>(string init, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
      foreach (string x in xs1)
      {
        if (string.Equals(init, x))
        {
          return true;
        }
      }
      return false;
    }
  }
}
