/*
 * Gives the runtime's compiled bundle and session fault event their structural hashing, equality
 * and ordering. It also holds small helpers that name safe-cutoff levels, parse and name control
 * modes, check a channel's slot kind against its parsed fieldbus address, and pick an address
 * override. The hash functions fold each field into one int with a shared shift-and-add step. The
 * equality functions walk fields in a fixed order and stop at the first mismatch, while the
 * ordering functions compare timestamps and codes first and pass ties to a second function for the
 * optional fields. No function here keeps state, and the mode helpers share one tag mapping, so a
 * mode named by modeName parses back to itself.
 */
namespace Melronor.Runtime {
  public static partial class DsRealControlRuntime {
    /// <summary>
    /// Folds the bundle's fields into one hash in a fixed order: works, outputs, inputs, the three
    /// slot-name maps, rungs, ioPlan, planBytes, plan2, ir, then the string digests with
    /// corePlanBytes among them. Each step sets num = C + h + (num &lt;&lt; 6) + (num &gt;&gt; 2),
    /// with C the same constant throughout. The result therefore depends on field order as well as
    /// on values. Collections and F# types hash through comp, while strings use their own
    /// GetHashCode.
    /// </summary>
    internal static int HashCompiledBundle(System.Collections.IEqualityComparer comp, DsRealControlRuntime.CompiledRealBundle @this, Microsoft.FSharp.Core.Unit unitVar) {
      int num = 0;
      // Worked step: with num = 8 and a field hash of 1, the shifts give 512 and 2, so num becomes
      // C + 1 + 514. On this first step num is 0, so the result is just C plus the hash of works.
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DsRealControlRuntime.WorkWatchSlots[]>(comp, @this.works) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DsRealControlRuntime.BoundHardwareOutput[]>(comp, @this.outputs) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DsRealControlRuntime.BoundHardwareInput[]>(comp, @this.inputs) + ((num << 6) + (num >> 2))));
      // F# maps hash by content, so two maps holding the same name-to-slot pairs add the same
      // value here.
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, @this.realSlotByName) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, @this.intSlotByName) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, @this.boolSlotByName) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (@this.rungs.GetHashCode(comp) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (@this.ioPlan.GetHashCode(comp) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, @this.planBytes) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.plan2) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (@this.ir.GetHashCode(comp) + ((num << 6) + (num >> 2))));
      // Digest strings are hashed directly rather than through comp, and a null digest adds 0
      // instead of throwing. On .NET Core string hashes differ between processes, so this value is
      // only meaningful within one run.
      int num2 = -1640531527;
      string text = @this.loadedArtifactSha256;
      int num3;
      if (text == null)
      {
        num3 = 0;
      }
      else
      {
        num3 = text.GetHashCode();
      }
      num = (num2 + (num3 + ((num << 6) + (num >> 2))));
      int num4 = -1640531527;
      text = @this.hmiSchemaSha256;
      int num5;
      if (text == null)
      {
        num5 = 0;
      }
      else
      {
        num5 = text.GetHashCode();
      }
      num = (num4 + (num5 + ((num << 6) + (num >> 2))));
      int num6 = -1640531527;
      text = @this.bindingDiffJson;
      int num7;
      if (text == null)
      {
        num7 = 0;
      }
      else
      {
        num7 = text.GetHashCode();
      }
      num = (num6 + (num7 + ((num << 6) + (num >> 2))));
      int num8 = -1640531527;
      text = @this.ioBindingSha256;
      int num9;
      if (text == null)
      {
        num9 = 0;
      }
      else
      {
        num9 = text.GetHashCode();
      }
      num = (num8 + (num9 + ((num << 6) + (num >> 2))));
      int num10 = -1640531527;
      text = @this.baseIoBindingSha256;
      int num11;
      if (text == null)
      {
        num11 = 0;
      }
      else
      {
        num11 = text.GetHashCode();
      }
      num = (num10 + (num11 + ((num << 6) + (num >> 2))));
      // corePlanBytes sits between the binding digests and the plan digests, so moving this line
      // changes the mix of every field after it.
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, @this.corePlanBytes) + ((num << 6) + (num >> 2))));
      int num12 = -1640531527;
      text = @this.corePlanSha256;
      int num13;
      if (text == null)
      {
        num13 = 0;
      }
      else
      {
        num13 = text.GetHashCode();
      }
      num = (num12 + (num13 + ((num << 6) + (num >> 2))));
      int num14 = -1640531527;
      text = @this.controlIrSha256;
      int num15;
      if (text == null)
      {
        num15 = 0;
      }
      else
      {
        num15 = text.GetHashCode();
      }
      num = (num14 + (num15 + ((num << 6) + (num >> 2))));
      int num16 = -1640531527;
      text = @this.sdfSha256;
      int num17;
      if (text == null)
      {
        num17 = 0;
      }
      else
      {
        num17 = text.GetHashCode();
      }
      num = (num16 + (num17 + ((num << 6) + (num >> 2))));
      int num18 = -1640531527;
      text = @this.sourceSha256;
      int num19;
      if (text == null)
      {
        num19 = 0;
      }
      else
      {
        num19 = text.GetHashCode();
      }
      num = (num18 + (num19 + ((num << 6) + (num >> 2))));
      return num;
    }

    /// <summary>
    /// Equality under a caller-supplied comparer. The five digest and diff strings are checked
    /// first with string.Equals, where two nulls count as equal, so a mismatch there returns false
    /// before the IR, plan2 or planBytes are walked. Only when all of those match is gwm called
    /// with both bundles and comp, and its result is returned.
    /// </summary>
    internal static bool BundleEqualsWithComparer(DsRealControlRuntime.CompiledRealBundle @this, DsRealControlRuntime.CompiledRealBundle obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
      if (string.Equals(@this.baseIoBindingSha256, obj.baseIoBindingSha256))
      {
        if (string.Equals(@this.ioBindingSha256, obj.ioBindingSha256))
        {
          if (string.Equals(@this.bindingDiffJson, obj.bindingDiffJson))
          {
            if (string.Equals(@this.hmiSchemaSha256, obj.hmiSchemaSha256))
            {
              if (string.Equals(@this.loadedArtifactSha256, obj.loadedArtifactSha256))
              {
                Melronor.Ir.ControlProjectIr controlProjectIr = @this.ir;
                Melronor.Ir.ControlProjectIr other = obj.ir;
                // The IR compares itself through comp, so the caller's comparer semantics reach
                // into the nested IR.
                if (controlProjectIr.Equals(other, comp))
                {
                  Melronor.Rt.RtHils.RtExecPlanV2 rtExecPlanV = @this.plan2;
                  Melronor.Rt.RtHils.RtExecPlanV2 other2 = obj.plan2;
                  if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, rtExecPlanV, other2))
                  {
                    // Byte arrays compare element by element under F# generic equality, not by
                    // reference.
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, @this.planBytes, obj.planBytes))
                    {
                      return DsRealControlRuntime.gwm(@this, obj, comp, null);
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
    /// Equality without a comparer, checking a different field set from BundleEqualsWithComparer.
    /// The control IR and core plan digests plus corePlanBytes come first, then the same five
    /// binding and artifact strings, then ir.Equals. After that, gwo decides the result. Any
    /// mismatch returns false at once.
    /// </summary>
    internal static bool BundleEquals(DsRealControlRuntime.CompiledRealBundle @this, DsRealControlRuntime.CompiledRealBundle obj, Microsoft.FSharp.Core.Unit unitVar) {
      if (string.Equals(@this.controlIrSha256, obj.controlIrSha256))
      {
        if (string.Equals(@this.corePlanSha256, obj.corePlanSha256))
        {
          // corePlanBytes compares by contents, so two separately built arrays with the same bytes
          // are equal.
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(@this.corePlanBytes, obj.corePlanBytes))
          {
            if (string.Equals(@this.baseIoBindingSha256, obj.baseIoBindingSha256))
            {
              if (string.Equals(@this.ioBindingSha256, obj.ioBindingSha256))
              {
                if (string.Equals(@this.bindingDiffJson, obj.bindingDiffJson))
                {
                  if (string.Equals(@this.hmiSchemaSha256, obj.hmiSchemaSha256))
                  {
                    if (string.Equals(@this.loadedArtifactSha256, obj.loadedArtifactSha256))
                    {
                      // Here ir uses its own default equality rather than a supplied comparer.
                      if (@this.ir.Equals(obj.ir))
                      {
                        return DsRealControlRuntime.gwo(@this, obj, null);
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
    /// Second half of the default fault-event ordering, reached only when CompareSessionFaultEvents
    /// finds both timestamps and both fault codes equal. It compares detailOpt, qualifiedWorkIdOpt
    /// and correlationIdOpt with F#'s generic comparer, under which None sorts before any Some.
    /// Next it compares channelOrSlot ordinally, and retryCountOpt gives the final tie-break. The
    /// first non-zero result is returned as it stands, so its size is not limited to -1 or 1.
    /// </summary>
    internal static int CompareFaultEventsByOption(DsRealControlRuntime.SessionFaultEvent @this, DsRealControlRuntime.SessionFaultEvent obj, Microsoft.FSharp.Core.Unit unitVar) {
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.detailOpt, obj.detailOpt);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.qualifiedWorkIdOpt, obj.qualifiedWorkIdOpt);
      if (num2 < 0) {
        return num2;
      }
      if (num2 > 0) {
        return num2;
      }
      int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.correlationIdOpt, obj.correlationIdOpt);
      if (num3 < 0) {
        return num3;
      }
      if (num3 > 0) {
        return num3;
      }
      int num4;
      System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // Ordinal comparison ignores culture: "B" sorts before "a" because it has the lower code
      // unit, and a null channel sorts before any non-null one.
      num4 = string.CompareOrdinal(@this.channelOrSlot, obj.channelOrSlot);
      if (num4 < 0) {
        return num4;
      }
      if (num4 > 0) {
        return num4;
      }
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.retryCountOpt, obj.retryCountOpt);
    }

    /// <summary>
    /// Default ordering: occurredAtTicks, then clearedAtTicks, then faultCode ordinally, then
    /// faultCode2. Only on a full tie are the optional fields compared, through
    /// CompareFaultEventsByOption. Sorting events therefore orders them by occurrence time first.
    /// </summary>
    internal static int CompareSessionFaultEvents(DsRealControlRuntime.SessionFaultEvent @this, DsRealControlRuntime.SessionFaultEvent obj, Microsoft.FSharp.Core.Unit unitVar) {
      int num;
      System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      long num2 = @this.occurredAtTicks;
      long num3 = obj.occurredAtTicks;
      // Yields -1, 0 or 1 without subtracting the longs, so extreme tick values cannot overflow.
      // Example: 5 against 9 gives 0 - 1 = -1, and 9 against 9 gives 0.
      num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      num2 = @this.clearedAtTicks;
      num3 = obj.clearedAtTicks;
      int num4 = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
      if (num4 < 0) {
        return num4;
      }
      if (num4 > 0) {
        return num4;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num5 = string.CompareOrdinal(@this.faultCode, obj.faultCode);
      if (num5 < 0) {
        return num5;
      }
      if (num5 > 0) {
        return num5;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num6;
      int num7 = @this.faultCode2;
      int num8 = obj.faultCode2;
      num6 = ((num7 > num8) ? 1 : 0) - ((num7 < num8) ? 1 : 0);
      if (num6 < 0) {
        return num6;
      }
      if (num6 > 0) {
        return num6;
      }
      // Tie-breaking on the optional fields uses the global generic comparer, not a caller's one.
      return DsRealControlRuntime.CompareFaultEventsByOption(@this, obj, null);
    }

    /// <summary>
    /// Uses the same field order and tie-breaks as CompareFaultEventsByOption, but compares the
    /// options with the caller's comp. A custom comparer therefore changes how detailOpt,
    /// qualifiedWorkIdOpt, correlationIdOpt and retryCountOpt order. channelOrSlot stays ordinal
    /// either way.
    /// </summary>
    internal static int CompareFaultEventsWithComparer(System.Collections.IComparer comp, DsRealControlRuntime.SessionFaultEvent @this, DsRealControlRuntime.SessionFaultEvent objTemp, Microsoft.FSharp.Core.Unit unitVar) {
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.detailOpt, objTemp.detailOpt);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.qualifiedWorkIdOpt, objTemp.qualifiedWorkIdOpt);
      if (num2 < 0) {
        return num2;
      }
      if (num2 > 0) {
        return num2;
      }
      int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.correlationIdOpt, objTemp.correlationIdOpt);
      if (num3 < 0) {
        return num3;
      }
      if (num3 > 0) {
        return num3;
      }
      int num4 = string.CompareOrdinal(@this.channelOrSlot, objTemp.channelOrSlot);
      if (num4 < 0) {
        return num4;
      }
      if (num4 > 0) {
        return num4;
      }
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.retryCountOpt, objTemp.retryCountOpt);
    }

    /// <summary>
    /// Comparer-aware form of CompareSessionFaultEvents. The four leading fields are compared
    /// exactly as there, and comp is used only once ties reach CompareFaultEventsWithComparer. A
    /// new field has to be added to both ordering chains, both equality functions and the hash for
    /// them to stay consistent.
    /// </summary>
    internal static int CompareFaultEventsOrdered(System.Collections.IComparer comp, DsRealControlRuntime.SessionFaultEvent @this, DsRealControlRuntime.SessionFaultEvent objTemp, Microsoft.FSharp.Core.Unit unitVar) {
      long num = @this.occurredAtTicks;
      long num2 = objTemp.occurredAtTicks;
      int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
      if (num3 < 0) {
        return num3;
      }
      if (num3 > 0) {
        return num3;
      }
      num = @this.clearedAtTicks;
      num2 = objTemp.clearedAtTicks;
      int num4 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
      if (num4 < 0) {
        return num4;
      }
      if (num4 > 0) {
        return num4;
      }
      int num5 = string.CompareOrdinal(@this.faultCode, objTemp.faultCode);
      if (num5 < 0) {
        return num5;
      }
      if (num5 > 0) {
        return num5;
      }
      int num6;
      int num7 = @this.faultCode2;
      int num8 = objTemp.faultCode2;
      num6 = ((num7 > num8) ? 1 : 0) - ((num7 < num8) ? 1 : 0);
      if (num6 < 0) {
        return num6;
      }
      if (num6 > 0) {
        return num6;
      }
      return DsRealControlRuntime.CompareFaultEventsWithComparer(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Hashes a fault event in the reverse of the comparison order, from retryCountOpt to
    /// occurredAtTicks, using the same mixing step as HashCompiledBundle. It covers exactly the
    /// nine fields the equality functions check. Events equal under SessionFaultEqualsWithComparer
    /// thus hash alike when comp treats their options consistently.
    /// </summary>
    internal static int HashSessionFaultEvent(System.Collections.IEqualityComparer comp, DsRealControlRuntime.SessionFaultEvent @this, Microsoft.FSharp.Core.Unit unitVar) {
      int num = 0;
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.retryCountOpt) + ((num << 6) + (num >> 2))));
      int num2 = -1640531527;
      string text = @this.channelOrSlot;
      int num3;
      if (text == null)
      {
        num3 = 0;
      }
      else
      {
        num3 = text.GetHashCode();
      }
      num = (num2 + (num3 + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.correlationIdOpt) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.qualifiedWorkIdOpt) + ((num << 6) + (num >> 2))));
      num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.detailOpt) + ((num << 6) + (num >> 2))));
      // faultCode2 is already an int, so it enters the mix unchanged.
      num = (-1640531527 + (@this.faultCode2 + ((num << 6) + (num >> 2))));
      int num4 = -1640531527;
      text = @this.faultCode;
      int num5;
      if (text == null)
      {
        num5 = 0;
      }
      else
      {
        num5 = text.GetHashCode();
      }
      num = (num4 + (num5 + ((num << 6) + (num >> 2))));
      int num6 = -1640531527;
      long num7 = @this.clearedAtTicks;
      // Folds the 64-bit tick count into 32 bits by XOR of its low and high halves. Example:
      // 4294967298 ticks has low half 2 and high half 1, giving 3.
      num = (num6 + (((int)num7 ^ (int)(num7 >> 32)) + ((num << 6) + (num >> 2))));
      int num8 = -1640531527;
      num7 = @this.occurredAtTicks;
      num = (num8 + (((int)num7 ^ (int)(num7 >> 32)) + ((num << 6) + (num >> 2))));
      return num;
    }

    /// <summary>
    /// Field-by-field equality under comp, in the same order as the ordering functions, stopping at
    /// the first difference. Ticks and faultCode2 compare by value, strings with string.Equals (two
    /// nulls are equal), and options through comp. There is no null check on obj here, so callers
    /// pass a non-null event.
    /// </summary>
    internal static bool SessionFaultEqualsWithComparer(DsRealControlRuntime.SessionFaultEvent @this, DsRealControlRuntime.SessionFaultEvent obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
      if (@this.occurredAtTicks == obj.occurredAtTicks)
      {
        if (@this.clearedAtTicks == obj.clearedAtTicks)
        {
          if (string.Equals(@this.faultCode, obj.faultCode))
          {
            if (@this.faultCode2 == obj.faultCode2)
            {
              if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.detailOpt, obj.detailOpt))
              {
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.qualifiedWorkIdOpt, obj.qualifiedWorkIdOpt))
                {
                  if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.correlationIdOpt, obj.correlationIdOpt))
                  {
                    if (string.Equals(@this.channelOrSlot, obj.channelOrSlot))
                    {
                      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.retryCountOpt, obj.retryCountOpt);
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
    /// Comparer-free equality with the same field order. A null obj returns false at once.
    /// Otherwise options compare with F#'s default structural equality, and the result is true only
    /// when all nine fields match.
    /// </summary>
    internal static bool SessionFaultEquals(DsRealControlRuntime.SessionFaultEvent @this, DsRealControlRuntime.SessionFaultEvent obj, Microsoft.FSharp.Core.Unit unitVar) {
      if (obj != null)
      {
        if (@this.occurredAtTicks == obj.occurredAtTicks)
        {
          if (@this.clearedAtTicks == obj.clearedAtTicks)
          {
            if (string.Equals(@this.faultCode, obj.faultCode))
            {
              if (@this.faultCode2 == obj.faultCode2)
              {
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.detailOpt, obj.detailOpt))
                {
                  if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.qualifiedWorkIdOpt, obj.qualifiedWorkIdOpt))
                  {
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.correlationIdOpt, obj.correlationIdOpt))
                    {
                      if (string.Equals(@this.channelOrSlot, obj.channelOrSlot))
                      {
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(@this.retryCountOpt, obj.retryCountOpt);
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
    /// Maps a confirmation level's union tag to its fixed upper-case name. Tags 1 to 6 have their
    /// own names, while tag 0 and any other tag fall to NOT_APPLICABLE. A level added without a
    /// case here is therefore reported as NOT_APPLICABLE.
    /// </summary>
    public static string safeCutoffLevelName(DsRealControlRuntime.SafeCutoffConfirmationLevel lvl) {
      switch (lvl.Tag) {
        case 1:
          return "WRITE_FAILED";
        case 2:
          return "WRITE_ACK_ONLY";
        case 3:
          return "READBACK_COMM_LOSS_UNKNOWN";
        case 4:
          return "READBACK_VALUE_MISMATCH";
        case 5:
          return "REGISTER_READBACK_CONFIRMED";
        case 6:
          return "PHYSICAL_FEEDBACK_CONFIRMED";
        default:
          return "NOT_APPLICABLE";
      }
    }

    /// <summary>
    /// Only the two levels that safeCutoffLevelName calls REGISTER_READBACK_CONFIRMED and
    /// PHYSICAL_FEEDBACK_CONFIRMED count as verified. WRITE_ACK_ONLY, both readback failures and
    /// NOT_APPLICABLE do not. The tag numbers must stay in step with that function.
    /// </summary>
    public static bool isSafeCutoffVerifiedLevel(DsRealControlRuntime.SafeCutoffConfirmationLevel lvl) {
      switch (lvl.Tag) {
        case 5:
        case 6:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Turns a configured mode string into a RealControlMode. Null, empty or whitespace-only input
    /// yields RealObserve rather than an error. Other input is trimmed and upper-cased with the
    /// invariant culture, so " shadow " becomes SHADOW and maps to RealShadow.
    /// </summary>
    public static Microsoft.FSharp.Core.FSharpResult<DsRealControlRuntime.RealControlMode, string> parseMode(string raw) {
      if (string.IsNullOrWhiteSpace(raw))
      {
        return Microsoft.FSharp.Core.FSharpResult<DsRealControlRuntime.RealControlMode, string>.NewOk(DsRealControlRuntime.RealControlMode.RealObserve);
      }
      string text = raw.Trim().ToUpperInvariant();
      if (string.Equals(text, "REAL_OBSERVE") || string.Equals(text, "OBSERVE"))
      {
        return Microsoft.FSharp.Core.FSharpResult<DsRealControlRuntime.RealControlMode, string>.NewOk(DsRealControlRuntime.RealControlMode.RealObserve);
      }
      if (string.Equals(text, "REAL_SHADOW") || string.Equals(text, "SHADOW"))
      {
        return Microsoft.FSharp.Core.FSharpResult<DsRealControlRuntime.RealControlMode, string>.NewOk(DsRealControlRuntime.RealControlMode.RealShadow);
      }
      // Four spellings select RealControl, among them DS_RT_PC, which is also the write owner
      // outWriteOwnerOf reports for that mode.
      if (string.Equals(text, "REAL_CONTROL") || string.Equals(text, "CONTROL") || string.Equals(text, "DS_REAL") || string.Equals(text, "DS_RT_PC"))
      {
        return Microsoft.FSharp.Core.FSharpResult<DsRealControlRuntime.RealControlMode, string>.NewOk(DsRealControlRuntime.RealControlMode.RealControl);
      }
      // Unknown input returns Error carrying the normalized text, so "foo" is reported as 'FOO'.
      // The message lists only the three full names, although the short aliases are accepted too.
      return Microsoft.FSharp.Core.FSharpResult<DsRealControlRuntime.RealControlMode, string>.NewError(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("Unsupported real session mode '%s'. Expected REAL_OBSERVE, REAL_SHADOW, or REAL_CONTROL.")).Invoke(text));
    }

    /// <summary>
    /// Inverse of parseMode for the canonical names. Tag 0 and any unknown tag report REAL_OBSERVE,
    /// matching the parser's default for blank input.
    /// </summary>
    public static string modeName(DsRealControlRuntime.RealControlMode m) {
      switch (m.Tag) {
        case 1:
          return "REAL_SHADOW";
        case 2:
          return "REAL_CONTROL";
        default:
          return "REAL_OBSERVE";
      }
    }

    /// <summary>
    /// Names who writes outputs in each mode: the external PLC in shadow mode, DS_RT_PC in control
    /// mode, and in observe mode, the default, either the external PLC or nobody.
    /// </summary>
    public static string outWriteOwnerOf(DsRealControlRuntime.RealControlMode m) {
      switch (m.Tag) {
        case 1:
          return "EXTERNAL_PLC";
        case 2:
          return "DS_RT_PC";
        default:
          return "EXTERNAL_PLC_OR_NONE";
      }
    }

    /// <summary>
    /// Gives the type label used in address-mismatch messages. Any slot kind other than bool, real
    /// or lreal is labelled DINT.
    /// </summary>
    internal static string slotDataTypeLabel(Melronor.Rt.RtHils.RtSlotKind sk) {
      switch (sk) {
        case Melronor.Rt.RtHils.RtSlotKind.RtBoolSlot:
          return "BOOL";
        case Melronor.Rt.RtHils.RtSlotKind.RtRealSlot:
          return "REAL";
        case Melronor.Rt.RtHils.RtSlotKind.RtLRealSlot:
          return "LREAL";
        default:
          return "DINT";
      }
    }

    /// <summary>
    /// Checks that a channel's slot kind fits the width of its parsed address: a bool slot needs a
    /// bit-sized address and every other kind a non-bit one. The two branches exclude each other,
    /// so at most one error arises. An error pairs the fixed code HILS_ADDRESS_TYPE_MISMATCH with a
    /// message naming the direction label, logical path, PLC symbol and address prefix. A match
    /// returns Ok carrying unit.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    internal static Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Tuple<string, string>> validateChannelAddressType(string dirLabel, string logicalPath, string plcSymbol, Melronor.Rt.RtHils.RtSlotKind sk, XgtFieldbus.XgtResolvedAddress parsed) {
      XgtFieldbus.XgtDataSize xgtDataSize;
      XgtFieldbus.XgtDataSize xgtDataSize2;
      if (sk == Melronor.Rt.RtHils.RtSlotKind.RtBoolSlot)
      {
        xgtDataSize = parsed.dataSize;
        xgtDataSize2 = XgtFieldbus.XgtDataSize.XgtBit;
        // Sizes compare with F#'s generic equality comparer, so any size other than XgtBit fails a
        // bool slot.
        if (!xgtDataSize.Equals(xgtDataSize2, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
          string item = "HILS_ADDRESS_TYPE_MISMATCH";
          Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<XgtFieldbus.XgtDataSize, string>>>>> fSharpFunc = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<XgtFieldbus.XgtDataSize, string>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<XgtFieldbus.XgtDataSize, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string, string, XgtFieldbus.XgtDataSize>>("%s channel '%s' (%s) is BOOL but declares wide address '%s' (%A); BOOL channels require bit addresses."));
          // The message also prints the parsed data size through %A, showing which wide size the
          // address resolved to.
          return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Tuple<string, string>>.NewError(new System.Tuple<string, string>(item, Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string, XgtFieldbus.XgtDataSize, string>(new DsRealControlRuntime.BoolAddressMismatchFormatter(fSharpFunc), dirLabel, logicalPath, plcSymbol, parsed.prefix, parsed.dataSize)));
        }
      }
      if (sk != Melronor.Rt.RtHils.RtSlotKind.RtBoolSlot)
      {
        xgtDataSize = parsed.dataSize;
        xgtDataSize2 = XgtFieldbus.XgtDataSize.XgtBit;
        if (xgtDataSize.Equals(xgtDataSize2, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
          string item2 = "HILS_ADDRESS_TYPE_MISMATCH";
          Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> fSharpFunc2 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string, string, string>>("%s channel '%s' (%s) is %s but declares 1-bit address '%s'; word/dword address required."));
          // Example: a REAL slot whose address parses to XgtBit yields a message saying the
          // channel is REAL but declares a 1-bit address, with its prefix filled in.
          return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Tuple<string, string>>.NewError(new System.Tuple<string, string>(item2, Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string, string, string>(new DsRealControlRuntime.SlotAddressMismatchFormatter(fSharpFunc2), dirLabel, logicalPath, plcSymbol, DsRealControlRuntime.slotDataTypeLabel(sk), parsed.prefix)));
        }
      }
      return Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Tuple<string, string>>.NewOk(null);
    }
    /// <summary>
    /// Finds an override address for a channel from a list of optional candidate strings. First,
    /// Choose with CandidateSelectors.Instance turns the candidates into plain strings. Then
    /// TryPick runs AddressOverrideLookup, built over addressOverrides, on each string in list
    /// order and returns the first value it yields. Earlier candidates therefore take priority, and
    /// an empty list, or one where no candidate yields a value, gives None.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> ResolveAddressOverride(Microsoft.FSharp.Collections.FSharpMap<string, string> addressOverrides, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Core.FSharpOption<string>> candidates) {
      return Microsoft.FSharp.Collections.ListModule.TryPick<string, string>(new DsRealControlRuntime.AddressOverrideLookup(addressOverrides), Microsoft.FSharp.Collections.ListModule.Choose<Microsoft.FSharp.Core.FSharpOption<string>, string>(DsRealControlRuntime.CandidateSelectors.Instance, candidates));
    }

  }
}
