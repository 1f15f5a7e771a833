/*
 * Checks the intakeSheet argument and builds the structured JSON rejections returned to callers,
 * and adds ordering, equality and hashing helpers for Token and TimeAxis values plus a few small
 * text helpers. readSheet takes either a JSON object or a string. A string matching the rules'
 * placeholder pattern is rejected with its own code, and any other string is parsed as JSON. Any
 * object, given directly or parsed, goes through ValidateSheetObject, which checks the schema id
 * and then the byte and row limits in IntakeRules. Every rejection is built by rejection, so each
 * carries runtimeExecution "NOT_RUN". The comparison helpers compare one field after another and
 * return at the first nonzero result.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostIntake
  {
    /// <summary>
    /// Builds one rejection object with keys inserted in the order code, message, argument,
    /// optional path, fixHint, runtimeExecution, so serialized rejections keep that key order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]{ 1, 1, 1, 1, 1 })]
    internal static JsonObject rejection(string code, string message, string argument, FSharpOption<string> path, string fixHint)
    {
      JsonObject jsonObject = new JsonObject();
      jsonObject["code"] = System.Text.Json.Nodes.JsonValue.Create(code, default);
      jsonObject["message"] = System.Text.Json.Nodes.JsonValue.Create(message, default);
      jsonObject["argument"] = System.Text.Json.Nodes.JsonValue.Create(argument, default);
      // An F# None option is a null reference, so a None path leaves the "path" key out entirely
      // rather than writing a JSON null.
      if (((object)path) != null)
      {
        FSharpOption<string> optionVar = path;
        string someVar = optionVar.Value;
        jsonObject["path"] = System.Text.Json.Nodes.JsonValue.Create(someVar, default);
      }
      jsonObject["fixHint"] = System.Text.Json.Nodes.JsonValue.Create(fixHint, default);
      // Fixed for every rejection built here, so a caller can always read from the result that
      // nothing was executed.
      jsonObject["runtimeExecution"] = System.Text.Json.Nodes.JsonValue.Create("NOT_RUN", default);
      return jsonObject;
    }

    /// <summary>
    /// Shared by three cases: a missing or wrong schema, input that is neither an object nor a
    /// string, and a string that does not parse to a JSON object. It carries no path.
    /// </summary>
    internal static JsonObject invalidSheet()
    {
      return rejection(
        "HOST-E422_INVALID_INTAKE_SHEET",
        "intakeSheet must be a JSON object with schema 'melronor-intake/1' (docs_read contracts/intake.schema.json).",
        "intakeSheet",
        null,
        "Send the observation sheet as a JSON object whose schema is 'melronor-intake/1'.");
    }

    /// <summary>
    /// Counts the elements of an array-valued entry. Any other value, including null, counts as 0;
    /// for example "rows": [1,2,3] gives 3 and "rows": "x" gives 0.
    /// </summary>
    internal static int ArrayCount(KeyValuePair<string,JsonNode> kv)
    {
      JsonNode node = kv.Value;
      JsonArray jsonArray = node as JsonArray;
      if (jsonArray != null)
      {
        JsonArray jsonArrayVar = jsonArray;
        return jsonArrayVar.Count;
      }
      return 0;
    }

    /// <summary>
    /// The schema must equal "melronor-intake/1" exactly under an ordinal comparison before any
    /// size check runs. asString is passed into SheetInput unchanged and records whether the sheet
    /// arrived as a JSON string rather than an object.
    /// </summary>
    internal static FSharpResult<SheetInput,JsonObject> ValidateSheetObject(IntakeRules r, JsonObject sheet, bool asString)
    {
      // A missing schema key passes null to stringOf. Only a Some value that matches the schema id
      // continues to the limit checks.
      FSharpOption<string> optionVar = stringOf(sheet.ContainsKey("schema") ? sheet["schema"] : null);
      if (((object)optionVar) != null)
      {
        FSharpOption<string> optionVar2 = optionVar;
        if (string.Equals(optionVar2.Value, "melronor-intake/1"))
        {
          JsonNode node = sheet;
          // Size is the UTF-8 byte count of the re-serialized sheet, not of the caller's raw text,
          // and both limits are inclusive. With sheetBytes 65536 and sheetRows 500, a sheet of
          // exactly 65536 bytes and 500 rows passes; 65537 bytes or 501 rows fails.
          if (Encoding.UTF8.GetByteCount(serialize(node)) <= r.sheetBytes && rowCount(sheet) <= r.sheetRows)
            return FSharpResult<SheetInput,JsonObject>.NewOk(new SheetInput(sheet, asString));
          string code = "HOST-E413_INTAKE_SHEET_TOO_LARGE";
          // Curried format taking sheetBytes first and sheetRows second. With 65536 and 500 the
          // message begins "intakeSheet exceeds 65536 UTF-8 bytes or 500 rows".
          FSharpFunc<int,FSharpFunc<int,string>> formatter =
            PrintfModule
            .PrintFormatToStringThen<FSharpFunc<int,FSharpFunc<int,string>>>(
              new PrintfFormat<FSharpFunc<int,FSharpFunc<int,string>>,Unit,string,string,Tuple<int,int>>(
                "intakeSheet exceeds %d UTF-8 bytes or %d rows; send partial:true sheets per source and merge them before the source check."));
          string arg = FSharpFunc<int,int>.InvokeFast<string>(formatter, r.sheetBytes, r.sheetRows);
          return
            FSharpResult<SheetInput,JsonObject>.NewError(
              rejection(
                code,
                arg,
                "intakeSheet",
                null,
                "Split the sheet per source with partial:true, then send the merged sheet within the limits."));
        }
      }
      // Reached when the schema is missing, not a string, or a different string.
      return FSharpResult<SheetInput,JsonObject>.NewError(invalidSheet());
    }

    /// <summary>
    /// Takes the raw intakeSheet node. An object is validated with asString false. A string is
    /// trimmed and then either rejected as a placeholder or parsed, and a parsed object is
    /// validated with asString true. Every other node kind ends in the invalid-sheet rejection.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]{ 1, 1 })]
    public static FSharpResult<SheetInput,JsonObject> readSheet(IntakeRules r, JsonNode node)
    {
      JsonObject jsonObject = node as JsonObject;
      if (jsonObject != null)
      {
        JsonObject jsonObjectVar = jsonObject;
        JsonObject sheet = jsonObjectVar;
        return ValidateSheetObject(r, sheet, false);
      }
      FSharpOption<string> optionVar = stringOf(node);
      if (((object)optionVar) != null)
      {
        FSharpOption<string> optionVar2 = optionVar;
        string trimmed = optionVar2.Value.Trim();
        // The placeholder test runs on the trimmed text before parsing, so a copied placeholder
        // gets its own message instead of the generic invalid-sheet rejection.
        if (r.sheetPlaceholder.IsMatch(trimmed))
        {
          // echo's result for the trimmed text is placed inside the message, so the caller sees
          // what it sent.
          string produced = echo(r, trimmed);
          return FSharpResult<SheetInput,JsonObject>.NewError(rejection("HOST-E422_INTAKE_SHEET_PLACEHOLDER", PrintfModule.PrintFormatToStringThen<FSharpFunc<string,string>>(new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>("intakeSheet is the placeholder '%s' copied from nextCalls, not a sheet. Send the whole sheet object you sent before (관찰표 객체 전체를 다시 보낸다). Nothing was checked.")).Invoke(produced), "intakeSheet", null, "Replace the placeholder with the complete observation sheet object."));
        }
        JsonNode parsed;
        // Any parse exception is swallowed and treated as "not an object", so malformed JSON gets
        // the same invalidSheet rejection as a wrong schema.
        try {
          parsed = JsonNode.Parse(trimmed, default(JsonNodeOptions?), default(JsonDocumentOptions));
        }
        catch (Exception) {
          parsed = null;
        }
        JsonNode node2 = parsed;
        // A string that parses to an array, number or other non-object also falls through to the
        // invalid-sheet rejection.
        JsonObject jsonObject2 = node2 as JsonObject;
        if (jsonObject2 != null)
        {
          JsonObject jsonObjectVar2 = jsonObject2;
          JsonObject sheet = jsonObjectVar2;
          return ValidateSheetObject(r, sheet, true);
        }
        return FSharpResult<SheetInput,JsonObject>.NewError(invalidSheet());
      }
      return FSharpResult<SheetInput,JsonObject>.NewError(invalidSheet());
    }

    /// <summary>
    /// The unit argument only makes this a function call; each call returns a new rejection object
    /// for the intake argument, with no path.
    /// </summary>
    internal static JsonObject InvalidIntake(Unit unitVar0)
    {
      return rejection(
        "HOST-E422_INVALID_INTAKE",
        "intake must be a kind string or an array of 1..4 kind strings.",
        "intake",
        null,
        "Send intake as one kind string or an array of 1..4 kind strings, for example [\"timing\"].");
    }

    /// <summary>
    /// Walks an F# list iteratively instead of recursively, so long lists add no stack depth. A
    /// node whose TailOrNull is null is the empty end of the list. Returns true at the first
    /// ordinal match: canonical "timing" with ["rate"; "timing"] is true on the second node, and an
    /// empty list gives false.
    /// </summary>
    internal static bool ListContains<a>(string canonical, a e, FSharpList<string> xs1)
    {
      while (true) {
        if ((xs1).TailOrNull != null)
        {
          FSharpList<string> unitVar = xs1;
          FSharpList<string> xs1Temp = (unitVar).TailOrNull;
          string head = (unitVar).HeadOrDefault;
          if (string.Equals(canonical, head))
            return true;
          string clo1Temp = canonical;
          a clo2Temp = e;
          xs1 = xs1Temp;
          e = clo2Temp;
          canonical = clo1Temp;
        } else {
          break;
        }
      }
      return false;
    }

    /// <summary>
    /// Exposes the shared IntakeConstants.HeaderPattern under the name this module uses.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Regex v1Header {
      get {
        return global::Serialization.IntakeConstants.HeaderPattern;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Regex maskComments {
      get {
        return global::Serialization.IntakeConstants.CommentOrStringPattern;
      }
    }

    /// <summary>
    /// Only a positive n is returned as it is; zero or a negative n falls through to comparing
    /// Value3 and Unit2 ordinally, then Start3 and End3 numerically.
    /// </summary>
    internal static int CompareTokensWithOrder(Token @this, Token obj, int n, Unit unitVar)
    {
      if (n > 0)
        return n;
      int res;
      IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      res = string.CompareOrdinal(@this.Value3, obj.Value3);
      if (res < 0)
        return res;
      else if (res > 0)
        return res;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int i1002 = string.CompareOrdinal(@this.Unit2, obj.Unit2);
      if (i1002 < 0)
        return i1002;
      else if (i1002 > 0)
        return i1002;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int i1003;
      int i1004 = @this.Start3;
      int i1005 = obj.Start3;
      // Gives -1, 0 or 1 from two comparisons instead of a subtraction, so extreme values cannot
      // overflow. For example, Start3 5 against 9 gives 0 - 1 = -1.
      i1003 = (i1004 > i1005 ? 1 : 0) - (i1004 < i1005 ? 1 : 0);
      if (i1003 < 0)
        return i1003;
      else if (i1003 > 0)
        return i1003;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      i1004 = @this.End3;
      i1005 = obj.End3;
      return (i1004 > i1005 ? 1 : 0) - (i1004 < i1005 ? 1 : 0);
    }

    /// <summary>
    /// Orders tokens by Class3, then Value3 and Unit2 with ordinal string comparison, then by
    /// Start3 and End3. Tokens of the same class and value therefore sort by position.
    /// </summary>
    internal static int CompareTokens(Token @this, Token objTemp, Unit unitVar)
    {
      int i1006 = string.CompareOrdinal(@this.Class3, objTemp.Class3);
      if (i1006 < 0)
        return i1006;
      else if (i1006 > 0)
        return i1006;
      int i1007 = string.CompareOrdinal(@this.Value3, objTemp.Value3);
      if (i1007 < 0)
        return i1007;
      else if (i1007 > 0)
        return i1007;
      int i1008 = string.CompareOrdinal(@this.Unit2, objTemp.Unit2);
      if (i1008 < 0)
        return i1008;
      else if (i1008 > 0)
        return i1008;
      int i1009;
      int i1010 = @this.Start3;
      int i1011 = objTemp.Start3;
      i1009 = (i1010 > i1011 ? 1 : 0) - (i1010 < i1011 ? 1 : 0);
      if (i1009 < 0)
        return i1009;
      else if (i1009 > 0)
        return i1009;
      int i1012 = @this.End3;
      int i1013 = objTemp.End3;
      return (i1012 > i1013 ? 1 : 0) - (i1012 < i1013 ? 1 : 0);
    }

    /// <summary>
    /// Case-sensitive rank: ADDR 0, QTY 1, QUOTED 2, TAG 3. Any other string, including "addr" and
    /// null, gets 4 and sorts last.
    /// </summary>
    internal static int classRank(string cls)
    {
      if (string.Equals(cls, "ADDR"))
        return 0;
      else if (string.Equals(cls, "QTY"))
        return 1;
      else if (string.Equals(cls, "QUOTED"))
        return 2;
      else if (string.Equals(cls, "TAG"))
        return 3;
      else
        return 4;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Regex joinedTag {
      get {
        return global::Serialization.IntakeConstants.UpperCaseCodePattern;
      }
    }

    /// <summary>
    /// ForAll over an empty list is true, so the first span is always free. Otherwise each taken
    /// span must pass DisjointTest built from a and b.
    /// </summary>
    internal static bool IsFreeRange(List<Tuple<int,int>> taken, int a, int b)
    {
      return
        SeqModule
        .ForAll<Tuple<int,int>>(
          new DisjointTest(a, b),
          taken);
    }

    /// <summary>
    /// Stores the match's span as start m.Index and end m.Index + m.Length both in the token and in
    /// taken, so later IsFreeRange checks see it. A match at index 4 of length 3 records (4, 7).
    /// </summary>
    internal static void AddToken(List<Tuple<int,int>> taken, List<Token> @out, string cls, Match m, string value)
    {
      @out.Add(new Token(cls, m.Value, value, m.Index, m.Index + m.Length));
      taken.Add(new Tuple<int,int>(m.Index, m.Index + m.Length));
    }

    /// <summary>
    /// Reduces a language tag to its lower-cased first hyphen-separated part: "en-US" gives "en"
    /// and " PT-br " gives "pt". Null, empty or whitespace gives "und". Only '-' splits, so "en_US"
    /// gives "en_us".
    /// </summary>
    internal static string langBase(string lang)
    {
      string text;
      if (string.IsNullOrWhiteSpace(lang))
        text = "und";
      else
        text = lang.Trim();
      string trimmed = text;
      return trimmed.Split('-', StringSplitOptions.None)[0].ToLowerInvariant();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Regex unitless {
      get {
        return global::Serialization.IntakeConstants.NumericLiteralPattern;
      }
    }

    /// <summary>
    /// Applies nfc first and then removes every run of whitespace, so "1 000 ms" becomes "1000ms".
    /// </summary>
    internal static string noSpace(string value)
    {
      return Regex.Replace(nfc(value), "\\s+", "");
    }

    /// <summary>
    /// Compares perception, then cell, then claimed, then realTimeBacked, then exact. Strings
    /// compare ordinally, and a None cell sorts before any Some under F# generic comparison. false
    /// sorts before true, giving -1, 0 or 1.
    /// </summary>
    internal static int CompareTimeAxes(TimeAxis @this, TimeAxis obj, Unit unitVar)
    {
      int res;
      IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      res = string.CompareOrdinal(@this.perception, obj.perception);
      if (res < 0)
        return res;
      else if (res > 0)
        return res;
      int resOfOption = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<decimal>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.cell, obj.cell);
      if (resOfOption < 0)
        return resOfOption;
      else if (resOfOption > 0)
        return resOfOption;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int i1019 = string.CompareOrdinal(@this.claimed, obj.claimed);
      if (i1019 < 0)
        return i1019;
      else if (i1019 > 0)
        return i1019;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int i1020;
      bool i1021 = @this.realTimeBacked;
      bool i1022 = obj.realTimeBacked;
      i1020 = (i1021 ? 1 : 0) - (i1022 ? 1 : 0);
      if (i1020 < 0)
        return i1020;
      else if (i1020 > 0)
        return i1020;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      i1021 = @this.exact;
      i1022 = obj.exact;
      return (i1021 ? 1 : 0) - (i1022 ? 1 : 0);
    }

    /// <summary>
    /// Compares unit, msPerUnit, samples and every first, with samples compared element by element
    /// as an F# list. Ties go to CompareTimeAxes for the remaining fields. basis and sourceId2 take
    /// no part in this ordering.
    /// </summary>
    internal static int CompareTimeAxesOrdered(TimeAxis @this, TimeAxis obj, Unit unitVar)
    {
      int res;
      IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      res = string.CompareOrdinal(@this.unit, obj.unit);
      if (res < 0)
        return res;
      else if (res > 0)
        return res;
      int resOfOption = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<decimal>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.msPerUnit, obj.msPerUnit);
      if (resOfOption < 0)
        return resOfOption;
      else if (resOfOption > 0)
        return resOfOption;
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int unitVar0;
      FSharpList<decimal> unitVar1 = @this.samples;
      FSharpList<decimal> unitVar2 = obj.samples;
      unitVar0 = unitVar1.CompareTo((object)unitVar2, genericComparer);
      if (unitVar0 < 0)
        return unitVar0;
      else if (unitVar0 > 0)
        return unitVar0;
      int resOfOption0 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<decimal>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.every, obj.every);
      if (resOfOption0 < 0)
        return resOfOption0;
      else if (resOfOption0 > 0)
        return resOfOption0;
      return CompareTimeAxes(@this, obj, null);
    }

    /// <summary>
    /// Same field order and string handling as CompareTimeAxes, but cell is compared with the
    /// supplied comparer.
    /// </summary>
    internal static int CompareTimeAxesWith(IComparer comp, TimeAxis @this, TimeAxis objTemp, Unit unitVar)
    {
      int i1023 = string.CompareOrdinal(@this.perception, objTemp.perception);
      if (i1023 < 0)
        return i1023;
      else if (i1023 > 0)
        return i1023;
      int resOfOption = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.cell, objTemp.cell);
      if (resOfOption < 0)
        return resOfOption;
      else if (resOfOption > 0)
        return resOfOption;
      int i1024 = string.CompareOrdinal(@this.claimed, objTemp.claimed);
      if (i1024 < 0)
        return i1024;
      else if (i1024 > 0)
        return i1024;
      int i1025;
      bool i1026 = @this.realTimeBacked;
      bool i1027 = objTemp.realTimeBacked;
      i1025 = (i1026 ? 1 : 0) - (i1027 ? 1 : 0);
      if (i1025 < 0)
        return i1025;
      else if (i1025 > 0)
        return i1025;
      i1026 = @this.exact;
      i1027 = objTemp.exact;
      return (i1026 ? 1 : 0) - (i1027 ? 1 : 0);
    }

    /// <summary>
    /// Same order as CompareTimeAxesOrdered, with the supplied comparer used for msPerUnit, samples
    /// and every and passed on to CompareTimeAxesWith for the rest.
    /// </summary>
    internal static int CompareTimeAxesWithOrdered(IComparer comp, TimeAxis @this, TimeAxis objTemp, Unit unitVar)
    {
      int i1028 = string.CompareOrdinal(@this.unit, objTemp.unit);
      if (i1028 < 0)
        return i1028;
      else if (i1028 > 0)
        return i1028;
      int resOfOption = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.msPerUnit, objTemp.msPerUnit);
      if (resOfOption < 0)
        return resOfOption;
      else if (resOfOption > 0)
        return resOfOption;
      int unitVar0;
      FSharpList<decimal> unitVar1 = @this.samples;
      FSharpList<decimal> unitVar2 = objTemp.samples;
      unitVar0 = unitVar1.CompareTo((object)unitVar2, comp);
      if (unitVar0 < 0)
        return unitVar0;
      else if (unitVar0 > 0)
        return unitVar0;
      int resOfOption0 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.every, objTemp.every);
      if (resOfOption0 < 0)
        return resOfOption0;
      else if (resOfOption0 > 0)
        return resOfOption0;
      return CompareTimeAxesWith(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Folds every field into one int in a fixed order, from exact first to sourceId2 last;
    /// reordering the steps changes every hash. Each step computes hash = -1640531527 + (field +
    /// (hash &lt;&lt; 6) + (hash &gt;&gt; 2)) with unchecked wraparound. A null string contributes
    /// 0. The first step with exact true turns 0 into -1640531526.
    /// </summary>
    internal static int GetTimeAxisHashCode(IEqualityComparer comp, TimeAxis @this, Unit unitVar)
    {
      int hash = 0;
      hash = -1640531527 + ((@this.exact ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.realTimeBacked ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      // string.GetHashCode is randomized per process on modern .NET, so these hashes can change
      // between runs and must not be persisted.
      string text = @this.claimed;
      int i1039;
      if (text == null)
        i1039 = 0;
      else
        i1039 = text.GetHashCode();
      hash = -1640531527 + (i1039 + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.cell) + ((hash << 6) + (hash >> 2)));
      text = @this.perception;
      int i1042;
      if (text == null)
        i1042 = 0;
      else
        i1042 = text.GetHashCode();
      hash = -1640531527 + (i1042 + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.every) + ((hash << 6) + (hash >> 2)));
      // The samples list hashes through its own structural GetHashCode with the same comparer, so
      // equal sample sequences add the same value.
      hash = -1640531527 + (@this.samples.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.msPerUnit) + ((hash << 6) + (hash >> 2)));
      text = @this.unit;
      int i1046;
      if (text == null)
        i1046 = 0;
      else
        i1046 = text.GetHashCode();
      hash = -1640531527 + (i1046 + ((hash << 6) + (hash >> 2)));
      text = @this.basis;
      int i1048;
      if (text == null)
        i1048 = 0;
      else
        i1048 = text.GetHashCode();
      hash = -1640531527 + (i1048 + ((hash << 6) + (hash >> 2)));
      text = @this.sourceId2;
      int i1050;
      if (text == null)
        i1050 = 0;
      else
        i1050 = text.GetHashCode();
      hash = -1640531527 + (i1050 + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Fields are checked in the order msPerUnit, samples, every, perception, cell, claimed,
    /// realTimeBacked, exact, unit, basis, sourceId2, and the check stops at the first difference.
    /// Strings use ordinal equality.
    /// </summary>
    internal static bool TimeAxesEqualWith(TimeAxis @this, TimeAxis obj, IEqualityComparer comp, Unit unitVar)
    {
      // Each field check runs only when all earlier fields matched, so the cheapest mismatch is
      // not guaranteed to be found first.
      if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.msPerUnit, obj.msPerUnit))
      {
        FSharpList<decimal> unitVar0 = @this.samples;
        FSharpList<decimal> unitVar1 = obj.samples;
        if (unitVar0.Equals((object)unitVar1, comp))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.every, obj.every))
          {
            if (string.Equals(@this.perception, obj.perception))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<decimal>>(comp, @this.cell, obj.cell))
              {
                if (string.Equals(@this.claimed, obj.claimed))
                {
                  if (@this.realTimeBacked == obj.realTimeBacked)
                    return @this.exact == obj.exact && string.Equals(@this.unit, obj.unit) && string.Equals(@this.basis, obj.basis) && string.Equals(@this.sourceId2, obj.sourceId2);
                  else
                    return false;
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Uses F# equality for the option and list fields. basis, unit and sourceId2 are checked
    /// here.
    /// </summary>
    internal static bool TimeAxesEqual(TimeAxis @this, TimeAxis obj, Unit unitVar)
    {
      // basis and sourceId2 are compared before any numeric or list field, so axes from different
      // sources are rejected without touching samples.
      if (string.Equals(@this.basis, obj.basis) && string.Equals(@this.sourceId2, obj.sourceId2))
      {
        if (string.Equals(@this.unit, obj.unit))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<decimal>>(@this.msPerUnit, obj.msPerUnit))
          {
            // F# structural equality on the list compares element by element, so [1; 2] equals [1;
            // 2] but not [2; 1].
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<decimal>>(@this.samples, obj.samples))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<decimal>>(@this.every, obj.every))
              {
                if (string.Equals(@this.perception, obj.perception))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<decimal>>(@this.cell, obj.cell))
                  {
                    if (string.Equals(@this.claimed, obj.claimed))
                    {
                      if (@this.realTimeBacked == obj.realTimeBacked)
                        return @this.exact == obj.exact;
                      else
                        return false;
                    } else {
                      return false;
                    }
                  } else {
                    return false;
                  }
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Returns numberOf's result only when the key exists and its JSON kind is Number. A missing
    /// key or a string such as "5" gives None (null).
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static FSharpOption<decimal> numberIn(Row row, string key)
    {
      if (row.jsonObj.ContainsKey(key) && kindOf(row.jsonObj[key]) == JsonValueKind.Number)
        return numberOf(row.jsonObj[key]);
      else
        return null;
    }
  }
}
