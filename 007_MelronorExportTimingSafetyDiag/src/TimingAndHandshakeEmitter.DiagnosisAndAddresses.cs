/*
 * Translates fixed English timing-diagnosis sentences and cycle-time summaries into Korean, German
 * or Japanese, resolves the I/O address shown for a call segment, and condenses and tags chart
 * traces. Address resolution flows from TrySplitBracketAddress to IsUnboundAddress, then falls
 * back to ResolveBoundAddress, which tries the segment's call spec before the work-binding maps.
 * NormalizeAddress then folds every sentinel spelling into "UNBOUND". The two Lazy maps passed in
 * by the caller are the only shared lookup state, and they are forced only when a lookup gets as
 * far as the work bindings. The language is chosen by exact ordinal comparison with "ko", "de" and
 * "ja", and any other code keeps the English text.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using CycleFormatFunc = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>;

namespace Melronor.Export.TimingSafetyDiag {
  public static partial class TimingAndHandshakeEmitter {
    /// <summary>
    /// Returns a translation only when diag equals one of the known English sentences exactly. The
    /// one exception is the Korean zone-capacity sentence, which is rewritten piece by piece from
    /// its prefix. Any diag that does not match comes back unchanged, and so does any lang other
    /// than "ko", "de" or "ja", including null. Each language has its own set of sentences, so the
    /// same input can be translated for one language and left in English for another.
    /// </summary>
    internal static string localizeTimingDiagnosis(string lang, string diag) {
      if (string.Equals(lang, "ko")) {
        // The comparisons are ordinal and case-sensitive, so a change of a single character in the
        // English text, including the final period, makes it fall through untranslated.
        if (string.Equals(diag, "Source-derived engineering scenario. Software execution and physical acceptance: NOT_RUN.")) {
          return "원본 IR 파생 엔지니어링 시나리오입니다. 소프트웨어 실행 및 현장 실물 인수: NOT_RUN.";
        }
        else {
          if (string.Equals(diag, "Cycle-1 unrolled engineering scenario delimited at =|> reset-to-entry boundary. Software execution and physical acceptance: NOT_RUN.")) {
            return "=|> 순환 복귀 경계에서 분리한 1-사이클 전개(Cycle-1 Unrolled) 시나리오입니다. 실행 및 현장 인수: NOT_RUN.";
          }
          else {
            if (string.Equals(diag, "Injected pre-lit completion sensor: start permission blocked.")) {
              return "사전 점등 완료센서 주입(DS2-HS01): 기동 허가 즉시 차단.";
            }
            else {
              if (string.Equals(diag, "Injected opposing sensors simultaneously ON: exclusion fault; commands cut off.")) {
                return "상반 센서 동시 ON 주입(DS2-HS02): 상호배타 고장으로 출력 지령 즉시 차단.";
              }
              else {
                if (string.Equals(diag, "Injected absent feedback: watchdog timeout; completion and handover blocked.")) {
                  return "완료 피드백 누락 주입(DS2-HS03): 워치독 초과로 완료 및 차기 공정 인계 차단.";
                }
                else {
                  if (string.Equals(diag, "Injected feedback loss after Finish: position-loss diagnostic and permission removed.")) {
                    return "완료(Finish) 후 피드백 이탈 주입(DS2-HS04): 위치이탈 진단 발생 및 운전허가 해제.";
                  }
                  else {
                    // The handshake re-entry sentence is translated only in this Korean branch;
                    // under "de" and "ja" it is returned in English.
                    if (string.Equals(diag, "Injected handshake re-entry collision: target device work remained Finish without 'reuse completed'; re-entry call blocked (DS2-HS05).")) {
                      return "핸드셰이크 재진입 충돌 주입(DS2-HS05): 대상 Work 미복귀(reuse completed 미선언)로 재호출 차단.";
                    }
                    else {
                      if (string.Equals(diag, "Nominal feedback exceeds the IR watchdog; timeout blocks completion. Check the source timing contract.")) {
                        return "공칭 응답시간이 IR 워치독 한계를 초과하여 완료가 차단됩니다. 시간 계약을 점검하십시오.";
                      }
                      else {
                        if (string.Equals(diag, "Four-phase nominal engineering scenario; action latch/pulse behavior is preserved. Runtime and physical acceptance NOT_RUN.")) {
                          return "4-Phase 공칭 엔지니어링 시나리오(Latch/Pulse 동작 유지). 런타임 및 현장 인수: NOT_RUN.";
                        }
                        else {
                          // Under "ko", a null diag fails every Equals check and reaches
                          // StartsWith, so callers must pass non-null text here.
                          if (diag.StartsWith("Zone mutual-exclusion capacity=", global::System.StringComparison.Ordinal)) {
                            // Three ordinal Replace calls swap the fixed pieces and keep the
                            // numbers in place. For example, "Zone mutual-exclusion capacity=2
                            // schedule across 3 member(s); runtime and physical acceptance
                            // NOT_RUN." becomes "간섭구역(Zone) 정원=2 스케줄 (멤버 3건); 런타임 및 현장 인수:
                            // NOT_RUN.". Any piece whose wording differs is left in English.
                            return diag.Replace("Zone mutual-exclusion capacity=", "간섭구역(Zone) 정원=").Replace(" schedule across ", " 스케줄 (멤버 ").Replace(" member(s); runtime and physical acceptance NOT_RUN.", "건); 런타임 및 현장 인수: NOT_RUN.");
                          }
                          else {
                            // Korean has no entries for the origin-verification or
                            // three-scan-delay sentences, so they reach this line and stay in
                            // English.
                            return diag;
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      else {
        if (string.Equals(lang, "de")) {
          if (string.Equals(diag, "Source-derived engineering scenario. Software execution and physical acceptance: NOT_RUN.")) {
            return "Quellabgeleitetes Engineering-Szenario. Softwareausführung und Anlagenabnahme: NOT_RUN.";
          }
          else {
            if (string.Equals(diag, "Cycle-1 unrolled engineering scenario delimited at =|> reset-to-entry boundary. Software execution and physical acceptance: NOT_RUN.")) {
              return "Zyklus-1-Abwicklung an =|>-Rücksetzgrenze getrennt. Softwareausführung und Anlagenabnahme: NOT_RUN.";
            }
            else {
              if (string.Equals(diag, "Injected pre-lit completion sensor: start permission blocked.")) {
                return "Eingeprägter vorab aktiver Endlagensensor: Startfreigabe gesperrt.";
              }
              else {
                if (string.Equals(diag, "Injected opposing sensors simultaneously ON: exclusion fault; commands cut off.")) {
                  return "Eingeprägte Gegensensoren gleichzeitig EIN: Ausschlussfehler; Befehle abgeschaltet.";
                }
                else {
                  if (string.Equals(diag, "Injected absent feedback: watchdog timeout; completion and handover blocked.")) {
                    return "Eingeprägtes fehlendes Rückmeldesignal: Watchdog-Timeout; Abschluss und Übergabe gesperrt.";
                  }
                  else {
                    if (string.Equals(diag, "Injected feedback loss after Finish: position-loss diagnostic and permission removed.")) {
                      return "Eingeprägter Signalverlust nach Finish: Positionsverlust-Diagnose und Freigabeentzug.";
                    }
                    else {
                      // The origin-verification and three-scan-delay sentences are translated
                      // under "de" and "ja" only. The German branch has no zone-capacity rule, so
                      // that sentence stays in English.
                      if (string.Equals(diag, "Injected failed origin verification: origin permission absent; start blocked.")) {
                        return "Eingeprägte fehlgeschlagene Referenzprüfung: Grundstellungsfreigabe fehlt; Start gesperrt.";
                      }
                      else {
                        if (string.Equals(diag, "Injected three-scan feedback delay: completion follows feedback plus commit scan.")) {
                          return "Eingeprägte 3-Zyklus-Rückmeldeverzögerung: Abschluss folgt Rückmeldung plus Commit-Zyklus.";
                        }
                        else {
                          if (string.Equals(diag, "Nominal feedback exceeds the IR watchdog; timeout blocks completion. Check the source timing contract.")) {
                            return "Nominale Rückmeldung überschreitet IR-Watchdog; Timeout sperrt Abschluss. Zeitvertrag prüfen.";
                          }
                          else {
                            if (string.Equals(diag, "Four-phase nominal engineering scenario; action latch/pulse behavior is preserved. Runtime and physical acceptance NOT_RUN.")) {
                              return "Vierphasiges Nominal-Szenario; Latch-/Impulsverhalten erhalten. Laufzeit-/Anlagenabnahme NOT_RUN.";
                            }
                            else {
                              return diag;
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        else {
          if (string.Equals(lang, "ja")) {
            if (string.Equals(diag, "Source-derived engineering scenario. Software execution and physical acceptance: NOT_RUN.")) {
              return "ソース派生エンジニアリングシナリオ。ソフトウェア実行および実機検収: NOT_RUN。";
            }
            else {
              if (string.Equals(diag, "Cycle-1 unrolled engineering scenario delimited at =|> reset-to-entry boundary. Software execution and physical acceptance: NOT_RUN.")) {
                return "=|> 循環復帰境界で分離した第1サイクル展開シナリオ。ソフトウェア実行および実機検収: NOT_RUN。";
              }
              else {
                if (string.Equals(diag, "Injected pre-lit completion sensor: start permission blocked.")) {
                  return "事前点灯完了センサ注入: 起動許可遮断。";
                }
                else {
                  if (string.Equals(diag, "Injected opposing sensors simultaneously ON: exclusion fault; commands cut off.")) {
                    return "反対側センサ同時 ON 注入: 相互排他故障により指令遮断。";
                  }
                  else {
                    if (string.Equals(diag, "Injected absent feedback: watchdog timeout; completion and handover blocked.")) {
                      return "完了フィードバック欠落注入: ウォッチドッグ超過により完了・次工程引継遮断。";
                    }
                    else {
                      if (string.Equals(diag, "Injected feedback loss after Finish: position-loss diagnostic and permission removed.")) {
                        return "Finish 後のフィードバック喪失注入: 位置喪失診断および許可解除。";
                      }
                      else {
                        if (string.Equals(diag, "Injected failed origin verification: origin permission absent; start blocked.")) {
                          return "原点未確認注入: 原点復帰許可なしにより起動遮断。";
                        }
                        else {
                          if (string.Equals(diag, "Injected three-scan feedback delay: completion follows feedback plus commit scan.")) {
                            return "3スキャン応答遅延注入: フィードバック到達+コミットスキャン後に完了。";
                          }
                          else {
                            if (string.Equals(diag, "Nominal feedback exceeds the IR watchdog; timeout blocks completion. Check the source timing contract.")) {
                              return "公称応答が IR ウォッチドッグを超過し完了遮断。ソースの時間契約を確認してください。";
                            }
                            else {
                              if (string.Equals(diag, "Four-phase nominal engineering scenario; action latch/pulse behavior is preserved. Runtime and physical acceptance NOT_RUN.")) {
                                return "4フェーズ公称エンジニアリングシナリオ (Latch/Pulse 動作保持)。実機検収 NOT_RUN。";
                              }
                              else {
                                return diag;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          else {
            // Any other language code, for example "en" or a differently cased "KO", returns the
            // English diagnosis untouched.
            return diag;
          }
        }
      }
    }

    /// <summary>
    /// Blank input and the two sentinel spellings always count as unbound. For any other string the
    /// decision is left to IoChannelPlan.isSyntheticInternalAddress.
    /// </summary>
    internal static bool IsUnboundAddress(string s) {
      // IsNullOrWhiteSpace also catches null, so null never reaches isSyntheticInternalAddress.
      // The sentinel checks are case-sensitive, so "unbound" in lower case is left to that
      // external test.
      if (!string.IsNullOrWhiteSpace(s)) return string.Equals(s, "logical/unbound") || string.Equals(s, "UNBOUND") ? true : global::Melronor.Export.Abstractions.IoChannelPlan.isSyntheticInternalAddress(s);
      else return true;
    }

    /// <summary>
    /// Maps blank input and both sentinels to the single spelling "UNBOUND". It does not consult
    /// isSyntheticInternalAddress, so other strings pass through unchanged.
    /// </summary>
    internal static string NormalizeAddress(string a) {
      // The sentinel match here is exact and case-sensitive as well. A string that
      // IsUnboundAddress reports as unbound only through isSyntheticInternalAddress can therefore
      // leave this method unchanged rather than as "UNBOUND".
      return string.IsNullOrWhiteSpace(a) || string.Equals(a, "logical/unbound") || string.Equals(a, "UNBOUND") ? "UNBOUND" : a;
    }

    /// <summary>
    /// Rvelteria order: the explicit address on the call spec, then the first channel picked from
    /// its parsed I/O specs, then the work bindings found through qual. "UNBOUND" is returned when
    /// none of these yields a value.
    /// </summary>
    internal static string ResolveBoundAddress(global::System.Lazy<FSharpMap<string, global::System.Tuple<FSharpList<string>, FSharpList<string>>>> workIo, global::System.Lazy<FSharpMap<string, global::Melronor.Ir.IrWork>> workByQual, global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Segment seg, bool wantOutput, string qual, Microsoft.FSharp.Core.Unit unitVar) {
      FSharpOption<string> found;
      var matchValue = seg.call;
      if (matchValue != null) {
        var spec = matchValue.Value;
        // The I/O specs are parsed even when an explicit address exists. The parsed lists are
        // consulted only when that explicit address is absent.
        var parsed = global::Melronor.Core.StructuredIoSpec.parseSpecs(spec.IoSpecs);
        if (wantOutput) {
          var matchValue0 = spec.ActuatorOutputAddressOpt;
          if (matchValue0 != null) {
            found = matchValue0;
          }
          else {
            var outputSpecs = parsed.Outputs;
            // TryPick runs the selector over the output specs in order and keeps the first result
            // it returns; if it yields nothing, found stays None.
            var pickedOutput = global::Microsoft.FSharp.Collections.ListModule.TryPick<global::Melronor.Core.AstOutputSpec, string>(TimingAndHandshakeEmitter.OutputChannelSelector.Instance, outputSpecs);
            found = pickedOutput;
          }
        }
        else {
          var matchValue1 = spec.SensorInputAddressOpt;
          if (matchValue1 != null) {
            found = matchValue1;
          }
          else {
            var inputSpecs = parsed.Inputs;
            var pickedInput = global::Microsoft.FSharp.Collections.ListModule.TryPick<global::Melronor.Core.AstInputSpec, string>(TimingAndHandshakeEmitter.InputChannelSelector.Instance, inputSpecs);
            found = pickedInput;
          }
        }
      }
      else {
        // Without a call spec there is no direct candidate, and the search goes straight to the
        // work bindings.
        found = null;
      }
      var directName = found;
      if (directName != null) {
        var concreteDirect = directName.Value;
        // A direct candidate that counts as unbound does not end the search. Rvelteria falls
        // through to the work-binding lookup.
        if (!global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.IsUnboundAddress(concreteDirect)) {
          var concrete = directName.Value;
          return concrete;
        }
      }
      // This is the first point where workByQual.Value is read, so the lazy map is built only when
      // no usable direct address was found.
      var matchValue2 = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(qual, workByQual.Value);
      if (matchValue2 != null) {
        var sink = matchValue2;
        var work = sink.Value;
        var byWork = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::System.Tuple<FSharpList<string>, FSharpList<string>>>(work.Id, workIo.Value);
        // A work that has no entry in workIo is treated as having empty input and output lists,
        // which leads to the "UNBOUND" result below.
        var binding = byWork != null ? byWork.Value : new global::System.Tuple<FSharpList<string>, FSharpList<string>>(FSharpList<string>.Empty, FSharpList<string>.Empty);
        var inputs = binding.Item1;
        var outputs = binding.Item2;
        FSharpList<string> matchValue3;
        if (wantOutput) {
          matchValue3 = outputs;
        }
        else {
          matchValue3 = inputs;
        }
        var values = matchValue3;
        // The first binding value that the predicate accepts is returned as found; it is not
        // passed through IsUnboundAddress or NormalizeAddress here.
        var v = global::Microsoft.FSharp.Collections.ListModule.TryFind<string>(TimingAndHandshakeEmitter.StringNotPredicate.Instance, values);
        if (v != null) {
          return v.Value;
        }
        else {
          return "UNBOUND";
        }
      }
      // Reached when qual names no work in workByQual.
      return "UNBOUND";
    }

    /// <summary>
    /// Splits a name of the form qual + prefixSuffix + " [" + address + "]" into a display name and
    /// an address. For example, rawName "Cell.A_Q [Y10]" with prefixSuffix "_Q" finds the marker
    /// "_Q [" at index 6. That gives qual "Cell.A", and rawSupplied starts at 6 + 4 = 10 with
    /// length 14 - 6 - 4 - 1 = 3, which is "Y10". The result is Some("Cell.A_Q", Some "Y10"). A
    /// marker at index 0, a missing marker or a missing closing bracket returns None, here null.
    /// IndexOf uses the first occurrence of the marker.
    /// </summary>
    internal static FSharpOption<global::System.Tuple<string, FSharpOption<string>>> TrySplitBracketAddress(global::System.Lazy<FSharpMap<string, global::System.Tuple<FSharpList<string>, FSharpList<string>>>> workIo, global::System.Lazy<FSharpMap<string, global::Melronor.Ir.IrWork>> workByQual, global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Segment seg, string rawName, string prefixSuffix, bool wantOutput) {
      var marker = prefixSuffix + " [";
      var index = rawName.IndexOf(marker, global::System.StringComparison.Ordinal);
      if (index > 0 && rawName.EndsWith("]", global::System.StringComparison.Ordinal)) {
        var qual = rawName.Substring(0, index);
        var rawSupplied = rawName.Substring(index + marker.Length, rawName.Length - index - marker.Length - 1);
        string resolved;
        // An unbound bracket value such as "[UNBOUND]" or "[ ]" is replaced by the address that
        // ResolveBoundAddress finds for qual. That address may itself be "UNBOUND".
        if (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.IsUnboundAddress(rawSupplied)) {
          resolved = global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.ResolveBoundAddress(workIo, workByQual, seg, wantOutput, qual, null);
        }
        else {
          resolved = rawSupplied;
        }
        var supplied = resolved;
        // The address is normalized last, so both the sentinel spellings and a blank binding value
        // come out as "UNBOUND".
        return FSharpOption<global::System.Tuple<string, FSharpOption<string>>>.Some(new global::System.Tuple<string, FSharpOption<string>>(qual + prefixSuffix, FSharpOption<string>.Some(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.NormalizeAddress(supplied))));
      }
      return null;
    }

    /// <summary>
    /// Walks the F# list node by node and compares each element with value by ordinal string
    /// equality. It returns true at the first match and false for an empty list or when nothing
    /// matches.
    /// </summary>
    internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1) {
      // On an F# list only the empty terminal node has a null tail, so this condition stops after
      // the last real element has been checked.
      while (xs1.TailOrNull != null) {
        var x = xs1.HeadOrDefault;
        if (string.Equals(value, x)) return true;
        xs1 = xs1.TailOrNull;
      }
      return false;
    }

    /// <summary>
    /// When the chart has a fault (FaultText other than "NONE"), every trace is kept as is.
    /// Otherwise the traces that DiagTraceFilter accepts are kept and split into safety interlocks
    /// and the rest. Two or more interlocks are replaced by one summary trace placed after all
    /// other traces. With zero or one interlock, the filtered list is returned in its original
    /// order. In both of those cases, traces that the filter rejects are dropped.
    /// </summary>
    internal static FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace> CollapseInterlockTraces(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart c) {
      if (!string.Equals(c.FaultText, "NONE")) {
        return c.TraceList;
      }
      else {
        var declaredInterlocks = global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>(TimingAndHandshakeEmitter.DiagTraceFilter.Instance, c.TraceList);
        var matchValue = global::Microsoft.FSharp.Collections.ListModule.Partition<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>(TimingAndHandshakeEmitter.SafetyTraceSelector.Instance, declaredInterlocks);
        var interlocks = matchValue.Item1;
        var nonInterlocks = matchValue.Item2;
        if (interlocks.Length > 1) {
          // For example, three interlock traces produce the label "Interlocks (3 declared guards =
          // OK)".
          var summaryLabel = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<int, string>, global::Microsoft.FSharp.Core.Unit, string, string, int>("Interlocks (%d declared guards = OK)")).Invoke(interlocks.Length);
          // The summary uses the role "SAFETY", which RoleTagAndColor maps to the "SAFE" tag. Its
          // samples are two points, both at time 0.0: first false, then true.
          var safetySummary = new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace(summaryLabel, "SAFETY", global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, bool>>.Cons(new global::System.Tuple<double, bool>(0.0, false), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, bool>>.Cons(new global::System.Tuple<double, bool>(0.0, true), FSharpList<global::System.Tuple<double, bool>>.Empty)));
          return global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>(nonInterlocks, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>.Cons(safetySummary, FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>.Empty));
        }
        else {
          return declaredInterlocks;
        }
      }
    }

    /// <summary>
    /// Maps a trace role to a short tag and one of the supplied colors. The match is exact and
    /// case-sensitive, so any unrecognized role, including null, falls to "PLAN" with slate.
    /// </summary>
    internal static global::System.Tuple<string, global::Melronor.Export.Abstractions.PdfColor> RoleTagAndColor(global::Melronor.Export.Abstractions.PdfColor teal, global::Melronor.Export.Abstractions.PdfColor blue, global::Melronor.Export.Abstractions.PdfColor slate, global::Melronor.Export.Abstractions.PdfColor emerald, global::Melronor.Export.Abstractions.PdfColor crimson, string role) {
      if (string.Equals(role, "ACTION_OUT")) {
        return new global::System.Tuple<string, global::Melronor.Export.Abstractions.PdfColor>("OUT", teal);
      }
      else {
        if (string.Equals(role, "ACTION_IN")) {
          return new global::System.Tuple<string, global::Melronor.Export.Abstractions.PdfColor>("IN", blue);
        }
        else {
          if (string.Equals(role, "SAFETY")) {
            return new global::System.Tuple<string, global::Melronor.Export.Abstractions.PdfColor>("SAFE", emerald);
          }
          else {
            if (string.Equals(role, "DIAG")) {
              return new global::System.Tuple<string, global::Melronor.Export.Abstractions.PdfColor>("DIAG", crimson);
            }
            else {
              return new global::System.Tuple<string, global::Melronor.Export.Abstractions.PdfColor>("PLAN", slate);
            }
          }
        }
      }
    }

    internal static string FormatCycleTimeSummary(string lang, double scan, FSharpOption<global::System.Tuple<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime, string>> qOpt, Microsoft.FSharp.Core.Unit unitVar) {
      // qOpt must hold a value. An F# None is null here, so reading Value would throw.
      var qTuple = qOpt.Value;
      var status = qTuple.Item2;
      var q = qTuple.Item1;
      // Only the status "ROUND_BACK_EDGE_DELIMITED" adds the " [=|> Cycle-1]" suffix; any other
      // status adds nothing.
      var roundSuffix = string.Equals(status, "ROUND_BACK_EDGE_DELIMITED") ? " [=|> Cycle-1]" : "";
      // The "0.###" pattern with the invariant culture keeps up to three decimals and drops
      // trailing zeros. For example, 37.5 gives "37.5", 40.0 gives "40" and 12.34567 gives
      // "12.346", always with a period as the decimal separator.
      var nominalText = q.nominalPhysicalCtMs.ToString("0.###", CultureInfo.InvariantCulture);
      var quantizedText = q.scanQuantizedCtMs.ToString("0.###", CultureInfo.InvariantCulture);
      var scanText = scan.ToString("0.###", CultureInfo.InvariantCulture);
      if (string.Equals(lang, "ko")) {
        // Each language builds a five-argument printf format whose slots are filled in order with
        // nominal, quantized, hops, scan and suffix. The format is wrapped in a language-specific
        // function object, and InvokeFast applies all five arguments.
        var format = PrintfModule.PrintFormatToStringThen<CycleFormatFunc>(new PrintfFormat<CycleFormatFunc, Unit, string, string, global::System.Tuple<string, string, int, string, string>>("NominalPhysicalCT %s ms | ScanQuantizedCT %s ms (임계 홉 %d회 x 스캔 %s ms)%s"));
        return FSharpFunc<string, string>.InvokeFast<int, string, string, string>(new TimingAndHandshakeEmitter.KoreanTimingFormat(format), nominalText, quantizedText, q.criticalHops, scanText, roundSuffix);
      }
      else {
        if (string.Equals(lang, "de")) {
          var format = PrintfModule.PrintFormatToStringThen<CycleFormatFunc>(new PrintfFormat<CycleFormatFunc, Unit, string, string, global::System.Tuple<string, string, int, string, string>>("NominalPhysicalCT %s ms | ScanQuantizedCT %s ms (%d kritische Hops x %s ms Zyklus)%s"));
          return FSharpFunc<string, string>.InvokeFast<int, string, string, string>(new TimingAndHandshakeEmitter.GermanTimingFormat(format), nominalText, quantizedText, q.criticalHops, scanText, roundSuffix);
        }
        else {
          if (string.Equals(lang, "ja")) {
            var format = PrintfModule.PrintFormatToStringThen<CycleFormatFunc>(new PrintfFormat<CycleFormatFunc, Unit, string, string, global::System.Tuple<string, string, int, string, string>>("NominalPhysicalCT %s ms | ScanQuantizedCT %s ms (臨界ホップ %d回 x スキャン %s ms)%s"));
            return FSharpFunc<string, string>.InvokeFast<int, string, string, string>(new TimingAndHandshakeEmitter.JapaneseTimingFormat(format), nominalText, quantizedText, q.criticalHops, scanText, roundSuffix);
          }
          else {
            // Any lang other than "ko", "de" or "ja" gets the English layout. For example, nominal
            // 37.5, quantized 40, 4 hops, scan 10 and no suffix give "NominalPhysicalCT 37.5 ms |
            // ScanQuantizedCT 40 ms (4 critical hops x 10 ms scan)".
            var format = PrintfModule.PrintFormatToStringThen<CycleFormatFunc>(new PrintfFormat<CycleFormatFunc, Unit, string, string, global::System.Tuple<string, string, int, string, string>>("NominalPhysicalCT %s ms | ScanQuantizedCT %s ms (%d critical hops x %s ms scan)%s"));
            return FSharpFunc<string, string>.InvokeFast<int, string, string, string>(new TimingAndHandshakeEmitter.CurriedLoadPageStep(format), nominalText, quantizedText, q.criticalHops, scanText, roundSuffix);
          }
        }
      }
    }
  }
}
