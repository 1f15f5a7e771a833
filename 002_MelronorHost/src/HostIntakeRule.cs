/*
 * Validates an intake sheet and assembles everything reported about it. `check` drives the run: it
 * builds the sheet model and runs schema findings first. If any of those block, it returns early
 * with no detail. Otherwise it runs the deeper checks through two collector callbacks that append
 * to one shared finding list, then maps severities and sorts the result. It also builds the
 * read-back and conversion card as options. The remaining helpers serve this path or the host's
 * text handling: list membership, audit ordering, splitting `//` comments out of lines, one-line
 * text and marker canonicalisation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
namespace Melronor.Host
{
  public static partial class HostIntake
  {
    /// <summary>
    /// Walks the F# list node by node; the empty list is the node whose TailOrNull is null, so
    /// every element is visited and an empty list yields false. Matching is exact string equality
    /// on the head.
    /// </summary>
    internal static bool ContainsName2<T>(string n, T e, FSharpList<string> xs1)
    {
      for (FSharpList<string> xs = xs1; xs.TailOrNull != null; xs = xs.TailOrNull)
      {
        if (string.Equals(n, xs.HeadOrDefault))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Same node walk as ContainsName2: true as soon as a head equals value exactly, false for an
    /// empty list.
    /// </summary>
    internal static bool ContainsValue3<T>(string value, T e, FSharpList<string> xs1)
    {
      for (FSharpList<string> xs = xs1; xs.TailOrNull != null; xs = xs.TailOrNull)
      {
        if (string.Equals(value, xs.HeadOrDefault))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Scans for the fixed R-RETURN-AT-BAR-END code with the same node walk; the first argument
    /// plays no part in the match.
    /// </summary>
    internal static bool ContainsResetMarker<T>(T e, FSharpList<string> xs1)
    {
      for (FSharpList<string> xs = xs1; xs.TailOrNull != null; xs = xs.TailOrNull)
      {
        if (string.Equals("R-RETURN-AT-BAR-END", xs.HeadOrDefault))
          return true;
      }
      return false;
    }

    /// <summary>
    /// A row counts as timed either by its own "time" value or by a source entry recorded for it.
    /// For an entity key "pump1", the second test looks for "pump1.time" in ctx.SourceIds.
    /// </summary>
    internal static bool HasTimeSetting(global::Melronor.Host.HostIntake.Ctx ctx, global::Melronor.Host.HostIntake.Row row)
    {
      if (global::Melronor.Host.HostIntake.optString(row.jsonObj, "time") != null)
        return true;
      // Reached only when optString returned null, which is F# None, so the row carries no "time"
      // string.
      return ctx.SourceIds.Contains(global::Melronor.Host.HostIntake.entityKey(row) + ".time");
    }

    /// <summary>
    /// Collects feature codes from the sheet's facts into a set, then keeps the conversionRules
    /// entries that NeededNameFilter accepts for that set. The HashSet removes duplicate codes. The
    /// output order follows conversionRules, not the order in which codes were added.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<string> conversionCard(global::Melronor.Host.HostIntake.Ctx ctx)
    {
      Sheet sheet = ctx.Sheet2;
      FSharpList<Row> fSharpList1 = facts(sheet, "systems");
      // Both role lists are filtered from the same "systems" rows; only controller rows contribute
      // names used by the per-controller loop below.
      FSharpList<Row> list1 = ListModule.Filter<Row>(DeviceRoleFilter2.Instance, fSharpList1);
      FSharpList<Row> source1 = ListModule.Filter<Row>(ControllerRoleFilter2.Instance, fSharpList1);
      FSharpList<string> list2 = ListModule.Map<Row, string>(NameFieldReader.Instance, source1);
      FSharpList<Row> list3 = facts(sheet, "works");
      HashSet<string> stringSet = new HashSet<string>();
      foreach (Row row in list1)
      {
        string kind = ReadString(row, "kind");
        if (string.Equals(kind, "double"))
          stringSet.Add("CV-S1");
        else if (string.Equals(kind, "single"))
          stringSet.Add("CV-S2");
        else if (string.Equals(kind, "multi"))
          stringSet.Add("CV-S3");
      }
      // A non-null tail means at least one controller name, so CV-C1 marks any controller; CV-AA
      // needs two or more.
      if (list2.TailOrNull != null)
        stringSet.Add("CV-C1");
      if (list2.Length > 1)
        stringSet.Add("CV-AA");
      foreach (Row row in list3)
      {
        // A work whose callsOf list is empty gets CV-W1, any other gets CV-W2; both codes can
        // appear across different works.
        if (callsOf(row).TailOrNull == null)
          stringSet.Add("CV-W1");
        else
          stringSet.Add("CV-W2");
        if (optBool(row.jsonObj, "manual"))
          stringSet.Add("CV-A2");
      }
      foreach (string name in list2)
      {
        // For each controller name: its first "cycle" row, the works ManualAwareControllerFilter
        // keeps for it, and its "order" rows. CV-O1 is added only when there is no cycle row and
        // some order row passes SeqKindFilter.
        FSharpOption<Row> fSharpOption = ListModule.TryFind<Row>(new ControllerRowFilter2(name), facts(sheet, "cycle"));
        FSharpList<Row> list8 = ListModule.Filter<Row>(new ManualAwareControllerFilter(name), list3);
        FSharpList<Row> source2 = ListModule.Filter<Row>(new ControllerSysFilter(name), facts(sheet, "order"));
        // CV-O2 is checked before the cycle row, so it applies whether or not the controller has
        // one.
        if (ListModule.Exists<Row>(NonSeqKindFilter.Instance, source2))
          stringSet.Add("CV-O2");
        if (fSharpOption != null)
        {
          string mode = ReadString(fSharpOption.Value, "mode");
          if (string.Equals(mode, "per_command"))
          {
            FSharpList<string> source3 = ListModule.Map<Row, string>(ItemNameReader.Instance, list8);
            // Takes the from/to names of this controller's order rows and keeps those that are
            // also work names; this set is what NotLinkedFilter and the CY-6 check test against.
            FSharpList<string> fSharpList2 = ListModule.Filter<string>(new NameInListFilter(source3), ListModule.Collect<Row, string>(FromToListSelector.Instance, source2));
            FSharpSet<string> fSharpSet = new FSharpSet<string>((IEnumerable<string>) fSharpList2);
            // A chain from linearChain picks a code from its length: 3 or more gives CY-1, exactly
            // 2 gives CY-2, 0 or 1 gives CY-3. Only without a chain are the works checked.
            FSharpOption<FSharpList<string>> fSharpOption2 = linearChain(sheet, name);
            if (fSharpOption2 != null)
            {
              string key;
              if (fSharpOption2.Value.Length >= 3)
                key = "CY-1";
              else if (fSharpOption2.Value.Length == 2)
                key = "CY-2";
              else
                key = "CY-3";
              stringSet.Add(key);
            }
            else if (source3.TailOrNull != null)
            {
              if (!fSharpSet.IsEmpty)
                stringSet.Add("CY-6");
              if (ListModule.Exists<string>(new NotLinkedFilter(fSharpSet), source3))
                stringSet.Add("CY-3");
            }
            // Runs for every per_command controller, chain or not, so CY-3 can be added here even
            // after CY-1 or CY-2.
            if (ListModule.Exists<Row>(new ObservedCommandFilter(name, source3), facts(sheet, "apis")))
              stringSet.Add("CY-3");
          }
          else if (string.Equals(mode, "auto"))
            stringSet.Add("CY-4");
          else
            stringSet.Add("CY-5");
          // Checked for every controller that has a cycle row, whatever its mode; a mode other
          // than per_command or auto falls to CY-5.
          if (ListModule.Exists<Row>(OrJoinKindFilter.Instance, source2))
            stringSet.Add("CY-6");
        }
        else if (ListModule.Exists<Row>(SeqKindFilter.Instance, source2))
          stringSet.Add("CV-O1");
      }
      // Each double-kind device is turned into a set by ActionSetSelector; CV-M1 is added when
      // some mutex row passes NotInDoublePairsFilter against those sets.
      FSharpList<FSharpSet<string>> fSharpList3 = ListModule.Map<Row, FSharpSet<string>>(new ActionSetSelector(sheet), ListModule.Filter<Row>(DoubleKindFilter.Instance, list1));
      if (ListModule.Exists<Row>(new NotInDoublePairsFilter(fSharpList3), facts(sheet, "mutex")))
        stringSet.Add("CV-M1");
      foreach (Row row in facts(sheet, "guards"))
      {
        // Only a slot of exactly "skip" gives CV-G2; any other slot value gives CV-G1.
        string key = !string.Equals(ReadString(row, "slot"), "skip") ? "CV-G1" : "CV-G2";
        stringSet.Add(key);
      }
      foreach (Row row in facts(sheet, "signals"))
      {
        string kind = ReadString(row, "kind");
        if (string.Equals(kind, "variable"))
          stringSet.Add("CV-V1");
        else if (string.Equals(kind, "sensor"))
        {
          // A sensor with an "addr" string gives CV-V2, one without gives CV-V3; signal kinds
          // other than variable, sensor and lamp all give CV-V5.
          string key = optString(row.jsonObj, "addr") == null ? "CV-V3" : "CV-V2";
          stringSet.Add(key);
        }
        else if (string.Equals(kind, "lamp"))
          stringSet.Add("CV-V4");
        else
          stringSet.Add("CV-V5");
      }
      foreach (Row row in facts(sheet, "io"))
      {
        string key = optString(row.jsonObj, "addr") == null ? "CV-I2" : "CV-I1";
        stringSet.Add(key);
      }
      // Combines the keys KeyOptionSelector picks from all facts with the rule field of every
      // assumption, so the reset marker is found in either source.
      FSharpList<string> list9 = Microsoft.FSharp.Core.Operators.op_Append<string>(ListModule.Choose<Row, string>(KeyOptionSelector.Instance, allFacts(sheet)), ListModule.Map<Row, string>(RuleFieldReader.Instance, sheet.Assumptions3));
      if (ContainsResetMarker<string>("R-RETURN-AT-BAR-END", list9))
        stringSet.Add("TL-3");
      if (ListModule.Exists<Row>(new ContextRowFilter(ctx), Microsoft.FSharp.Core.Operators.op_Append<Row>(facts(sheet, "actions"), list3)))
        stringSet.Add("TL-1");
      if (ListModule.Exists<Row>(ObservedCommandNotFilter.Instance, facts(sheet, "apis")))
        stringSet.Add("CV-A1");
      if (facts(sheet, "products").TailOrNull != null)
        stringSet.Add("CV-P1");
      if (facts(sheet, "zones").TailOrNull != null)
        stringSet.Add("CV-Z1");
      // Each kept (name, text) pair is turned into one output line by SpaceJoinConcatenator.
      return ListModule.Map<Tuple<string, string>, string>(SpaceJoinConcatenator.Instance, ListModule.Filter<Tuple<string, string>>(new NeededNameFilter(stringSet), conversionRules));
    }

    /// <summary>
    /// The order is fixed by the data flow. valueFindings produces the dictionary that
    /// coverageFindings consumes, and its context is then shared with the consistency and timeline
    /// passes. Findings from all four steps go through add or addOn rather than being returned.
    /// </summary>
    internal static global::System.Tuple<global::Melronor.Host.HostIntake.Ctx, global::Melronor.Host.HostIntake.Coverage> deeperChecks(global::Melronor.Host.HostIntake.IntakeRules r, global::Melronor.Host.HostIntake.Sheet model, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<FSharpOption<string>, Microsoft.FSharp.Core.Unit>>>> add, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<FSharpOption<string>, Microsoft.FSharp.Core.Unit>>>>> addOn)
    {
      global::Melronor.Host.HostIntake.Ctx ctx = global::Melronor.Host.HostIntake.context(r, model);
      // Keyed by (string, int) pairs, each holding (string, bool, string) entries; only
      // coverageFindings reads it.
      System.Collections.Generic.Dictionary<System.Tuple<string, int>, System.Collections.Generic.List<System.Tuple<string, bool, string>>> dictionary = global::Melronor.Host.HostIntake.valueFindings(ctx, add);
      global::Melronor.Host.HostIntake.Coverage coverage = global::Melronor.Host.HostIntake.coverageFindings(ctx, dictionary, add);
      global::Melronor.Host.HostIntake.consistencyFindings(ctx, add);
      global::Melronor.Host.HostIntake.timelineFindings(ctx, add, addOn);
      return new System.Tuple<Melronor.Host.HostIntake.Ctx, Melronor.Host.HostIntake.Coverage>(ctx, coverage);
    }

    /// <summary>
    /// Returns the first non-None result WildcardCodeMapper gives over r.partialSheetSeverity in
    /// list order, or None when no entry maps.
    /// </summary>
    internal static FSharpOption<string> LookupRuleMessage(global::Melronor.Host.HostIntake.IntakeRules r, string code)
    {
      return global::Microsoft.FSharp.Collections.ListModule.TryPick<global::System.Tuple<string, string>, string>(new global::Melronor.Host.HostIntake.WildcardCodeMapper(code), r.partialSheetSeverity);
    }

    /// <summary>
    /// withSource suppresses both the read-back and the conversion card, and an error finding also
    /// suppresses the card. The schema-blocked path returns findings only, with all three detail
    /// fields as None.
    /// </summary>
    public static global::Melronor.Host.HostIntake.CheckResult check(global::Melronor.Host.HostIntake.IntakeRules r, global::Melronor.Host.HostIntake.SheetInput input, bool withSource)
    {
      global::Melronor.Host.HostIntake.Sheet sheet = global::Melronor.Host.HostIntake.modelOf(input.sheet2, input.asStringFlag);
      global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostIntake.Finding> fSharpList1 = global::Melronor.Host.HostIntake.schemaFindings(r, sheet.Node2);
      // Any schema finding that SchemaOrUnknownRuleMatcher accepts stops the run here, so no
      // deeper check, semantic finding or severity mapping happens for that sheet.
      if (global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Host.HostIntake.Finding>(global::Melronor.Host.HostIntake.SchemaOrUnknownRuleMatcher.Instance, fSharpList1))
      {
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostIntake.Finding> fSharpList2;
        // When asStringFlag is set, an S109 finding is added with a hint string as its suggestion.
        if (input.asStringFlag)
          fSharpList2 = Microsoft.FSharp.Collections.FSharpList<Melronor.Host.HostIntake.Finding>.Cons(global::Melronor.Host.HostIntake.finding(r, "S109", "", "관찰표가 JSON 문자열로 왔다(받아들였다)", Microsoft.FSharp.Core.FSharpOption<string>.Some("intakeSheet 에 객체를 그대로 보낸다")), Microsoft.FSharp.Collections.FSharpList<Melronor.Host.HostIntake.Finding>.Empty);
        else
          fSharpList2 = Microsoft.FSharp.Collections.FSharpList<Melronor.Host.HostIntake.Finding>.Empty;
        return new global::Melronor.Host.HostIntake.CheckResult(sheet, global::Melronor.Host.HostIntake.sortFindings(global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Host.HostIntake.Finding>(fSharpList1, fSharpList2)), new global::Melronor.Host.HostIntake.SheetDetail(null, null, null));
      }
      else
      {
        System.Collections.Generic.List<global::Melronor.Host.HostIntake.Finding> findingList = new System.Collections.Generic.List<global::Melronor.Host.HostIntake.Finding>();
        // Both collectors close over the same findingList, so findings from every deeper check end
        // up in one list in the order they were added.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<FSharpOption<string>, Microsoft.FSharp.Core.Unit>>>> add = new global::Melronor.Host.HostIntake.FindingCollector(r, findingList);
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<FSharpOption<string>, Microsoft.FSharp.Core.Unit>>>>> addOn = new global::Melronor.Host.HostIntake.RuleOverrideCollector(r, findingList);
        global::System.Tuple<global::Melronor.Host.HostIntake.Ctx, global::Melronor.Host.HostIntake.Coverage> tuple = global::Melronor.Host.HostIntake.deeperChecks(r, sheet, add, addOn);
        global::Melronor.Host.HostIntake.Ctx item1 = tuple.Item1;
        global::Melronor.Host.HostIntake.Coverage coverage = tuple.Item2;
        bool flag = global::Melronor.Host.HostIntake.optBool(sheet.Node2, "partial");
        // SeqModule.Map is lazy, so SeverityOverrideMapper runs when ToList enumerates findingList
        // below, after deeperChecks has filled it. It also receives the sheet's "partial" flag.
        System.Collections.Generic.IEnumerable<global::Melronor.Host.HostIntake.Finding> source = global::Microsoft.FSharp.Collections.SeqModule.Map<global::Melronor.Host.HostIntake.Finding, global::Melronor.Host.HostIntake.Finding>(new global::Melronor.Host.HostIntake.SeverityOverrideMapper(r, flag), findingList);
        // Schema, semantic and collected findings are joined and then sorted, so the final order
        // comes from sortFindings, not from the order of the checks.
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostIntake.Finding> fSharpList3 = global::Melronor.Host.HostIntake.sortFindings(global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Host.HostIntake.Finding>(fSharpList1, global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Host.HostIntake.Finding>(global::Melronor.Host.HostIntake.semanticFindings(r, sheet, withSource), global::Microsoft.FSharp.Collections.SeqModule.ToList<global::Melronor.Host.HostIntake.Finding>(source))));
        bool hasErrors = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Host.HostIntake.Finding>(global::Melronor.Host.HostIntake.ErrorSchemaFindingFilter.Instance, fSharpList3);
        global::Melronor.Host.HostIntake.Sheet sheet1 = sheet;
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostIntake.Finding> fSharpList4 = fSharpList3;
        Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostIntake.Coverage> some = global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostIntake.Coverage>.Some(coverage);
        Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> fSharpOption1;
        // A null FSharpOption is None; readBackLines is only computed when withSource is false.
        if (withSource)
          fSharpOption1 = null;
        else
          fSharpOption1 = Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(global::Melronor.Host.HostIntake.readBackLines(item1));
        Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> fSharpOption2;
        // hasErrors comes from the sorted full list, so an error from any stage, schema included,
        // withholds the conversion card.
        if (withSource || hasErrors)
          fSharpOption2 = null;
        else
          fSharpOption2 = Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(global::Melronor.Host.HostIntake.conversionCard(item1));
        return new global::Melronor.Host.HostIntake.CheckResult(sheet1, fSharpList4, new global::Melronor.Host.HostIntake.SheetDetail(some, fSharpOption1, fSharpOption2));
      }
    }

    /// <summary>
    /// Orders audit results lexicographically by RealizedCount, then AssumedMarkedCount,
    /// UnmarkedCount and NotInSheetCount, returning -1, 0 or 1. For RealizedCount 3 against 5 the
    /// result is 0 - 1 = -1. When they tie, the next count decides.
    /// </summary>
    internal static int CompareAuditResults(global::Melronor.Host.HostIntake.AuditResult @this, global::Melronor.Host.HostIntake.AuditResult obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num;
      int nums = @this.RealizedCount;
      int nums1 = obj.RealizedCount;
      // (a > b) - (a < b) gives the sign without subtracting the counts, so large values cannot
      // overflow.
      num = (nums > nums1 ? 1 : 0) - (nums < nums1 ? 1 : 0);
      if (num < 0)
        return num;
      else if (num > 0)
        return num;
      else
      {
        nums1 = @this.AssumedMarkedCount;
        int num1 = obj.AssumedMarkedCount;
        nums = (nums1 > num1 ? 1 : 0) - (nums1 < num1 ? 1 : 0);
        if (nums < 0)
          return nums;
        else if (nums > 0)
          return nums;
        else
        {
          num1 = @this.UnmarkedCount;
          int num2 = obj.UnmarkedCount;
          nums1 = (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
          if (nums1 < 0)
            return nums1;
          else if (nums1 > 0)
            return nums1;
          else
          {
            num2 = @this.NotInSheetCount;
            int num3 = obj.NotInSheetCount;
            num1 = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
            return num1;
          }
        }
      }
    }

    /// <summary>
    /// Same four-count lexicographic order and -1/0/1 results as CompareAuditResults.
    /// </summary>
    internal static int CompareAuditResultsFast(global::Melronor.Host.HostIntake.AuditResult @this, global::Melronor.Host.HostIntake.AuditResult objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num1;
      int num2 = @this.RealizedCount;
      int num4 = objTemp.RealizedCount;
      num1 = (num2 > num4 ? 1 : 0) - (num2 < num4 ? 1 : 0);
      if (num1 < 0)
        return num1;
      else if (num1 > 0)
        return num1;
      else
      {
        num4 = @this.AssumedMarkedCount;
        int num3 = objTemp.AssumedMarkedCount;
        num2 = (num4 > num3 ? 1 : 0) - (num4 < num3 ? 1 : 0);
        if (num2 < 0)
          return num2;
        else if (num2 > 0)
          return num2;
        else
        {
          num3 = @this.UnmarkedCount;
          int num5 = objTemp.UnmarkedCount;
          num4 = (num3 > num5 ? 1 : 0) - (num3 < num5 ? 1 : 0);
          if (num4 < 0)
            return num4;
          else if (num4 > 0)
            return num4;
          else
          {
            num5 = @this.NotInSheetCount;
            int num6 = objTemp.NotInSheetCount;
            num3 = (num5 > num6 ? 1 : 0) - (num5 < num6 ? 1 : 0);
            return num3;
          }
        }
      }
    }

    /// <summary>
    /// Splits a line at the first "//" that is outside a double-quoted string. It returns the text
    /// before it and Some of the text after it, or the whole line and None. For a = "x//y" // note
    /// the result is (a = "x//y" , Some " note").
    /// </summary>
    public static global::System.Tuple<string, FSharpOption<string>> splitLineComment(string line)
    {
      bool flag1 = false;
      bool flag2 = false;
      int num = -1;
      for (int index = 0; index < line.Length && num < 0; ++index)
      {
        char ch = line[index];
        // flag1 tracks being inside quotes and flag2 marks that the previous character was a
        // backslash. An escaped quote such as \" does not end the string. An unclosed quote hides
        // any later "//".
        if (flag1)
        {
          if (flag2)
            flag2 = false;
          else if (ch == '\\')
            flag2 = true;
          else if (ch == '"')
            flag1 = false;
        }
        else if (ch == '"')
          flag1 = true;
        else if (ch == '/' && index + 1 < line.Length && line[index + 1] == '/')
          num = index;
      }
      // The "//" itself is dropped from both parts; the trailing space before it stays in the code
      // part.
      return num < 0 ? new System.Tuple<string, FSharpOption<string>>(line, null) : new System.Tuple<string, FSharpOption<string>>(line.Substring(0, num), Microsoft.FSharp.Core.FSharpOption<string>.Some(line.Substring(num + 2)));
    }

    /// <summary>
    /// Takes the text nfc returns for value, keeps only runes IsVisibleRune accepts and
    /// concatenates them, so surrogate pairs stay whole.
    /// </summary>
    internal static string oneLine(string value)
    {
      return Microsoft.FSharp.Core.StringModule.Concat("", Microsoft.FSharp.Collections.SeqModule.Map<global::System.Text.Rune, string>(global::Melronor.Host.HostIntake.RuneToText.Instance, Microsoft.FSharp.Collections.SeqModule.Filter<global::System.Text.Rune>(global::Melronor.Host.HostIntake.IsVisibleRune.Instance, (System.Collections.Generic.IEnumerable<global::System.Text.Rune>) global::Melronor.Host.HostIntake.nfc(value).EnumerateRunes())));
    }

    /// <summary>
    /// Tries two forms and returns None when neither matches. First: a configured prefix, bracketed
    /// text in ASCII or full-width parentheses, an optional ASCII or full-width colon and the rest,
    /// rebuilt as "prefix: inner — rest". For prefix TBD, "TBD(valve) : check later" becomes "TBD:
    /// valve — check later". Second: text before the 추정 keyword and a colon.
    /// </summary>
    public static global::Microsoft.FSharp.Core.FSharpOption<string> canonicalMarker(global::Melronor.Host.HostIntake.IntakeRules r, string body)
    {
      // Each prefix passes through EscapeRegex before joining with "|", so regex characters in a
      // prefix are matched as literals; the regex is rebuilt on every call.
      string stringTemp1 = string.Join("|", (System.Collections.Generic.IEnumerable<string>) global::Microsoft.FSharp.Collections.ListModule.Map<string, string>(global::Melronor.Host.HostIntake.EscapeRegex.Instance, r.markerPrefixes));
      Regex regex = new Regex("^\\s*(" + stringTemp1 + ")\\s*[(（]([^)）]*)[)）]\\s*[:：]?\\s*(.*)$", RegexOptions.CultureInvariant);
      string input = body;
      Match match;
      match = regex.Match(input);
      if (match.Success)
      {
        string stringTemp2 = match.Groups[2].Value.Trim();
        string stringTemp3 = match.Groups[3].Value.Trim();
        Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> fSharpFunc2 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>("%s: %s%s"));
        global::Melronor.Host.HostIntake.StringFuncBinding3 binding = new global::Melronor.Host.HostIntake.StringFuncBinding3(fSharpFunc2);
        string stringTemp4 = match.Groups[1].Value;
        string stringTemp5 = stringTemp2;
        string stringTemp6;
        // An empty trailing part leaves no " — " suffix, so "TBD(valve)" becomes "TBD: valve".
        if (string.Equals(stringTemp3, ""))
          stringTemp6 = "";
        else
          stringTemp6 = " — " + stringTemp3;
        return Microsoft.FSharp.Core.FSharpOption<string>.Some(Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>(binding, stringTemp4, stringTemp5, stringTemp6));
      }
      // The lazy first group stops at the first 추정 that is followed by optional spaces and a
      // colon; everything after the colon is the second group.
      match = new Regex("^(.*?)추정\\s*[:：]\\s*(.*)$", RegexOptions.CultureInvariant).Match(input);
      // Text starting directly with the keyword, such as "추정: 3s", has an empty first group and
      // yields None.
      if (match.Success && !string.Equals(match.Groups[1].Value.Trim(), ""))
      {
        // Trailing separators are stripped after trimming, so "valve A / 추정: 3s" gives "추정: 3s —
        // valve A". If the prefix holds only separators, as in "/ 추정: 3s", it passes the non-empty
        // check but strips to "", giving just "추정: 3s".
        string stringTemp7 = match.Groups[1].Value.Trim().TrimEnd('/', ',', ';', '·', '-', '—', ' ');
        string stringTemp8 = match.Groups[2].Value.Trim();
        Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> fSharpFunc3 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("추정: %s%s"));
        global::Melronor.Host.HostIntake.StringFuncBinding5 binding5 = new global::Melronor.Host.HostIntake.StringFuncBinding5(fSharpFunc3);
        string stringTemp9 = stringTemp8;
        string stringTemp10;
        if (string.Equals(stringTemp7, ""))
          stringTemp10 = "";
        else
          stringTemp10 = " — " + stringTemp7;
        FSharpFunc<string, string> fSharpFunc4 = binding5.Invoke(stringTemp9);
        string input1 = stringTemp10;
        return FSharpOption<string>.Some(fSharpFunc4.Invoke(input1));
      }
      else
        return null;
    }

    /// <summary>
    /// Reads IntakeConstants.FlowOperators on each access; no copy is kept here.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpSet<string> edgeOperators => global::Serialization.IntakeConstants.FlowOperators;

    /// <summary>
    /// True only for CausalOp tags 2, 3 and 4; every other tag is false.
    /// </summary>
    internal static bool isResetOp(global::Melronor.Core.CausalOp op)
    {
      switch (op.Tag)
      {
        case 2:
        case 3:
        case 4:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// False only for tag 2, so tags 3 and 4 count as reset operations that still start a target.
    /// </summary>
    internal static bool startsTarget(global::Melronor.Core.CausalOp op)
    {
      return op.Tag != 2;
    }
  }
}
