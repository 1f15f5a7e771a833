/*
 * Orders, hashes and compares operator lamp records field by field, and adds small helpers for an
 * operator session: string membership tests on F# lists, memoised fault and empty-scan-input
 * lookups, interlock guard evaluation and expression term formatting. The system-lamp comparers
 * form a chain: the Groups step checks four flags and hands ties to the Flags step, which checks
 * four more and hands ties to the Primary step for the counters. The "From" variants run the same
 * chain but take the previous stage's result n as an extra argument. The two cache helpers keep
 * state only in the ref cell each caller passes in, so the caller must reuse that cell across
 * calls for caching to happen.
 */
#nullable disable

namespace PlantFeatures;

using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

internal static partial class ApiRequestFilters
{

    /// <summary>
    /// Continues an API lamp comparison after an earlier key. A positive n is returned unchanged;
    /// when n is zero it compares note, requestId, doneCount and queued in that order. For example,
    /// with n = 0, equal notes and request ids, and doneCount 3 vs 7, it returns -1.
    /// </summary>
    internal static int CompareApiLampsFrom(Melronor.Runtime.OperatorApiLamp @this, Melronor.Runtime.OperatorApiLamp obj, int n, Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0)
        return n;
      else {
        int byNote;
        // CompareOrdinal compares UTF-16 code units, so the result does not depend on culture. It
        // may return any negative or positive number, not just -1 or 1, and a null string sorts
        // before any non-null string.
        byNote = System.String.CompareOrdinal(@this.note, obj.note);
        if (byNote < 0)
          return byNote;
        else if (byNote > 0)
          return byNote;
        else {
          int byRequest = System.String.CompareOrdinal(@this.requestId, obj.requestId);
          if (byRequest < 0)
            return byRequest;
          else if (byRequest > 0)
            return byRequest;
          else {
            int byDone;
            int left = @this.doneCount;
            int right = obj.doneCount;
            // The (a > b) - (a < b) form yields exactly -1, 0 or 1 and cannot overflow the way
            // left - right could. For example, int.MinValue vs 1 gives -1 here rather than a
            // wrapped positive difference.
            byDone = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (byDone < 0)
              return byDone;
            else if (byDone > 0)
              return byDone;
            else {
              left = @this.queued;
              right = obj.queued;
              return (left > right ? 1 : 0) - (left < right ? 1 : 0);
            }
          }
        }
      }
    }

    /// <summary>
    /// Full ordering of API lamps: code first, then note, requestId, doneCount and queued. Each tie
    /// passes to the next key, and the first non-zero result decides.
    /// </summary>
    internal static int CompareApiLamps(Melronor.Runtime.OperatorApiLamp @this, Melronor.Runtime.OperatorApiLamp objTemp, Microsoft.FSharp.Core.Unit unitVar) {
      int byCode = System.String.CompareOrdinal(@this.code, objTemp.code);
      if (byCode < 0)
        return byCode;
      else if (byCode > 0)
        return byCode;
      else {
        int byNote = System.String.CompareOrdinal(@this.note, objTemp.note);
        if (byNote < 0)
          return byNote;
        else if (byNote > 0)
          return byNote;
        else {
          int byRequest = System.String.CompareOrdinal(@this.requestId, objTemp.requestId);
          if (byRequest < 0)
            return byRequest;
          else if (byRequest > 0)
            return byRequest;
          else {
            int byDone;
            int left = @this.doneCount;
            int right = objTemp.doneCount;
            byDone = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (byDone < 0)
              return byDone;
            else if (byDone > 0)
              return byDone;
            else {
              left = @this.queued;
              right = objTemp.queued;
              return (left > right ? 1 : 0) - (left < right ? 1 : 0);
            }
          }
        }
      }
    }

    /// <summary>
    /// Folds seven lamp fields into one int in the fixed order queued, doneCount, requestId, note,
    /// code, state, apiId. Each step adds the field value to the same constant plus hash shifted
    /// left 6 and right 2, so reordering the steps changes the hashes. Trace: starting from 0 with
    /// queued = 5, the first step gives -1640531527 + 5 = -1640531522.
    /// </summary>
    internal static int HashApiLamp(Melronor.Runtime.OperatorApiLamp @this, Microsoft.FSharp.Core.Unit unitVar) {
      int hash = 0;
      // In C#'s default unchecked context these additions and the left shift wrap on overflow
      // instead of throwing. The right shift is arithmetic, so a negative intermediate hash stays
      // negative.
      hash = -1640531527 + (@this.queued + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.doneCount + ((hash << 6) + (hash >> 2)));
      string text = @this.requestId;
      int requestIdHash;
      if (text == null)
        requestIdHash = 0;
      else
        requestIdHash = text.GetHashCode();
      // A null string contributes 0 here, so a null field and a string whose hash code is 0 mix in
      // the same way.
      hash = -1640531527 + (requestIdHash + ((hash << 6) + (hash >> 2)));
      text = @this.note;
      int noteHash;
      if (text == null)
        noteHash = 0;
      else
        noteHash = text.GetHashCode();
      hash = -1640531527 + (noteHash + ((hash << 6) + (hash >> 2)));
      text = @this.code;
      int codeHash;
      if (text == null)
        codeHash = 0;
      else
        codeHash = text.GetHashCode();
      hash = -1640531527 + (codeHash + ((hash << 6) + (hash >> 2)));
      text = @this.state;
      int stateHash;
      if (text == null)
        stateHash = 0;
      else
        stateHash = text.GetHashCode();
      hash = -1640531527 + (stateHash + ((hash << 6) + (hash >> 2)));
      text = @this.apiId;
      int apiIdHash;
      if (text == null)
        apiIdHash = 0;
      else
        apiIdHash = text.GetHashCode();
      hash = -1640531527 + (apiIdHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Last stage of the system-lamp ordering: paused, then prodCount, lastCtMs and scan. A tie on
    /// all four returns 0.
    /// </summary>
    internal static int CompareSystemLampsPrimary(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps obj,
      Microsoft.FSharp.Core.Unit unitVar) {
      int byPaused;
      bool paused = @this.paused;
      bool otherPaused = obj.paused;
      // Booleans order false before true: paused true against false gives 1 - 0 = 1.
      byPaused = (paused ? 1 : 0) - (otherPaused ? 1 : 0);
      if (byPaused < 0)
        return byPaused;
      else if (byPaused > 0)
        return byPaused;
      else {
        int order;
        int left = @this.prodCount;
        int right = obj.prodCount;
        order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (order < 0)
          return order;
        else if (order > 0)
          return order;
        else {
          left = @this.lastCtMs;
          right = obj.lastCtMs;
          order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
          if (order < 0)
            return order;
          else if (order > 0)
            return order;
          else {
            left = @this.scan;
            right = obj.scan;
            return (left > right ? 1 : 0) - (left < right ? 1 : 0);
          }
        }
      }
    }

    /// <summary>
    /// Middle stage of the system-lamp ordering: estop, estopSwitch, alarm and alarmAcked in that
    /// order. A full tie falls through to the counter stage.
    /// </summary>
    internal static int CompareSystemLampsFlags(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps obj,
      Microsoft.FSharp.Core.Unit unitVar) {
      int byEstop;
      bool estop = @this.estop;
      bool otherEstop = obj.estop;
      byEstop = (estop ? 1 : 0) - (otherEstop ? 1 : 0);
      if (byEstop < 0)
        return byEstop;
      else if (byEstop > 0)
        return byEstop;
      else {
        bool estopSwitch = @this.estopSwitch;
        bool otherEstopSwitch = obj.estopSwitch;
        int bySwitch = (estopSwitch ? 1 : 0) - (otherEstopSwitch ? 1 : 0);
        if (bySwitch < 0)
          return bySwitch;
        else if (bySwitch > 0)
          return bySwitch;
        else {
          bool alarm = @this.alarm;
          bool otherAlarm = obj.alarm;
          int byAlarm = (alarm ? 1 : 0) - (otherAlarm ? 1 : 0);
          if (byAlarm < 0)
            return byAlarm;
          else if (byAlarm > 0)
            return byAlarm;
          else {
            bool alarmAcked = @this.alarmAcked;
            bool otherAlarmAcked = obj.alarmAcked;
            int byAcked = (alarmAcked ? 1 : 0) - (otherAlarmAcked ? 1 : 0);
            if (byAcked < 0)
              return byAcked;
            else if (byAcked > 0)
              return byAcked;
            else
              return CompareSystemLampsPrimary(@this, obj, null);
          }
        }
      }
    }

    /// <summary>
    /// Entry point of the system-lamp ordering: ready, running, autoRun and atOrigin, then
    /// CompareSystemLampsFlags. The complete key order is these four flags, the four estop and
    /// alarm flags, then paused and the three counters.
    /// </summary>
    internal static int CompareSystemLampsGroups(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps obj,
      Microsoft.FSharp.Core.Unit unitVar) {
      int byReady;
      bool ready = @this.ready;
      bool otherReady = obj.ready;
      byReady = (ready ? 1 : 0) - (otherReady ? 1 : 0);
      if (byReady < 0)
        return byReady;
      else if (byReady > 0)
        return byReady;
      else {
        bool running = @this.running;
        bool otherRunning = obj.running;
        int byRunning = (running ? 1 : 0) - (otherRunning ? 1 : 0);
        if (byRunning < 0)
          return byRunning;
        else if (byRunning > 0)
          return byRunning;
        else {
          bool autoRun = @this.autoRun;
          bool otherAutoRun = obj.autoRun;
          int byAutoRun = (autoRun ? 1 : 0) - (otherAutoRun ? 1 : 0);
          if (byAutoRun < 0)
            return byAutoRun;
          else if (byAutoRun > 0)
            return byAutoRun;
          else {
            bool atOrigin = @this.atOrigin;
            bool otherAtOrigin = obj.atOrigin;
            int byOrigin = (atOrigin ? 1 : 0) - (otherAtOrigin ? 1 : 0);
            if (byOrigin < 0)
              return byOrigin;
            else if (byOrigin > 0)
              return byOrigin;
            else
              return CompareSystemLampsFlags(@this, obj, null);
          }
        }
      }
    }

    /// <summary>
    /// Same key order as CompareSystemLampsPrimary, but takes the previous stage's result n. A
    /// positive n is returned as is; only n = 0 leads to comparing paused, prodCount, lastCtMs and
    /// scan.
    /// </summary>
    internal static int CompareSystemLampsFrom(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps objTemp,
      int n,
      Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0)
        return n;
      else {
        int byPaused;
        bool paused = @this.paused;
        bool otherPaused = objTemp.paused;
        byPaused = (paused ? 1 : 0) - (otherPaused ? 1 : 0);
        if (byPaused < 0)
          return byPaused;
        else if (byPaused > 0)
          return byPaused;
        else {
          int order;
          int left = @this.prodCount;
          int right = objTemp.prodCount;
          order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
          if (order < 0)
            return order;
          else if (order > 0)
            return order;
          else {
            left = @this.lastCtMs;
            right = objTemp.lastCtMs;
            order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (order < 0)
              return order;
            else if (order > 0)
              return order;
            else {
              left = @this.scan;
              right = objTemp.scan;
              return (left > right ? 1 : 0) - (left < right ? 1 : 0);
            }
          }
        }
      }
    }

    /// <summary>
    /// Threaded counterpart of CompareSystemLampsFlags. A negative result returns at once, while a
    /// positive one is carried through CompareSystemLampsFrom rather than returned here.
    /// </summary>
    internal static int CompareSystemLampsFlagsFrom(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps objTemp,
      int n,
      Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0)
        return n;
      else {
        int byEstop;
        bool estop = @this.estop;
        bool otherEstop = objTemp.estop;
        byEstop = (estop ? 1 : 0) - (otherEstop ? 1 : 0);
        if (byEstop < 0)
          return byEstop;
        else if (byEstop > 0)
          return byEstop;
        else {
          bool estopSwitch = @this.estopSwitch;
          bool otherEstopSwitch = objTemp.estopSwitch;
          int bySwitch = (estopSwitch ? 1 : 0) - (otherEstopSwitch ? 1 : 0);
          if (bySwitch < 0)
            return bySwitch;
          else if (bySwitch > 0)
            return bySwitch;
          else {
            bool alarm = @this.alarm;
            bool otherAlarm = objTemp.alarm;
            int byAlarm = (alarm ? 1 : 0) - (otherAlarm ? 1 : 0);
            if (byAlarm < 0)
              return byAlarm;
            else if (byAlarm > 0)
              return byAlarm;
            else {
              bool alarmAcked = @this.alarmAcked;
              bool otherAlarmAcked = objTemp.alarmAcked;
              int byAcked = (alarmAcked ? 1 : 0) - (otherAlarmAcked ? 1 : 0);
              // Past this test byAcked is 0 or positive. CompareSystemLampsFrom returns a positive
              // value unchanged and compares the counters only when it is 0.
              if (byAcked < 0)
                return byAcked;
              else
                return CompareSystemLampsFrom(@this, objTemp, byAcked, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Threaded entry of the system-lamp ordering, with the same key order as
    /// CompareSystemLampsGroups. For example, with n = 0, equal ready and running, and autoRun
    /// false vs true, it returns -1 before any later key is read.
    /// </summary>
    internal static int CompareSystemLampsGroupsFrom(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps objTemp,
      int n,
      Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0)
        return n;
      else {
        int byReady;
        bool ready = @this.ready;
        bool otherReady = objTemp.ready;
        byReady = (ready ? 1 : 0) - (otherReady ? 1 : 0);
        if (byReady < 0)
          return byReady;
        else if (byReady > 0)
          return byReady;
        else {
          bool running = @this.running;
          bool otherRunning = objTemp.running;
          int byRunning = (running ? 1 : 0) - (otherRunning ? 1 : 0);
          if (byRunning < 0)
            return byRunning;
          else if (byRunning > 0)
            return byRunning;
          else {
            bool autoRun = @this.autoRun;
            bool otherAutoRun = objTemp.autoRun;
            int byAutoRun = (autoRun ? 1 : 0) - (otherAutoRun ? 1 : 0);
            if (byAutoRun < 0)
              return byAutoRun;
            else if (byAutoRun > 0)
              return byAutoRun;
            else {
              bool atOrigin = @this.atOrigin;
              bool otherAtOrigin = objTemp.atOrigin;
              int byOrigin = (atOrigin ? 1 : 0) - (otherAtOrigin ? 1 : 0);
              // Past this test byOrigin is 0 or positive, and it is handed on as n so that the
              // Flags stage returns a positive value and compares its own keys only on 0.
              if (byOrigin < 0)
                return byOrigin;
              else
                return CompareSystemLampsFlagsFrom(@this, objTemp, byOrigin, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Hashes system lamps by folding scan, lastCtMs and prodCount, then eleven flags as 0 or 1, in
    /// a fixed order with the same mixing step as HashApiLamp. modeAuto is added in the final step,
    /// so two records differing only in that flag get hashes exactly 1 apart.
    /// </summary>
    internal static int HashSystemLamps(Melronor.Runtime.OperatorSystemLamps @this, Microsoft.FSharp.Core.Unit unitVar) {
      int hash = 0;
      hash = -1640531527 + (@this.scan + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.lastCtMs + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.prodCount + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.paused ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.alarmAcked ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.alarm ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.estopSwitch ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.estop ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.atOrigin ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.autoRun ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.running ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.ready ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.modeManual ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.modeAuto ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Field-by-field equality that stops at the first mismatch. It checks atOrigin, estop,
    /// estopSwitch, alarm, alarmAcked and paused, then the three counters, and returns true only
    /// when all nine match.
    /// </summary>
    internal static bool EqualsSystemLampsPrimary(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps obj,
      Microsoft.FSharp.Core.Unit unitVar) {
      if (@this.atOrigin == obj.atOrigin) {
        if (@this.estop == obj.estop) {
          if (@this.estopSwitch == obj.estopSwitch) {
            if (@this.alarm == obj.alarm) {
              if (@this.alarmAcked == obj.alarmAcked) {
                if (@this.paused == obj.paused) {
                  if (@this.prodCount == obj.prodCount) {
                    if (@this.lastCtMs == obj.lastCtMs) {
                      return @this.scan == obj.scan;
                    }

                    return false;
                  }

                  return false;
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      return false;
    }

    /// <summary>
    /// Same checks as EqualsSystemLampsPrimary with autoRun tested first, so ten fields must match
    /// for true.
    /// </summary>
    internal static bool EqualsSystemLampsGroups(
      Melronor.Runtime.OperatorSystemLamps @this,
      Melronor.Runtime.OperatorSystemLamps obj,
      Microsoft.FSharp.Core.Unit unitVar) {
      if (@this.autoRun == obj.autoRun) {
        if (@this.atOrigin == obj.atOrigin) {
          if (@this.estop == obj.estop) {
            if (@this.estopSwitch == obj.estopSwitch) {
              if (@this.alarm == obj.alarm) {
                if (@this.alarmAcked == obj.alarmAcked) {
                  if (@this.paused == obj.paused) {
                    if (@this.prodCount == obj.prodCount) {
                      if (@this.lastCtMs == obj.lastCtMs) {
                        return @this.scan == obj.scan;
                      }

                      return false;
                    }

                    return false;
                  }

                  return false;
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      return false;
    }

    /// <summary>
    /// Orders operator lamps by the four tower flags, compared lexicographically with false before
    /// true. Ties go to the sensor list and then the fault list, both compared with F#'s generic
    /// comparer.
    /// </summary>
    internal static int CompareLamps(
      Melronor.Runtime.OperatorLamps @this,
      Melronor.Runtime.OperatorLamps obj,
      Microsoft.FSharp.Core.Unit unitVar) {
      int byTower;
      IComparer genericComparer;
      System.Tuple<bool, bool, bool, bool> tower = @this.tower;
      System.Tuple<bool, bool, bool, bool> otherTower = obj.tower;
      bool mine1 = tower.Item1;
      bool mine2 = tower.Item2;
      bool mine3 = tower.Item3;
      bool mine4 = tower.Item4;
      bool theirs1 = otherTower.Item1;
      bool theirs2 = otherTower.Item2;
      bool theirs3 = otherTower.Item3;
      bool theirs4 = otherTower.Item4;
      int diff1 = (mine1 ? 1 : 0) - (theirs1 ? 1 : 0);
      int diff2;
      int diff3;
      int towerOrder;
      // The first differing tower flag decides. For (true,false,…) vs (true,true,…), diff1 = 0 and
      // diff2 = -1, so the result is -1.
      if (diff1 != 0)
        towerOrder = diff1;
      else {
        diff2 = (mine2 ? 1 : 0) - (theirs2 ? 1 : 0);
        if (diff2 != 0)
          towerOrder = diff2;
        else {
          diff3 = (mine3 ? 1 : 0) - (theirs3 ? 1 : 0);
          towerOrder = diff3 != 0 ? diff3 : (mine4 ? 1 : 0) - (theirs4 ? 1 : 0);
        }
      }

      byTower = towerOrder;
      if (byTower < 0)
        return byTower;
      else if (byTower > 0)
        return byTower;
      else {
        genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Ir.ScalarValue>> sensors = @this.sensors;
        Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Ir.ScalarValue>> otherSensors = obj.sensors;
        // F# list comparison walks both lists element by element, and a list that is a prefix of
        // the other sorts first.
        int bySensors = sensors.CompareTo(otherSensors, genericComparer);
        if (bySensors < 0)
          return bySensors;
        else if (bySensors > 0)
          return bySensors;
        else {
          genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          Microsoft.FSharp.Collections.FSharpList<string> faults = @this.faults;
          Microsoft.FSharp.Collections.FSharpList<string> otherFaults = obj.faults;
          return faults.CompareTo(otherFaults, genericComparer);
        }
      }
    }

    /// <summary>
    /// Same key order as CompareLamps, but the caller's comparer is used for the sensor and fault
    /// lists. The tower flags are compared as plain booleans whatever comparer is passed.
    /// </summary>
    internal static int CompareLampsWithComparer(
      IComparer comp,
      Melronor.Runtime.OperatorLamps @this,
      Melronor.Runtime.OperatorLamps objTemp,
      Microsoft.FSharp.Core.Unit unitVar) {
      int byTower;
      System.Tuple<bool, bool, bool, bool> tower = @this.tower;
      System.Tuple<bool, bool, bool, bool> otherTower = objTemp.tower;
      bool mine1 = tower.Item1;
      bool mine2 = tower.Item2;
      bool mine3 = tower.Item3;
      bool mine4 = tower.Item4;
      bool theirs1 = otherTower.Item1;
      bool theirs2 = otherTower.Item2;
      bool theirs3 = otherTower.Item3;
      bool theirs4 = otherTower.Item4;
      int diff1 = (mine1 ? 1 : 0) - (theirs1 ? 1 : 0);
      int diff2;
      int diff3;
      int towerOrder;
      if (diff1 != 0)
        towerOrder = diff1;
      else {
        diff2 = (mine2 ? 1 : 0) - (theirs2 ? 1 : 0);
        if (diff2 != 0)
          towerOrder = diff2;
        else {
          diff3 = (mine3 ? 1 : 0) - (theirs3 ? 1 : 0);
          towerOrder = diff3 != 0 ? diff3 : (mine4 ? 1 : 0) - (theirs4 ? 1 : 0);
        }
      }

      byTower = towerOrder;
      if (byTower < 0)
        return byTower;
      else if (byTower > 0)
        return byTower;
      else {
        Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Ir.ScalarValue>> sensors = @this.sensors;
        Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Ir.ScalarValue>> otherSensors = objTemp.sensors;
        int bySensors = sensors.CompareTo(otherSensors, comp);
        if (bySensors < 0)
          return bySensors;
        else if (bySensors > 0)
          return bySensors;
        else {
          Microsoft.FSharp.Collections.FSharpList<string> faults = @this.faults;
          Microsoft.FSharp.Collections.FSharpList<string> otherFaults = objTemp.faults;
          return faults.CompareTo(otherFaults, comp);
        }
      }
    }

    /// <summary>
    /// Linear search for an exact string in an F# list. The empty list node has a null tail, which
    /// ends the loop with false. string.Equals is ordinal and case-sensitive, and two nulls count
    /// as equal.
    /// </summary>
    internal static bool ContainsEntry<T>(string entry, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while (true) {
        if (xs1.TailOrNull == null)
          return false;
        if (string.Equals(entry, xs1.HeadOrDefault))
          return true;
        xs1 = xs1.TailOrNull;
      }
    }

    /// <summary>
    /// Memoises session.faults() in the caller's ref cell, where an empty option (null) means not
    /// yet computed. The first call stores Some(list), and later calls with the same cell return
    /// that list without asking the session again.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<string> GetCachedFaults(
      Melronor.Runtime.OperatorSession session,
      FSharpRef<FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>> cachedFaultsOpt,
      Microsoft.FSharp.Core.Unit unitVar0) {
      FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> contents = cachedFaultsOpt.contents;
      if (contents != null)
        return contents.Value;

      // If session.faults() throws, nothing is stored, so the next call with the same cell tries
      // again.
      Microsoft.FSharp.Collections.FSharpList<string> faults = session.faults();
      cachedFaultsOpt.contents = FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(faults);
      return faults;
    }

    /// <summary>
    /// Memoises the scan input built from three empty string sets in the caller's ref cell, so
    /// repeated calls with that cell reuse one MilsScanInput.
    /// </summary>
    internal static Melronor.Runtime.MilsScanInput GetCachedEmptyInput(
      Melronor.Runtime.OperatorSession session,
      FSharpRef<FSharpOption<Melronor.Runtime.MilsScanInput>> cachedEmptyInputOpt,
      Microsoft.FSharp.Core.Unit unitVar0) {
      FSharpOption<Melronor.Runtime.MilsScanInput> contents = cachedEmptyInputOpt.contents;
      if (contents != null)
        return contents.Value;

      Melronor.Runtime.MilsScanInput milsScanInput = session.scanInput(
        Microsoft.FSharp.Collections.SetModule.Empty<string>(),
        Microsoft.FSharp.Collections.SetModule.Empty<string>(),
        Microsoft.FSharp.Collections.SetModule.Empty<string>());
      cachedEmptyInputOpt.contents = FSharpOption<Melronor.Runtime.MilsScanInput>.Some(milsScanInput);
      return milsScanInput;
    }

    /// <summary>
    /// Evaluates an interlock's expression against the scan input for work sw. It returns None
    /// (null) when the guard holds; otherwise it returns a tuple of a kind label, the interlock's
    /// optional reason, and stop terms built from the guard's terms.
    /// </summary>
    internal static FSharpOption<System.Tuple<string, FSharpOption<string>, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>> TryGetInterlockStop(
      Melronor.Runtime.OperatorSession session,
      Melronor.Runtime.MilsScanInput input,
      Melronor.Ir.IrWork sw,
      Melronor.Ir.IrInterlockSpec ilk) {
      string expr = ilk.Expr;
      FSharpOption<string> exprOpt = FSharpOption<string>.Some(expr);
      FSharpResult<bool, string> guardResult = session.mils.TryGuard(input, sw, true, exprOpt);
      // Tag 1 is the Error case of an F# Result, meaning the guard could not be evaluated. That
      // case is reported as "UNMEASURED" rather than as a failed interlock.
      if (guardResult.Tag == 1) {
        return FSharpOption<System.Tuple<string, FSharpOption<string>, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>>.Some(new System.Tuple<string, FSharpOption<string>, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>("UNMEASURED", ilk.ReasonOpt, session.stopTerms(session.mils.GuardTerms(input, sw, exprOpt))));
      } else if (guardResult.ResultValue) {
        return null;
      } else {
        return FSharpOption<System.Tuple<string, FSharpOption<string>, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>>.Some(new System.Tuple<string, FSharpOption<string>, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>("INTERLOCK", ilk.ReasonOpt, session.stopTerms(session.mils.GuardTerms(input, sw, exprOpt))));
      }
    }

    /// <summary>
    /// Same exact, ordinal match over an F# list as ContainsEntry, returning false for the empty
    /// list.
    /// </summary>
    internal static bool ContainsValue<T>(
      string value,
      T e,
      Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while (true) {
        if (xs1.TailOrNull == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xs1.TailOrNull;
      }
    }

    /// <summary>
    /// Same exact, ordinal match over an F# list as ContainsEntry, returning false for the empty
    /// list.
    /// </summary>
    internal static bool ContainsId<T>(
      string id,
      T e,
      Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while (true) {
        if (xs1.TailOrNull == null)
          return false;
        if (string.Equals(id, xs1.HeadOrDefault))
          return true;
        xs1 = xs1.TailOrNull;
      }
    }

    /// <summary>
    /// Renders one term through termText and wraps only expressions whose tag is 4 in parentheses.
    /// For example, termText "a" becomes "(a)" for such a term and stays "a" otherwise.
    /// </summary>
    internal static string FormatExpressionTerm(
      Melronor.Runtime.OperatorSession @this,
      Melronor.Ir.ScalarExpression e) {
      return e.Tag == 4 ? ("(" + @this.termText(e) + ")") : @this.termText(e);
    }

    /// <summary>
    /// True only for a ScalarBoundReference (tag 2) whose second item has tag 0 and whose first
    /// item the session's isSignal predicate accepts. Every other expression gives false.
    /// </summary>
    internal static bool IsSignalReference(Melronor.Runtime.OperatorSession @this, Melronor.Ir.ScalarExpression _arg1) {
      if (_arg1.Tag == 2) {
        Melronor.Ir.ScalarExpression.ScalarBoundReference scalarBoundReference =
          (Melronor.Ir.ScalarExpression.ScalarBoundReference)_arg1;
        // && short-circuits, so isSignal is invoked only after the tag check on Item2 passes.
        if (scalarBoundReference.Item2.Tag == 0 && @this.isSignal.Invoke(scalarBoundReference.Item1)) {
          return true;
        }
      }

      return false;
    }
  }
