/*
 * Builds a bilingual (English/Korean) preventive-maintenance instruction set as JSON nodes from a
 * control project model. AddPreventiveMaintenanceIntervals counts interlocks, mutual-exclusion
 * zones and origin works, writes the safety notices, and assembles numbered steps and spare-part
 * tuples. It then passes everything to BuildMaintenanceInstructionsSubmodel, which nests the
 * values into one collection. The finished node is appended to a list the caller supplies rather
 * than returned, so the caller collects and owns all interval nodes.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Codegen;
namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
  /// <summary>
  /// Nests the inputs into one collection with four children in fixed order: basic information, a
  /// technician list holding exactly one technician entry, the steps list passed in unchanged, and
  /// a spare-part list made by mapping each (string, string, int) tuple through
  /// MaintenancePartSubmodelFactory. Titles and safety notices are paired with the language tags
  /// "en" and "ko". intervalVal is turned into text by fmtDouble and tagged xs:double, and
  /// techCount by fmtInt with xs:int. Empty steps or parts give empty lists rather than failing.
  /// </summary>
  internal static System.Text.Json.Nodes.JsonObject BuildMaintenanceInstructionsSubmodel(string sourceSha256, EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions opts, string mId, string titleEn, string titleKo, string mType, double intervalVal, string intervalUnit, string safetyEn, string safetyKo, string qualification, int techCount, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject> steps, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, int>> parts)
  {
    // The interval collection holds value then unit, and is built first because basic information
    // nests it as its fourth child.
    var interval = rawSmc("MaintenanceInterval", FSharpOption<string>.Some("Maintenance Interval"), "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInterval/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawProp("IntervalValue", FSharpOption<string>.Some("Interval Value"), "https://admin-shell.io/idta/MaintenanceInstructions/IntervalValue/1/0", "xs:double", fmtDouble(intervalVal)), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawProp("IntervalUnit", FSharpOption<string>.Some("Interval Unit"), "https://admin-shell.io/idta/MaintenanceInstructions/IntervalUnit/1/0", "xs:string", intervalUnit), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty)));
    // OrganizationName and SourceControlModelSha256 go through arbProp with only an idShort, a
    // type and a value, unlike the other properties, which also carry a display name and a
    // semantic id. They are the last two children.
    var basicInformation = rawSmc("BasicMaintenanceInformation", FSharpOption<string>.Some("Basic Maintenance Information"), "https://admin-shell.io/idta/MaintenanceInstructions/BasicMaintenanceInformation/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawProp("MaintenanceId", FSharpOption<string>.Some("Maintenance ID"), "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceId/1/0", "xs:string", mId), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawMlp("MaintenanceTitle", FSharpOption<string>.Some("Maintenance Title"), "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTitle/1/0", Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Cons(Tuple.Create<string, string>("en", titleEn), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Cons(Tuple.Create<string, string>("ko", titleKo), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Empty))), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawProp("MaintenanceType", FSharpOption<string>.Some("Maintenance Type"), "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceType/1/0", "xs:string", mType), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(interval, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawMlp("SafetyNotice", FSharpOption<string>.Some("Safety Notice"), "https://admin-shell.io/idta/MaintenanceInstructions/SafetyNotice/1/0", Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Cons(Tuple.Create<string, string>("en", safetyEn), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Cons(Tuple.Create<string, string>("ko", safetyKo), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Empty))), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(arbProp("OrganizationName", "xs:string", opts.organizationName), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(arbProp("SourceControlModelSha256", "xs:string", sourceSha256), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty))))))));
    // An empty idShort and no display name are passed because this collection is an item of the
    // technician list below, marked only by its semantic id.
    var technician = rawSmc("", FSharpOption<string>.None, "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTechnician/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawProp("Qualification", FSharpOption<string>.Some("Qualification"), "https://admin-shell.io/idta/MaintenanceInstructions/Qualification/1/0", "xs:string", qualification), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(rawProp("RequiredTechnicianCount", FSharpOption<string>.Some("Required Technician Count"), "https://admin-shell.io/idta/MaintenanceInstructions/RequiredTechnicianCount/1/0", "xs:int", fmtInt(techCount)), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty)));
    // The list's item semantic id is the same one given to the technician collection, and its
    // items are declared as SubmodelElementCollection, so the single entry matches that
    // declaration.
    var technicianList = rawSml("MaintenanceTechnicians", FSharpOption<string>.Some("Maintenance Technicians"), "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTechnicians/1/0", "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTechnician/1/0", "SubmodelElementCollection", FSharpOption<string>.None, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(technician, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty));
    // Steps are used as given, so their order and numbering come from the caller.
    var stepList = rawSml("ListMaintenanceSteps", FSharpOption<string>.Some("Maintenance Steps"), "https://admin-shell.io/idta/MaintenanceInstructions/ListMaintenanceSteps/1/0", "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceStep/1/0", "SubmodelElementCollection", FSharpOption<string>.None, steps);
    // Each part tuple becomes one JSON element, and list order is kept.
    var spareParts = global::Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, string, int>, System.Text.Json.Nodes.JsonObject>(EquipmentLifecycleSubmodels.MaintenancePartSubmodelFactory.Instance, parts);
    var sparePartList = rawSml("MaintenanceSparePartList", FSharpOption<string>.Some("Spare Part List"), "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceSparePartList/1/0", "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceSparePart/1/0", "SubmodelElementCollection", FSharpOption<string>.None, spareParts);
    return rawSmc("", FSharpOption<string>.None, "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInstructionsForSpecificInterval/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(basicInformation, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(technicianList, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(stepList, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(sparePartList, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty)))));
  }

  /// <summary>
  /// Derives one cycle-based preventive maintenance entry from ir and appends it to intervalNodes.
  /// Steps are numbered from 1: an optional origin/homing step comes first, then one inspection
  /// step per work that passes WorkHasDetailsPredicate, capped at 24. If neither exists, a single
  /// cabinet/E-Stop step is used instead. Spare parts come from the first 16 I/O bindings, or from
  /// the first 12 inspected works when there are no bindings. seqControlSmIdOpt is handed unchanged
  /// to every step.
  /// </summary>
  internal static void AddPreventiveMaintenanceIntervals(ControlProjectIr ir, string sourceSha256, FSharpOption<string> seqControlSmIdOpt, EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions opts, System.Collections.Generic.List<System.Text.Json.Nodes.JsonObject> intervalNodes, Unit unitVar)
  {
    // The count of origin works feeds both safety notices and decides whether the homing step is
    // added.
    var originWorks = Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Ir.IrWork>(EquipmentLifecycleSubmodels.IsOriginWorkPredicate.Instance, ir.Works);
    int totalInterlocks;
    var works = ir.Works;
    int sum;
    FSharpList<Melronor.Ir.IrWork> current, next;
    Melronor.Ir.IrWork work;
    // This sums Interlocks.Length over every work. An empty F# list has a null TailOrNull, and the
    // loop visits each cell whose tail is non-null. For works [a(2); b(3)], it adds 2 while at a,
    // then 3 while at b, then stops at the empty cell, giving 5.
    if (works.TailOrNull == null)
    {
      totalInterlocks = 0;
    }
    else
    {
      sum = 0;
      current = works;
      next = current.TailOrNull;
      while (!(next == null))
      {
        work = current.HeadOrDefault;
        // Checked addition throws OverflowException instead of wrapping if the total exceeds int
        // range.
        sum = checked(sum + work.Interlocks.Length);
        current = next;
        next = current.TailOrNull;
      }
      totalInterlocks = sum;
    }
    var interlockCount = totalInterlocks;
    // The zone count adds plain mutexes and zone mutexes; for example, 2 mutexes and 1 zone mutex
    // give 3.
    var zoneCount = ir.Mutexes.Length + ir.ZoneMutexes.Length;
    // The format is curried over three ints, and InvokeFast below applies them as interlocks,
    // zones, origin works, matching the order of the three %d placeholders.
    var englishNoticeFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, System.String>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, System.String>>>, Unit, string, string, Tuple<int, int, int>>("Apply LOTO energy isolation before physical access. Verify %d declared safety interlock(s), %d mutual-exclusion zone(s), and %d origin/homing step(s) prior to restart."));
    var safetyNoticeEn = FSharpFunc<int, int>.InvokeFast<int, System.String>(new EquipmentLifecycleSubmodels.IndexedTripleToStringFunc(englishNoticeFormat), interlockCount, zoneCount, originWorks.Length);
    // The Korean notice gets the same three counts in the same order, so both languages state
    // identical numbers.
    var koreanNoticeFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, System.String>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, System.String>>>, Unit, string, string, Tuple<int, int, int>>("설비 내부 접근 전 LOTO 전원·공압 차단을 적용하십시오. 재가동 전 선언된 안전 인터록 %d건, 상호배타 구역 %d건, 원점복귀 작업 %d건을 확인하십시오."));
    var safetyNoticeKo = FSharpFunc<int, int>.InvokeFast<int, System.String>(new EquipmentLifecycleSubmodels.IndexedTripleToStringFunc(koreanNoticeFormat), interlockCount, zoneCount, originWorks.Length);
    var steps = new global::System.Collections.Generic.List<System.Text.Json.Nodes.JsonObject>();
    int stepNumber = 1;
    // With no origin works, no homing step is added and the first inspection step takes number 1.
    if (originWorks.TailOrNull == null)
    {
    }
    else
    {
      // Origin work ids are joined with ", ", so two works with ids A and B give "A, B".
      var originIds = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.IrWork, System.String>(EquipmentLifecycleSubmodels.WorkIdSelector.Instance, originWorks);
      var originIdText = global::Microsoft.FSharp.Core.StringModule.Concat(", ", originIds);
      // The text names every origin work, but only the first origin work's Id is passed as the
      // step's reference. The boolean is false, and the numeric argument is 5, against 5 or 10 for
      // inspection steps and 15 for the fallback step.
      steps.Add(BuildMaintenanceStepJson(seqControlSmIdOpt, stepNumber, "Verify Origin & Homing Posture", "원점 복귀 자세 및 초기 인터록 확인", PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("Confirm safe home/origin posture across declared origin works: %s.")).Invoke(originIdText), PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("선언된 원점 작업(%s)의 홈 자세와 초기 센서 정합을 점검합니다.")).Invoke(originIdText), FSharpOption<string>.Some(originWorks.Head.Id), false, 5d));
      stepNumber++;
    }

    // At most 24 detailed works are inspected, in their ir.Works order. The same capped list
    // supplies the spare-part fallback further down.
    var inspectedWorks = global::Microsoft.FSharp.Collections.ListModule.Truncate<Melronor.Ir.IrWork>(24, global::Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Ir.IrWork>(EquipmentLifecycleSubmodels.WorkHasDetailsPredicate.Instance, ir.Works));
    var remaining = inspectedWorks;
    var rest = remaining.TailOrNull;
    // This uses the same cell-walking pattern as the interlock sum, so it handles each inspected
    // work once and does nothing for an empty list.
    while (!(rest == null)) {
      var g = remaining.HeadOrDefault;
      // The watchdog time comes from the code generator, so the step text reports the same value
      // the generated control code uses.
      var watchdogMs = Melronor.Codegen.CodegenEngine.getWorkWatchdogMs(g);
      System.String interlockDescription;
      // A work with no interlocks gets a fixed placeholder text instead of an empty bracket.
      if (g.Interlocks.TailOrNull == null)
      {
        interlockDescription = "None declared";
      }
      else
      {
        // Each interlock is mapped to its expression text and joined with "; ", so two interlocks
        // X and Y render as "[X; Y]".
        var interlockTexts = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.IrInterlockSpec, System.String>(EquipmentLifecycleSubmodels.InterlockExpressionSelector.Instance, g.Interlocks);
        interlockDescription = global::Microsoft.FSharp.Core.StringModule.Concat("; ", interlockTexts);
      }

      var interlocksText = interlockDescription;
      // The five placeholders take, in order, the id, qualified id, duration, watchdog and
      // interlock text, and both language versions pass the same arguments in that order.
      var englishDetailFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, FSharpFunc<System.String, FSharpFunc<int, FSharpFunc<int, FSharpFunc<System.String, System.String>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, int, int, string>>("Inspect actuator stroke, end-limit sensors, and mechanical clearance for Work '%s' (%s). Nominal duration=%dms, Watchdog=%dms, Interlocks=[%s]."));
      var detailEn = FSharpFunc<System.String, System.String>.InvokeFast<int, int, System.String, System.String>(new EquipmentLifecycleSubmodels.StringStringArgPartialFunc(englishDetailFormat), g.Id, g.QualifiedId, g.DurationMs, watchdogMs, interlocksText);
      var koreanDetailFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, FSharpFunc<System.String, FSharpFunc<int, FSharpFunc<int, FSharpFunc<System.String, System.String>>>>>>(new PrintfFormat<FSharpFunc<System.String, FSharpFunc<System.String, FSharpFunc<int, FSharpFunc<int, FSharpFunc<System.String, System.String>>>>>, Unit, string, string, Tuple<string, string, int, int, string>>("작업 '%s'(%s)의 액추에이터 행정·리미트 센서·기구 간섭을 점검합니다. 기준 시간=%dms, 워치독=%dms, 인터록=[%s]."));
      var detailKo = FSharpFunc<System.String, System.String>.InvokeFast<int, int, System.String, System.String>(new EquipmentLifecycleSubmodels.TwoStringPartialFunc(koreanDetailFormat), g.Id, g.QualifiedId, g.DurationMs, watchdogMs, interlocksText);
      // The sensor-check flag is set when the work has any I/O spec or a positive duration; a work
      // with no I/O and zero duration gets false.
      var needsSensorCheck = !(g.IoSpecs.TailOrNull == null) || g.DurationMs > 0;
      // The final numeric argument is 10 when the work declares interlocks and 5 otherwise.
      steps.Add(BuildMaintenanceStepJson(seqControlSmIdOpt, stepNumber, PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("Inspect Work %s")).Invoke(g.Id), PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("공정 %s 기구·센서 예방점검")).Invoke(g.Id), detailEn, detailKo, FSharpOption<string>.Some(g.Id), needsSensorCheck, g.Interlocks.TailOrNull == null ? 5d : 10d));
      stepNumber++;
      remaining = rest;
      rest = remaining.TailOrNull;
    }

    // This runs only when there are no origin works and no work passes the details predicate. The
    // single fallback step is numbered 1, references no work, and is named after the project.
    if (steps.Count == 0) {
      steps.Add(BuildMaintenanceStepJson(seqControlSmIdOpt, 1, "General Control Cabinet & E-Stop Inspection", "제어반·비상정지 회로 정기 점검", PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("Verify PLC health, safety relay circuit, and I/O terminal tightness for project '%s'.")).Invoke(ir.ProjectName), PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("프로젝트 '%s'의 PLC 상태, 안전 릴레이 회로 및 I/O 단자 체결 상태를 점검합니다.")).Invoke(ir.ProjectName), FSharpOption<string>.None, true, 15d));
    }
    else {
    }

    // Each of at most 16 I/O binding entries becomes one (string, string, int) part tuple through
    // IoBindingChannelKeyMapper.
    var ioParts = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.IoBindingEntry, Tuple<string, string, int>>(EquipmentLifecycleSubmodels.IoBindingChannelKeyMapper.Instance, global::Microsoft.FSharp.Collections.ListModule.Truncate<Melronor.Ir.IoBindingEntry>(16, ir.IoBindingPlan));
    var boundParts = ioParts;
    FSharpList<Tuple<string, string, int>> selectedParts;
    // Only with an empty binding plan do parts fall back to the first 12 inspected works. If that
    // list is also empty, the spare-part list is empty.
    if (boundParts.TailOrNull == null)
    {
      var workParts = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.IrWork, Tuple<string, string, int>>(EquipmentLifecycleSubmodels.WorkSensorSetKeyMapper.Instance, global::Microsoft.FSharp.Collections.ListModule.Truncate<Melronor.Ir.IrWork>(12, inspectedWorks));
      selectedParts = workParts;
    }
    else
    {
      selectedParts = boundParts;
    }

    var parts = selectedParts;
    // The id is "PM-CYCLE-" plus the sanitized project name, while the titles use the raw name.
    // The interval is opts.defaultIntervalCycles in the unit "cycles", the type is "Preventive",
    // and the mutable steps list is copied into an F# list.
    intervalNodes.Add(BuildMaintenanceInstructionsSubmodel(sourceSha256, opts, PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("PM-CYCLE-%s")).Invoke(sanitizeIdShortPart(ir.ProjectName)), PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("%s Preventive Inspection Schedule (Cycle-Based)")).Invoke(ir.ProjectName), PrintfModule.PrintFormatToStringThen<FSharpFunc<System.String, System.String>>(new PrintfFormat<FSharpFunc<System.String, System.String>, Unit, string, string, string>("%s 사이클 기준 정기 예방정비표")).Invoke(ir.ProjectName), "Preventive", opts.defaultIntervalCycles, "cycles", safetyNoticeEn, safetyNoticeKo, opts.technicianQualification, opts.requiredTechnicianCount, global::Microsoft.FSharp.Collections.SeqModule.ToList<System.Text.Json.Nodes.JsonObject>(steps), parts));
  }
}
