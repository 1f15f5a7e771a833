/*
 * Holds the function objects used by SilsCallLifecycle: predicates that decide whether a pending
 * entry can go to a device or whether a binding belongs to the current run, key and value
 * projections over bindings, entries and receipts, and an integer max combiner. Each one derives
 * from FSharpFunc, so it is called through Invoke like any F# function value. The stateless ones
 * share a single static Instance. DeviceEntryFilter2, PlanBindingPredicate and
 * BindingMatchPredicate instead hold their inputs in public fields that the constructor sets.
 * EntryKeyTupler produces (callExecId4, entry) pairs, which is the same Tuple<string, Entry> shape
 * that the tuple selectors take apart.
 */
namespace Melronor.Runtime
{
  public static partial class SilsCallLifecycle
  {
    /// <summary>
    /// Predicate over entries that is bound to one device, one boundary and one owner list. An
    /// entry passes only if every check in Invoke succeeds, and the final check is delegated to
    /// IsOwnershipAvailable.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DeviceEntryFilter2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Entry, bool>
    {
      /// <summary>
      /// Gives the EligibleSet that an entry's callExecId4 must belong to.
      /// </summary>
      public global::Melronor.Runtime.SilsCallLifecycle.Boundary boundary;
      
      /// <summary>
      /// Owner list passed unchanged to IsOwnershipAvailable; this class never reads it itself.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.SilsCallLifecycle.Entry> owners;
      
      /// <summary>
      /// Device id that an entry's request2.deviceId4 must equal.
      /// </summary>
      public string deviceId;
      
      /// <summary>
      /// Observed device state, which supplies the required epoch (epoch2), the ready flag and the
      /// first argument to IsOwnershipAvailable.
      /// </summary>
      public global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation device;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal DeviceEntryFilter2(global::Melronor.Runtime.SilsCallLifecycle.Boundary boundary, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.SilsCallLifecycle.Entry> owners, string deviceId, global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation device)
      {
        this.boundary = boundary;
        this.owners = owners;
        this.deviceId = deviceId;
        this.device = device;
      }
      
      /// <summary>
      /// The checks run in this order: device id match, Pending phase, no cancel request,
      /// eligibility, epoch match, device readiness, and finally ownership. Any failed check falls
      /// through to false, so IsOwnershipAvailable is reached only for entries that pass all the
      /// earlier ones. Example: a pending, uncancelled, eligible entry with epoch 4 on a device
      /// whose epoch2 is 5 returns false before readiness is even checked.
      /// </summary>
      public override bool Invoke(global::Melronor.Runtime.SilsCallLifecycle.Entry entry)
      {
        // Static String.Equals is ordinal and treats two null ids as equal, so an entry with no
        // device id matches a filter built with a null deviceId.
        if (global::System.String.Equals(entry.request2.deviceId4, deviceId))
        {
          global::Melronor.Runtime.SilsCallLifecycle.Phase a = entry.phase;
          global::Melronor.Runtime.SilsCallLifecycle.Phase b = global::Melronor.Runtime.SilsCallLifecycle.Phase.Pending;
          
          // Phase is compared through F#'s generic equality comparer, which gives structural
          // equality on the union value rather than reference identity.
          if (a.Equals(b, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
          {
            // An entry with a pending cancel request is excluded even though its phase is still
            // Pending.
            if (!entry.cancelRequested)
            {
              // Entries whose call exec id is missing from the boundary's eligible set are
              // rejected, whatever their phase or device.
              if (boundary.EligibleSet.Contains(entry.callExecId4))
              {
                // The epoch is taken from the entry through the module's epoch function. An entry
                // whose epoch differs from the device's current epoch2 is treated as not
                // dispatchable to this device.
                if (global::Melronor.Runtime.SilsCallLifecycle.epoch(entry) == device.epoch2)
                {
                  // A device that has not reported ready rejects every entry, even one that
                  // matches on all other checks.
                  if (device.ready)
                  {
                    // At this point the entry has passed every local check, so the result is
                    // exactly what IsOwnershipAvailable returns for this device, owner list and
                    // entry.
                    return global::Melronor.Runtime.SilsCallLifecycle.IsOwnershipAvailable(device, owners, entry);
                  }
                }
              }
            }
          }
        }
        // Any failed check ends here with false.
        return false;
      }
    }
    
    [global::System.Serializable]
    internal sealed class EntryValueSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>, global::Melronor.Runtime.SilsCallLifecycle.Entry>
    {
      /// <summary>
      /// The selector holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.EntryValueSelector2 Instance = new global::Melronor.Runtime.SilsCallLifecycle.EntryValueSelector2();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EntryValueSelector2()
      {
      }
      
      public override global::Melronor.Runtime.SilsCallLifecycle.Entry Invoke(global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry> tupledArg)
      {
        // Drops the string key and returns only the entry from a (key, entry) pair.
        return tupledArg.Item2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingIdSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.BindingIdSelector2 Instance = new global::Melronor.Runtime.SilsCallLifecycle.BindingIdSelector2();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingIdSelector2()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        // Projects a binding to its targetWorkId.
        return binding.targetWorkId;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingLabelSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.BindingLabelSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.BindingLabelSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingLabelSelector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        // Also projects to targetWorkId, giving the same result as BindingIdSelector2 for any
        // binding.
        return binding.targetWorkId;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.BindingKeySelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.BindingKeySelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingKeySelector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        // Projects a binding to its callExecId2.
        return binding.callExecId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingKeyProjector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.BindingKeyProjector Instance = new global::Melronor.Runtime.SilsCallLifecycle.BindingKeyProjector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingKeyProjector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        // Same callExecId2 projection as BindingKeySelector.
        return binding.callExecId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class EntryKeyTupler : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Entry, global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.EntryKeyTupler Instance = new global::Melronor.Runtime.SilsCallLifecycle.EntryKeyTupler();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EntryKeyTupler()
      {
      }
      
      public override global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry> Invoke(global::Melronor.Runtime.SilsCallLifecycle.Entry entry)
      {
        // Builds a (callExecId4, entry) pair with the key first. The selectors that take
        // Tuple<string, Entry> read Item2 to get the entry back.
        return new global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>(entry.callExecId4, entry);
      }
    }
    
    [global::System.Serializable]
    internal sealed class StartedReceiptBindingSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.StartedReceipt, global::Melronor.Runtime.SilsCallLifecycle.Binding>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.StartedReceiptBindingSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.StartedReceiptBindingSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StartedReceiptBindingSelector()
      {
      }
      
      public override global::Melronor.Runtime.SilsCallLifecycle.Binding Invoke(global::Melronor.Runtime.SilsCallLifecycle.StartedReceipt receipt)
      {
        // Returns the binding that the started receipt carries in binding5.
        return receipt.binding5;
      }
    }
    
    [global::System.Serializable]
    internal sealed class ResetReceiptBindingSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.ResetReceipt, global::Melronor.Runtime.SilsCallLifecycle.Binding>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.ResetReceiptBindingSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.ResetReceiptBindingSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ResetReceiptBindingSelector()
      {
      }
      
      public override global::Melronor.Runtime.SilsCallLifecycle.Binding Invoke(global::Melronor.Runtime.SilsCallLifecycle.ResetReceipt receipt)
      {
        // Returns the binding that the reset receipt carries in binding4.
        return receipt.binding4;
      }
    }
    
    [global::System.Serializable]
    internal sealed class AbortReceiptBindingSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.AbortReceipt, global::Melronor.Runtime.SilsCallLifecycle.Binding>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.AbortReceiptBindingSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.AbortReceiptBindingSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AbortReceiptBindingSelector()
      {
      }
      
      public override global::Melronor.Runtime.SilsCallLifecycle.Binding Invoke(global::Melronor.Runtime.SilsCallLifecycle.AbortReceipt receipt)
      {
        // Returns the binding that the abort receipt carries in binding2.
        return receipt.binding2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class PlanBindingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, bool>
    {
      /// <summary>
      /// Plan whose CurrentState.runId6 a binding's runId4 must match.
      /// </summary>
      public global::Melronor.Runtime.SilsCallLifecycle.Plan plan;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PlanBindingPredicate(global::Melronor.Runtime.SilsCallLifecycle.Plan plan)
      {
        this.plan = plan;
      }
      
      public override bool Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        // Bindings from any other run are rejected before targetExecId is looked at. The
        // comparison is ordinal, and two null run ids count as equal.
        if (global::System.String.Equals(binding.runId4, plan.CurrentState.runId6))
        {
          // Within the current run, only a strictly positive targetExecId passes. Example: a
          // targetExecId of 0 gives false and 1 gives true.
          return binding.targetExecId > 0;
        }
        return false;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingKeyGetter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.BindingKeyGetter Instance = new global::Melronor.Runtime.SilsCallLifecycle.BindingKeyGetter();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingKeyGetter()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        // Projects a binding to its callExecId2, as BindingKeySelector does.
        return binding.callExecId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class StartedReceiptOwnerSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.StartedReceipt, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.StartedReceiptOwnerSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.StartedReceiptOwnerSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StartedReceiptOwnerSelector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.StartedReceipt receipt)
      {
        // Reads the device id from the started receipt's binding, not from the receipt itself.
        return receipt.binding5.deviceId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class IntMaxCombiner : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.IntMaxCombiner Instance = new global::Melronor.Runtime.SilsCallLifecycle.IntMaxCombiner();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IntMaxCombiner()
      {
      }
      
      /// <summary>
      /// Returns the larger of the two values, and e1 when they are equal. Example: (3, 5) gives 5,
      /// and (7, 7) gives the first 7.
      /// </summary>
      public override int Invoke(int e1, int e2)
      {
        if (e1 < e2)
        {
          return e2;
        }
        return e1;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingCountSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, int>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.BindingCountSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.BindingCountSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingCountSelector()
      {
      }
      
      public override int Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding old)
      {
        // Exposes targetExecId as the int value for this binding.
        return old.targetExecId;
      }
    }
    
    [global::System.Serializable]
    internal sealed class BindingMatchPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.Binding, bool>
    {
      /// <summary>
      /// Reference binding that every candidate is compared against.
      /// </summary>
      public global::Melronor.Runtime.SilsCallLifecycle.Binding binding;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BindingMatchPredicate(global::Melronor.Runtime.SilsCallLifecycle.Binding binding)
      {
        this.binding = binding;
      }
      
      /// <summary>
      /// A candidate matches only when device id, device epoch and target work id all equal the
      /// reference binding's values. Example: the same device and work id under epoch 2 versus
      /// epoch 3 gives false. callExecId2 and run id are not compared, so bindings from different
      /// calls can match.
      /// </summary>
      public override bool Invoke(global::Melronor.Runtime.SilsCallLifecycle.Binding old)
      {
        if (global::System.String.Equals(old.deviceId2, binding.deviceId2))
        {
          if (old.deviceEpoch == binding.deviceEpoch)
          {
            return global::System.String.Equals(old.targetWorkId, binding.targetWorkId);
          }
        }
        return false;
      }
    }
    
    [global::System.Serializable]
    internal sealed class EntryBindingOptionSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.SilsCallLifecycle.Binding>>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.EntryBindingOptionSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.EntryBindingOptionSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EntryBindingOptionSelector()
      {
      }
      
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.SilsCallLifecycle.Binding> Invoke(global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry> tupledArg)
      {
        global::Melronor.Runtime.SilsCallLifecycle.Entry b = tupledArg.Item2;
        
        // Returns the entry's binding3 option as it is, so an entry without a binding yields None
        // instead of failing.
        return b.binding3;
      }
    }
    
    [global::System.Serializable]
    internal sealed class ResetReceiptKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.ResetReceipt, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.ResetReceiptKeySelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.ResetReceiptKeySelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ResetReceiptKeySelector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.ResetReceipt receipt)
      {
        // Keys a reset receipt by the callExecId2 of its binding4.
        return receipt.binding4.callExecId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class AbortReceiptKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.AbortReceipt, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.AbortReceiptKeySelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.AbortReceiptKeySelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AbortReceiptKeySelector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.AbortReceipt receipt)
      {
        // Keys an abort receipt by the callExecId2 of its binding2.
        return receipt.binding2.callExecId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class StartedReceiptKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.SilsCallLifecycle.StartedReceipt, string>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.StartedReceiptKeySelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.StartedReceiptKeySelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StartedReceiptKeySelector()
      {
      }
      
      public override string Invoke(global::Melronor.Runtime.SilsCallLifecycle.StartedReceipt receipt)
      {
        // Keys a started receipt by the callExecId2 of its binding5, which lets all three receipt
        // kinds be matched on the same binding key.
        return receipt.binding5.callExecId2;
      }
    }
    
    [global::System.Serializable]
    internal sealed class EntryTupleItemSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>, global::Melronor.Runtime.SilsCallLifecycle.Entry>
    {
      internal static readonly global::Melronor.Runtime.SilsCallLifecycle.EntryTupleItemSelector Instance = new global::Melronor.Runtime.SilsCallLifecycle.EntryTupleItemSelector();
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EntryTupleItemSelector()
      {
      }
      
      public override global::Melronor.Runtime.SilsCallLifecycle.Entry Invoke(global::System.Tuple<string, global::Melronor.Runtime.SilsCallLifecycle.Entry> tupledArg)
      {
        // Returns Item2 of a (key, entry) pair, just as EntryValueSelector2 does.
        return tupledArg.Item2;
      }
    }
  }
  
}
