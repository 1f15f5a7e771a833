/*
 * Turns studio DSL source plus a format string into either an export result or an error tuple of
 * code and message. It also builds name translation tables between a lowered PLC program's
 * variables and a vendor user-FB program's globals. exportWithLanguage normalizes its inputs,
 * applies a language default to the engineering options, picks a file stem and rejects byte-order
 * marks before handing off to ExportByFormat. ExportByFormat dispatches by format: some aasx
 * requests end in a studio package, ds2 returns the raw text, and everything else is normalized,
 * compiled and passed to ExportStudioArtifact. buildLoweredToAsciiMaps gathers lowered/vendor name
 * pairs from work states, start commands, call outputs, inputs and IO channels and folds them into
 * two maps, which wrapMappedRunner uses to wrap a scan runner.
 */
using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.ArtifactScan;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Melronor.Runtime;
using CompiledSilsRtBundle = Melronor.Runtime.DsRtSilsRuntime.CompiledSilsRtBundle;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;

namespace Melronor.Export.Registry;

public static partial class StudioArtifactExport {
  /// <summary>
  /// Expects fmt already trimmed and lower-cased by exportWithLanguage, since every comparison
  /// below is an exact ordinal match. Returns either an Ok result or an Error tuple of code and
  /// message; no branch here throws for empty input.
  /// </summary>
  internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> ExportByFormat(
    FSharpOption<string> documentStemOpt,
    int scanPeriodMs,
    string codeCommit,
    string src,
    string fmt,
    JsonObject engineeringOptions,
    string fallbackStem,
    Unit unitVar
  ) {
    // The aasx branch returns only when the studio package path is chosen; otherwise aasx falls
    // through to the empty-source check and the compile path below like any other format.
    if (string.Equals(fmt, "aasx")) {
      bool hasBundleOptions;
      // Options count as bundle options only when "aasx-bundle" or, failing that, "aasx" holds a
      // JSON object. If "aasx-bundle" is present but is not an object, the "aasx" key is still
      // consulted.
      if (
        engineeringOptions.ContainsKey("aasx-bundle")
        && engineeringOptions["aasx-bundle"] is JsonObject
      ) {
        hasBundleOptions = true;
      } else if (engineeringOptions.ContainsKey("aasx")) {
        hasBundleOptions = engineeringOptions["aasx"] is JsonObject;
      } else {
        hasBundleOptions = false;
      }

      bool useStudioPackage;
      // The studio package is used only when there are no bundle options and the bundle provider
      // reports no equipment lifecycle options either.
      if (!hasBundleOptions) {
        useStudioPackage = !Melronor.Export.AasxBundle.AasxBundleExportProvider.hasEquipmentLifecycleOptions(
          engineeringOptions
        );
      } else {
        useStudioPackage = false;
      }
      if (useStudioPackage) {
        // Builds the package directly from the raw source without the compile step below, naming
        // it after the fallback stem, e.g. stem "line1" gives "line1.aasx".
        StudioAasxSaveResult saved = AasxPackageEngine.buildStudioSavePackage(
          src,
          FSharpOption<string>.Some(string.Concat(fallbackStem, ".aasx")),
          null,
          null,
          null,
          scanPeriodMs
        );
        return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewOk(
          new StudioArtifactExportResult(
            "aasx",
            string.Concat(fallbackStem, ".aasx"),
            "application/aas+zip",
            saved.AasxBytes,
            saved.AasxSha256
          )
        );
      }
    }

    // ds2 is exported as the source text itself, encoded as UTF-8 without a byte-order mark, with
    // no normalization or compilation.
    if (string.Equals(fmt, "ds2")) {
      // Whitespace-only source is treated as empty and rejected with the same error code used for
      // the other formats.
      if (string.IsNullOrWhiteSpace(src)) {
        return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(
          new Tuple<string, string>("EXPORT-E422_EMPTY_SOURCE", "내보낼 DSL 원문이 비어 있습니다.")
        );
      }

      return CreateExportResult(
        "ds2",
        string.Concat(fallbackStem, ".ds2"),
        "text/plain;charset=utf-8",
        utf8NoBom.GetBytes(src)
      );
    }

    // Applies to every format not already handled above, including aasx requests that did not take
    // the studio package path.
    if (string.IsNullOrWhiteSpace(src)) {
      return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(
        new Tuple<string, string>(
          "EXPORT-E422_EMPTY_SOURCE",
          "내보낼 흐름이 비어 있습니다. 흐름을 먼저 작성하거나 예제를 열어 주세요."
        )
      );
    }

    // Compilation runs on the normalized text, while ExportStudioArtifact receives both the raw
    // and the normalized source.
    string normalizedSource = SnapshotBuilder.normalizeSource(src);
    // Clamps the scan period to at least one millisecond, e.g. 0 or -5 become 1.
    int periodMs = Math.Max(1, scanPeriodMs);
    FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>> compiled = compile(normalizedSource, periodMs);
    // The whole compile result is handed on, not just its value. On failure the compiler's own
    // code and message tuple is returned unchanged.
    if (compiled.IsOk) {
      return ExportStudioArtifact(documentStemOpt, codeCommit, src, fmt, engineeringOptions, normalizedSource, periodMs, compiled, null);
    }
    return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(compiled.ErrorValue);
  }

  /// <summary>
  /// Public entry point. Null source, format or options are replaced with empty values, so bad
  /// input comes back as an Error result instead of an exception.
  /// </summary>
  public static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> exportWithLanguage(
    string rawSource,
    string format,
    FSharpOption<string> documentStemOpt,
    int scanPeriodMs,
    FSharpOption<string> languageOpt,
    JsonObject engineeringOptions,
    string codeCommit
  ) {
    // Reading the lazy value forces registry initialization before any export work; the value
    // itself is discarded.
    _ = RegistryInitialization.initialized.Value;

    string rawSource2 = rawSource ?? "";
    string format2 = format ?? "";

    // Normalizes the format so that e.g. " AASX " dispatches as "aasx".
    string fmt0 = format2.Trim().ToLowerInvariant();
    JsonObject engineeringOptions0 = engineeringOptions ?? new JsonObject();
    // The language default is applied using the normalized format, so it sees the same key that
    // the dispatch will use.
    JsonObject engineeringOptions1 = applyLanguageDefault(
      fmt0,
      languageOpt,
      engineeringOptions0
    );

    string fallbackStem;
    // A missing or blank stem falls back to "flow"; otherwise the stem is cleaned before being
    // used in file names.
    if (
      documentStemOpt != null
      && !string.IsNullOrWhiteSpace(documentStemOpt.Value)
    ) {
      fallbackStem = SnapshotBuilder.cleanStem(documentStemOpt.Value);
    } else {
      fallbackStem = "flow";
    }

    // Rejects U+FEFF anywhere in the text, not only at the start. The check runs before dispatch,
    // so it covers ds2 as well.
    if (rawSource2.Contains('\uFEFF')) {
      return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(
        new Tuple<string, string>("DS2-E001", "UTF-8 BOM is not allowed in DSL source.")
      );
    }

    // The original stem option is passed alongside the cleaned fallback stem.
    return ExportByFormat(
      documentStemOpt,
      scanPeriodMs,
      codeCommit,
      rawSource2,
      fmt0,
      engineeringOptions1,
      fallbackStem,
      null
    );
  }

  /// <summary>
  /// Case-sensitive exact match from a SILS target id to a vendor key, e.g. "omron-nx" gives
  /// "sysmac". Any other value gives None (null).
  /// </summary>
  internal static FSharpOption<string> vendorKeyOfSilsTarget(string silsTarget) {
    if (string.Equals(silsTarget, "ls-xgi")) { return FSharpOption<string>.Some("xgi"); }
    if (string.Equals(silsTarget, "siemens-s71500")) { return FSharpOption<string>.Some("tia"); }
    if (string.Equals(silsTarget, "mitsubishi-iqr")) { return FSharpOption<string>.Some("gxw3"); }
    if (string.Equals(silsTarget, "omron-nx")) { return FSharpOption<string>.Some("sysmac"); }
    if (string.Equals(silsTarget, "rockwell-l8x")) { return FSharpOption<string>.Some("l5x"); }
    if (string.Equals(silsTarget, "codesys-v35")) { return FSharpOption<string>.Some("codesys"); }
    if (string.Equals(silsTarget, "beckhoff-twincat3")) { return FSharpOption<string>.Some("twincat"); }
    return null;
  }

  /// <summary>
  /// Returns the name of the first lowered variable accepted by RoleOwnerVarMatcher for this role
  /// and work id, or None when none matches.
  /// </summary>
  internal static FSharpOption<string> FindVarNameByRoleAndId(
    CompiledSilsRtBundle compiled,
    string role,
    string wid
  ) {
    FSharpOption<PlcVarSpec> found = ListModule.TryFind<PlcVarSpec>(
      new RoleOwnerVarMatcher(role, wid),
      compiled.Lowered.Variables
    );
    if (found != null) {
      PlcVarSpec spec = found.Value;
      return FSharpOption<string>.Some(spec.Name);
    }
    return null;
  }

  /// <summary>
  /// Records a (lowered name, vendor name) pair only when both the lowered variable for the role
  /// and the vendor output for the pin exist. Otherwise the list is left untouched.
  /// </summary>
  internal static void AddVarPairIfMapped(
    CompiledSilsRtBundle compiled,
    System.Collections.Generic.List<Tuple<string, string>> pairs,
    IrWork w,
    FSharpMap<string, string> outs,
    string role,
    string pin
  ) {
    FSharpOption<string> loweredName = FindVarNameByRoleAndId(compiled, role, w.Id);
    FSharpOption<string> asciiName = MapModule.TryFind(pin, outs);
    if (loweredName != null) {
      if (asciiName != null) {
        string inner = loweredName.Value;
        string outer = asciiName.Value;
        pairs.Add(new Tuple<string, string>(inner, outer));
        return;
      }
    }
  }

  /// <summary>
  /// Same first-match lookup as FindVarNameByRoleAndId, but the matcher is given the work, the call
  /// binding and the role.
  /// </summary>
  internal static FSharpOption<string> FindCallVarName(
    CompiledSilsRtBundle compiled,
    IrWork w,
    IrCallSpec cb,
    string role
  ) {
    FSharpOption<PlcVarSpec> found = ListModule.TryFind<PlcVarSpec>(
      new CallVarMatcher(w, cb, role),
      compiled.Lowered.Variables
    );
    if (found != null) {
      PlcVarSpec spec = found.Value;
      return FSharpOption<string>.Some(spec.Name);
    }
    return null;
  }

  /// <summary>
  /// Prefers the channel's PLC address over its plant channel. When neither is set, the result is
  /// None.
  /// </summary>
  internal static FSharpOption<string> ResolveChannelAddress(IoChannelBindingV2 ch) {
    FSharpOption<string> plcAddress = ch.PlcAddressOpt;
    FSharpOption<string> plantChannel = ch.PlantChannel;
    FSharpOption<string> address;
    if (plcAddress != null) {
      address = plcAddress;
    } else {
      address = plantChannel;
    }
    if (address != null) {
      string rawAddress = address.Value;
      return FSharpOption<string>.Some(hv(rawAddress));
    }
    return null;
  }

  /// <summary>
  /// Only an explicit hardware binding with a non-blank raw address yields a value; every other
  /// binding case gives None.
  /// </summary>
  internal static FSharpOption<string> ResolveExplicitHardwareAddress(VendorGlobalSym g) {
    VendorAddressBinding binding = g.Binding;
    if (binding.IsExplicitHardware) {
      var hardware = (VendorAddressBinding.ExplicitHardware)binding;
      string rawAddress = hardware.rawAddr;
      if (!string.IsNullOrWhiteSpace(rawAddress)) {
        return FSharpOption<string>.Some(hv(rawAddress));
      }
    }
    return null;
  }

  /// <summary>
  /// Builds the pair list with lowered names first and vendor names second, then folds it into two
  /// maps. Throws InvalidOperationException when the work-state globals and the IR works differ in
  /// count.
  /// </summary>
  internal static Tuple<
    FSharpMap<string, string>,
    FSharpMap<string, string>
  > buildLoweredToAsciiMaps(
    CompiledSilsRtBundle compiled,
    VendorUserFbProgram ascii
  ) {
    // Work state names come from the vendor globals that IsWorkStateGoing accepts, reduced by
    // TrimmedGlobalName.
    FSharpList<string> stateNames = ListModule.Map<VendorGlobalSym, string>(
      TrimmedGlobalName.TrimmedGlobalNameInstance,
      ListModule.Filter<VendorGlobalSym>(IsWorkStateGoing.WorkStateGoingInstance, ascii.Globals)
    );
    // Works and state names are paired by position, so the counts must match. For example, 3 works
    // and 2 state globals throw with "(2 vs 3)".
    if (stateNames.Length != compiled.Ir.Works.Length) {
      string message =
        $"Vendor UserFB work state count mismatch ({stateNames.Length} vs {compiled.Ir.Works.Length})";
      throw new InvalidOperationException(message);
    }

    // Pairs the i-th work id with the i-th state name, which relies on both lists being in the
    // same order.
    FSharpMap<string, string> workToState = MapModule.OfList(
      ListModule.Zip(
        ListModule.Map<IrWork, string>(WorkIdSelector.WorkIdSelectorInstance, compiled.Ir.Works),
        stateNames
      )
    );

    FSharpSet<string> globalNames;
    FSharpList<string> globalNameList = ListModule.Map<VendorGlobalSym, string>(
      GlobalNameSelector.GlobalNameSelectorInstance,
      ascii.Globals
    );
    globalNames = new FSharpSet<string>(globalNameList);

    // Maps each FB instance name chosen from the main statements to its pin-to-output map. With
    // MapModule.OfList, a repeated instance name keeps its last entry.
    FSharpMap<string, FSharpMap<string, string>> callOutputs = MapModule.OfList(
      ListModule.Choose<VendorNetStmt, Tuple<string, FSharpMap<string, string>>>(
        FbCallOutputMap.FbCallOutputMapInstance,
        ascii.MainStmts
      )
    );

    var pairs = new System.Collections.Generic.List<Tuple<string, string>>();

    FSharpList<IrWork> works = compiled.Ir.Works;
    // F# lists end in an empty node whose TailOrNull is null, so this loop visits each work
    // exactly once.
    while (works.TailOrNull != null) {
      IrWork work = works.HeadOrDefault;
      string stateName = workToState[work.Id];
      // The work's FB instance is looked up as "U_W_" plus its state name, e.g. state "PICK" gives
      // "U_W_PICK". Works without such an instance add no output pairs.
      FSharpOption<FSharpMap<string, string>> workOuts = MapModule.TryFind<
        string,
        FSharpMap<string, string>
      >($"U_W_{stateName}", callOutputs);
      if (workOuts != null) {
        FSharpMap<string, string> outs = workOuts.Value;

        AddVarPairIfMapped(compiled, pairs, work, outs, "GOING", "GOING");
        AddVarPairIfMapped(compiled, pairs, work, outs, "FINISH", "FINISH");
        AddVarPairIfMapped(compiled, pairs, work, outs, "FAULT_HS03", "FAULT_HS03");
        // Two roles use different vendor pin names: ELAPSED_MS maps to ET_MS and PHASE maps to
        // HMI_PHASE.
        AddVarPairIfMapped(compiled, pairs, work, outs, "ELAPSED_MS", "ET_MS");
        AddVarPairIfMapped(compiled, pairs, work, outs, "EXEC_ID", "EXEC_ID");
        AddVarPairIfMapped(compiled, pairs, work, outs, "PHASE", "HMI_PHASE");
      }

      string startCommand = $"CMD_START_{stateName}";
      // A start command pair is added only when the vendor program declares the CMD_START_ global
      // and a lowered command input matches this work.
      if (SetModule.Contains(startCommand, globalNames)) {
        FSharpOption<PlcVarSpec> commandVar = ListModule.TryFind<PlcVarSpec>(
          new CommandInputMatcher(work),
          compiled.Lowered.Variables
        );
        if (commandVar != null) {
          PlcVarSpec spec = commandVar.Value;
          pairs.Add(new Tuple<string, string>(spec.Name, startCommand));
        }
      }

      FSharpList<IrCallSpec> calls = work.CallBindings;
      while (calls.TailOrNull != null) {
        IrCallSpec call = calls.HeadOrDefault;
        // Call instances are keyed by state name and call index, e.g. "U_CALL_PICK_2" for call
        // index 2 of state PICK.
        string callKey = $"U_CALL_{stateName}_{call.CallIndex}";
        FSharpOption<FSharpMap<string, string>> callOuts = MapModule.TryFind<
          string,
          FSharpMap<string, string>
        >(callKey, callOutputs);
        if (callOuts != null) {
          FSharpMap<string, string> outs = callOuts.Value;

          FSharpOption<string> loweredName = FindCallVarName(compiled, work, call, "CALL_PHASE");
          FSharpOption<string> asciiName = MapModule.TryFind("CALL_PHASE", outs);
          if (loweredName != null) {
            if (asciiName != null) {
              string inner = loweredName.Value;
              string outer = asciiName.Value;
              pairs.Add(new Tuple<string, string>(inner, outer));
            }
          }

          // The lowered CALL_TGT_EXEC role pairs with the vendor pin TGT_EXEC_OUT.
          loweredName = FindCallVarName(compiled, work, call, "CALL_TGT_EXEC");
          asciiName = MapModule.TryFind("TGT_EXEC_OUT", outs);
          if (loweredName != null) {
            if (asciiName != null) {
              string inner = loweredName.Value;
              string outer = asciiName.Value;
              pairs.Add(new Tuple<string, string>(inner, outer));
            }
          }
        }

        calls = calls.TailOrNull;
      }

      works = works.TailOrNull;
    }

    FSharpList<VendorGlobalSym> varGlobals = ListModule.Filter<VendorGlobalSym>(
      IsVarCategory.VarCategoryInstance,
      ascii.Globals
    );
    // Variables are also paired by position, but unlike works a count mismatch here silently skips
    // every variable pair instead of throwing.
    if (varGlobals.Length == compiled.Ir.Variables.Length) {
      FSharpList<Tuple<IrScopedVariable, VendorGlobalSym>> varPairs = ListModule.Zip(
        compiled.Ir.Variables,
        varGlobals
      );
      while (varPairs.TailOrNull != null) {
        Tuple<IrScopedVariable, VendorGlobalSym> varPair = varPairs.HeadOrDefault;
        IrScopedVariable variable = varPair.Item1;
        VendorGlobalSym global = varPair.Item2;
        // Only vendor globals whose names start with "INPUT_" (ordinal comparison) take part, and
        // then only when a lowered input variable matches.
        if (global.Name.StartsWith("INPUT_", StringComparison.Ordinal)) {
          FSharpOption<PlcVarSpec> inputVar = ListModule.TryFind<PlcVarSpec>(
            new InputVarMatcher(variable),
            compiled.Lowered.Variables
          );
          if (inputVar != null) {
            PlcVarSpec spec = inputVar.Value;
            pairs.Add(new Tuple<string, string>(spec.Name, global.Name));
          }
        }
        varPairs = varPairs.TailOrNull;
      }
    }

    FSharpList<IoChannelBindingV2> inputChannels = ListModule.Filter<IoChannelBindingV2>(
      IsInputChannel.InputChannelInstance,
      compiled.Lowered.IoPlan.Channels
    );
    FSharpList<IoChannelBindingV2> outputChannels = ListModule.Filter<IoChannelBindingV2>(
      IsOutputChannel.OutputChannelInstance,
      compiled.Lowered.IoPlan.Channels
    );
    FSharpList<VendorGlobalSym> physInGlobals = ListModule.Filter<VendorGlobalSym>(
      IsPhysInCategory.PhysInCategoryInstance,
      ascii.Globals
    );
    FSharpList<VendorGlobalSym> physInValidGlobals = ListModule.Filter<VendorGlobalSym>(
      IsPhysInValidCategory.PhysInValidCategoryInstance,
      ascii.Globals
    );
    FSharpList<VendorGlobalSym> physOutGlobals = ListModule.Filter<VendorGlobalSym>(
      IsPhysOutCategory.PhysOutCategoryInstance,
      ascii.Globals
    );

    // Valid-bit names are keyed so they can be looked up from a physical input global's name
    // through the same hy transform.
    FSharpMap<string, string> validBitNames = MapModule.OfList(
      ListModule.Choose<VendorGlobalSym, Tuple<string, string>>(
        IoVarNamePair.IoVarNamePairInstance,
        physInValidGlobals
      )
    );

    FSharpList<Tuple<IoChannelBindingV2, VendorGlobalSym>> inputPairs =
      hz(inputChannels, physInGlobals);
    while (inputPairs.TailOrNull != null) {
      Tuple<IoChannelBindingV2, VendorGlobalSym> inputPair = inputPairs.HeadOrDefault;
      VendorGlobalSym global = inputPair.Item2;
      IoChannelBindingV2 channel = inputPair.Item1;
      // Equal names need no translation, so they add no pair.
      if (channel.PlcSymbol != global.Name) {
        pairs.Add(new Tuple<string, string>(channel.PlcSymbol, global.Name));
      }
      FSharpOption<string> validBitOpt = channel.ValidBitSymbol;
      string validBit;
      // A missing or empty valid-bit symbol falls back to "IO_V_" plus the transformed PLC symbol.
      if (validBitOpt != null && validBitOpt.Value != "") {
        validBit = validBitOpt.Value;
      } else {
        validBit = $"IO_V_{hy(channel.PlcSymbol)}";
      }
      FSharpOption<string> asciiValidBit = MapModule.TryFind(hy(global.Name), validBitNames);
      if (asciiValidBit != null) {
        string asciiName = asciiValidBit.Value;
        // A valid-bit pair is added only when the vendor declares a matching bit whose name
        // differs from the lowered one.
        if (validBit != "" && validBit != asciiName) {
          pairs.Add(new Tuple<string, string>(validBit, asciiName));
        }
      }
      inputPairs = inputPairs.TailOrNull;
    }

    FSharpList<Tuple<IoChannelBindingV2, VendorGlobalSym>> outputPairs = hz(
      outputChannels,
      physOutGlobals
    );
    // Output channels only translate their symbol names; unlike inputs, they have no valid-bit
    // handling.
    while (outputPairs.TailOrNull != null) {
      Tuple<IoChannelBindingV2, VendorGlobalSym> outputPair = outputPairs.HeadOrDefault;
      VendorGlobalSym global = outputPair.Item2;
      IoChannelBindingV2 channel = outputPair.Item1;
      if (channel.PlcSymbol != global.Name) {
        pairs.Add(new Tuple<string, string>(channel.PlcSymbol, global.Name));
      }
      outputPairs = outputPairs.TailOrNull;
    }

    // Both maps are folded from the same pair list, using different entry adders.
    FSharpMap<string, string>
      toInner = SeqModule.Fold<Tuple<string, string>, FSharpMap<string, string>>(
        AddNameValueEntry.AddNameValueEntryInstance,
        MapModule.Empty<string, string>(),
        pairs
      );

    FSharpMap<string, string> fromInner = SeqModule.Fold<Tuple<string, string>, FSharpMap<string, string>>(
      AddValueNameEntry.AddValueNameEntryInstance,
      MapModule.Empty<string, string>(),
      pairs
    );

    return new Tuple<FSharpMap<string, string>, FSharpMap<string, string>>(
      toInner,
      fromInner
    );
  }

  /// <summary>
  /// Hands both maps and the inner runner to MappedArtifactScanRunner, which wraps the inner
  /// runner.
  /// </summary>
  internal static IArtifactScanRunner wrapMappedRunner(
    FSharpMap<string, string> toInner,
    FSharpMap<string, string> fromInner,
    IArtifactScanRunner r
  ) {
    return new MappedArtifactScanRunner(toInner, fromInner, r);
  }

  /// <summary>
  /// Returns the first generated file accepted by GeneratedFileNameMatcher for relPath. If none
  /// matches, it throws instead of returning None.
  /// </summary>
  internal static GeneratedFile findVendorFile(
    FSharpList<GeneratedFile> files,
    string relPath
  ) {
    FSharpOption<GeneratedFile> found = ListModule.TryFind<GeneratedFile>(
      new GeneratedFileNameMatcher(relPath),
      files
    );
    if (found != null) {
      GeneratedFile file = found.Value;
      return file;
    }

    throw new InvalidOperationException(
      $"Expected vendor artifact file missing: {relPath}"
    );
  }
}
