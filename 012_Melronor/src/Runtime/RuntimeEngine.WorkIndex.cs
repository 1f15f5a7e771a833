/*
 * Turns each IR work into its starting runtime state and holds a precomputed index of works.
 * WorkStateInitializer is an F# function object that maps one IrWork to an (id, WorkRuntimeState)
 * pair. It takes the starting token count from one captured map, and takes a product spec from the
 * other only when the work starts with tokens. WorkIndex is an F# record of lookups, most of them
 * keyed by work id: ordering lists, call maps, policies, sensor data, product and fork data,
 * origin-flow data and two lazily computed values. Every field is set elsewhere, and each field
 * has a read-only property that returns it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    /// <summary>
    /// Keeps no state of its own apart from the two captured maps, so one instance can be applied
    /// to any number of works. Each call builds a new state object with its own per-call arrays.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkStateInitializer : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, WorkRuntimeState>>
    {
      /// <summary>
      /// Starting token count per work id. A work with no entry starts with 0 tokens.
      /// </summary>
      public FSharpMap<string, int> initialTokens;
      /// <summary>
      /// Product spec per work id. Invoke reads this map only for works that start with at least
      /// one token.
      /// </summary>
      public FSharpMap<string, int> productCommandSpecs;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkStateInitializer(FSharpMap<string, int> initialTokens, FSharpMap<string, int> productCommandSpecs) : base()
      {
        // The maps are stored by reference and not copied. FSharpMap is immutable, so later
        // changes made by the caller cannot alter what this instance sees.
        this.initialTokens = initialTokens;
        this.productCommandSpecs = productCommandSpecs;
      }
      public override Tuple<string, WorkRuntimeState> Invoke(Melronor.Ir.IrWork w)
      {
        // MapModule.TryFind returns an FSharpOption, and F# represents None as null. That is why
        // the null check below separates a missing id from a stored count.
        FSharpOption<int> foundTokens = MapModule.TryFind<string, int>(w.Id, initialTokens);
        // A stored count is used as it is, so an explicit 0 and a missing entry give the same
        // result.
        int tokens = foundTokens != null ? foundTokens.Value : 0;
        // Gives 1 for a work flagged as initially finished and 0 otherwise. The value is passed
        // into two separate constructor slots below.
        int finishedCount = w.InitialFinished ? 1 : 0;
        // The number of call bindings sets the length of all six per-call arrays. A work with no
        // bindings gets empty arrays, not null ones.
        int callCount = w.CallBindings.Length;
        string id = w.Id;
        // A work flagged as initially finished starts in Finish. Every other work starts in Ready.
        Melronor.Core.Phase phase = w.InitialFinished ? Melronor.Core.Phase.Finish : Melronor.Core.Phase.Ready;
        // True only when the work is initially finished and has no tokens. For example, finished
        // with no token entry gives true, while finished with 2 tokens gives false.
        bool finishedWithoutTokens = w.InitialFinished && tokens == 0;
        int productSpec = 0;
        // The spec stays 0 unless the work has tokens and the spec map has its id. For example, 3
        // tokens and a stored spec of 7 give 7, while 0 tokens and a stored spec of 7 still give
        // 0.
        if (tokens > 0)
        {
          FSharpOption<int> foundSpec = MapModule.TryFind<string, int>(w.Id, productCommandSpecs);
          if (foundSpec != null)
          {
            productSpec = foundSpec.Value;
          }
        }
        // Finished works start at a ratio of 1.0 and all others at 0.0.
        double finishedRatio = w.InitialFinished ? 1.0 : 0.0;
        // The constructor takes 32 arguments by position, so their order must match
        // WorkRuntimeState exactly. Apart from the derived values above, counters start at 0, one
        // slot starts at -1, and flags start false. Five zero-filled int arrays and one byte array
        // are created fresh for each work, so no two states share an array.
        return new Tuple<string, WorkRuntimeState>(id, new WorkRuntimeState(phase, finishedWithoutTokens, 0, finishedCount, finishedCount, false, tokens, productSpec, false, false, false, false, 0, -1, false, finishedRatio, 0, 0, 0, ArrayModule.ZeroCreate<int>(callCount), ArrayModule.ZeroCreate<int>(callCount), ArrayModule.ZeroCreate<int>(callCount), ArrayModule.ZeroCreate<byte>(callCount), ArrayModule.ZeroCreate<int>(callCount), ArrayModule.ZeroCreate<int>(callCount), false, 0, false, false, false, false, 0));
      }
    }
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [global::Microsoft.FSharp.Core.NoEquality]
    [global::Microsoft.FSharp.Core.NoComparison]
    internal sealed partial class WorkIndex
    {
      /// <summary>
      /// Work ids as an ordered list. The order follows how the index was built, and nothing here
      /// sorts it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<string> OrderIds;
      /// <summary>
      /// Works by id. Reading a missing key through the map indexer throws, while TryFind returns
      /// None.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, Melronor.Ir.IrWork> WorksById;
      /// <summary>
      /// Works kept as a list. UidRanks gives an int for each string key.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Melronor.Ir.IrWork> WorksByUid;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, int> UidRanks;
      /// <summary>
      /// Two separate maps from id to bool. Nothing here makes their key sets match or makes their
      /// values consistent with each other.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, bool> AllFalseFlags;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, bool> AllTrueFlags;
      /// <summary>
      /// For each work, a list of triples: the call spec, a string and a list of ints.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> ResolvedCallsMap;
      /// <summary>
      /// Each entry pairs a list of (string, int, call spec) triples with a single bool that covers
      /// the whole list.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, Tuple<FSharpList<Tuple<string, int, Melronor.Ir.IrCallSpec>>, bool>> IncomingV2CallMap;
      /// <summary>
      /// The ActionPolicy for each work id.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, Melronor.Core.ActionPolicy> PolicyMap;
      /// <summary>
      /// Three orderings of the same IrWork type. The strata list groups works under an int key,
      /// one list per key, in the order the pairs were built.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Melronor.Ir.IrWork> BottomUpList;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Melronor.Ir.IrWork> TopDownList;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<int, FSharpList<Melronor.Ir.IrWork>>> TopDownStrataList;
      /// <summary>
      /// A list of string pairs. Duplicates are possible, because a list does not remove them.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<string, string>> RangeApiPairList;
      /// <summary>
      /// One bool per work id, kept in an immutable F# map.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, bool> ForbidsInstantMap;
      /// <summary>
      /// An option for each work. None means the work has no entry data. Some holds two bytes, an
      /// int and two bools.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>> OwnSensorMap;
      /// <summary>
      /// Each list item is a seven-part tuple. Its last part is a bool option, so a missing value
      /// and false are kept apart.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>> IncomingSensorMap;
      /// <summary>
      /// These three are mutable Dictionary instances, unlike the immutable F# maps around them.
      /// Code that holds the index can change their contents after construction. Their indexers
      /// throw KeyNotFoundException for a missing key, so TryGetValue avoids that.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Collections.Generic.Dictionary<string, int> WatchdogMsMap;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Collections.Generic.Dictionary<string, int> ClosedDurationMap;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Collections.Generic.Dictionary<string, bool> OwnSensorFlags;
      /// <summary>
      /// Maps one string to another. It is kept alongside a spec map that gives each string an int.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, string> ProductCommandMap;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, int> ProductCommandSpecMap;
      /// <summary>
      /// Sets of work ids. Membership checks use ordinal string comparison.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpSet<string> ProductSinkSet;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpSet<string> ProductScrapSet;
      /// <summary>
      /// A set of string pairs. Tuples compare structurally, so a pair is found only when both
      /// strings match in the same order.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpSet<Tuple<string, string>> ProductFlowSet;
      /// <summary>
      /// Each key maps to a list of peer ids. An empty list and a missing key are different cases.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, FSharpList<string>> ForkPeersMap;
      /// <summary>
      /// Immutable map from a string key to an int, with one entry per key.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, int> FlowExitMap;
      /// <summary>
      /// The scalar fields used when matching joins, in list order.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Melronor.Ir.IrScalarField> JoinFieldList;
      /// <summary>
      /// Both values are computed once, on first access to their Value property, and the result is
      /// then reused. Creating the index does not run either computation.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Lazy<bool> TokenFieldsCache;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Lazy<FSharpList<Melronor.Ir.ForkWriteTrack>> ForkTracksCache;
      /// <summary>
      /// A mutable Dictionary whose values are lists of (work, interlock spec) pairs. Replacing an
      /// entry changes the index for every holder.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Collections.Generic.Dictionary<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrInterlockSpec>>> InterlocksMap;
      /// <summary>
      /// Each string-pair key comes with a list of works. This is a list and not a map, so a key
      /// can appear more than once and lookups are linear.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<Tuple<string, string>, FSharpList<Melronor.Ir.IrWork>>> NonOriginFlowList;
      /// <summary>
      /// A mutable Dictionary of one bool flag per work id. It carries the same caveats as the
      /// other Dictionary fields.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Collections.Generic.Dictionary<string, bool> RearmStubFlags;
      /// <summary>
      /// A single flag for the whole index, kept next to the set and list of origin-related ids
      /// that follow.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool OriginFlowFlag;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpSet<string> OriginIdSet;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<string> OriginSinkList;
      /// <summary>
      /// Each property returns its backing field directly with no copy. The numbers in the mapping
      /// attributes give the record field order, 0 through 34.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal FSharpList<string> Order
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return OrderIds; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal FSharpMap<string, Melronor.Ir.IrWork> ById
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return WorksById; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal FSharpList<Melronor.Ir.IrWork> ByUid
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return WorksByUid; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal FSharpMap<string, int> UidRank
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return UidRanks; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal FSharpMap<string, bool> AllFalse
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return AllFalseFlags; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal FSharpMap<string, bool> AllTrue
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return AllTrueFlags; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      internal FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> ResolvedCallsByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ResolvedCallsMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      internal FSharpMap<string, Tuple<FSharpList<Tuple<string, int, Melronor.Ir.IrCallSpec>>, bool>> IncomingV2CallsByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return IncomingV2CallMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      internal FSharpMap<string, Melronor.Core.ActionPolicy> EffectiveWorkPolicyByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return PolicyMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
      internal FSharpList<Melronor.Ir.IrWork> BottomUpWorks
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return BottomUpList; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
      internal FSharpList<Melronor.Ir.IrWork> TopDownWorks
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return TopDownList; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
      internal FSharpList<Tuple<int, FSharpList<Melronor.Ir.IrWork>>> TopDownStrata
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return TopDownStrataList; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
      internal FSharpList<Tuple<string, string>> RangeApiPairs
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return RangeApiPairList; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
      internal FSharpMap<string, bool> ForbidsInstantByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ForbidsInstantMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
      internal FSharpMap<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>> WorkOwnSensorByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return OwnSensorMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
      internal FSharpMap<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>> IncomingObsCallSensorsByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return IncomingSensorMap; }
      }
      /// <summary>
      /// This returns the live Dictionary. Adding or removing entries through it changes the stored
      /// index itself.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
      internal global::System.Collections.Generic.Dictionary<string, int> WatchdogMsByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return WatchdogMsMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
      internal global::System.Collections.Generic.Dictionary<string, int> ClosedDurationMsByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ClosedDurationMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
      internal global::System.Collections.Generic.Dictionary<string, bool> HasOwnSensorByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return OwnSensorFlags; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
      internal FSharpMap<string, string> ProductCommandWorks
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ProductCommandMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
      internal FSharpMap<string, int> ProductCommandSpecs
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ProductCommandSpecMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
      internal FSharpSet<string> ProductSinkWorks
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ProductSinkSet; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
      internal FSharpSet<string> ProductScrapWorks
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ProductScrapSet; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
      internal FSharpSet<Tuple<string, string>> ProductFlows
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ProductFlowSet; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 24)]
      internal FSharpMap<string, FSharpList<string>> ForkPeersBySink
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ForkPeersMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 25)]
      internal FSharpMap<string, int> FlowExitSpecs
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return FlowExitMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 26)]
      internal FSharpList<Melronor.Ir.IrScalarField> JoinMatchFields
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return JoinFieldList; }
      }
      /// <summary>
      /// Reading this property does not run the computation. Only the Value of the returned Lazy
      /// does, once.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 27)]
      internal Lazy<bool> HasTokenFieldsLazy
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return TokenFieldsCache; }
      }
      /// <summary>
      /// Returns the Lazy itself, so every reader shares one cached list of fork write tracks.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 28)]
      internal Lazy<FSharpList<Melronor.Ir.ForkWriteTrack>> ForkWriteTracksLazy
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return ForkTracksCache; }
      }
      /// <summary>
      /// Like the other Dictionary properties, this exposes the mutable instance the index holds,
      /// not a snapshot.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 29)]
      internal global::System.Collections.Generic.Dictionary<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrInterlockSpec>>> EffectiveInterlocksByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return InterlocksMap; }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 30)]
      internal FSharpList<Tuple<Tuple<string, string>, FSharpList<Melronor.Ir.IrWork>>> NonOriginWorksByFlow
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return NonOriginFlowList; }
      }
      /// <summary>
      /// Returns the live flag Dictionary. Any change made through it is seen by every user of this
      /// index.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 31)]
      internal global::System.Collections.Generic.Dictionary<string, bool> IsNextScanRearmStubByWork
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return RearmStubFlags; }
      }
      /// <summary>
      /// A plain bool copied out on read. Changing the returned value has no effect on the index.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 32)]
      internal bool HasOriginFlow
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return OriginFlowFlag; }
      }
      /// <summary>
      /// An immutable F# set of ids. Membership tests on it do not change the index.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 33)]
      internal FSharpSet<string> OriginReachableIds
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return OriginIdSet; }
      }
      /// <summary>
      /// A list of ids returned as stored. Its order follows how the index was built.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 34)]
      internal FSharpList<string> OriginSinkIds
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return OriginSinkList; }
      }
    }
  }
}
