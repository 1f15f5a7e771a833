/*
 * Function objects for a diagram layout that places works in lanes and columns and builds device
 * and step instances from them. The graph closures work on int-indexed arrays (in-degrees, lanes,
 * columns) that the caller owns; their Invoke methods read or write those arrays in place, so
 * every closure built over the same array sees the others' updates. Dropped edges are filtered out
 * of adjacency rows, zero in-degree nodes are picked, and lanes are lowered by relaxation or set
 * by position. The remaining closures pick out passive and active systems, build one DeviceInst
 * per system with its on and off work ids and width, and centre each StepInst in its column.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Host
{
    public static partial class HostScada
    {
        /// <summary>
        /// Filters one node's outgoing targets so that pairs recorded as dropped no longer take
        /// part in the layout.
        /// </summary>
        [Serializable]
        internal sealed class DroppedEdgeFilter : OptimizedClosures.FSharpFunc<int, int[], int[]>
        {
            /// <summary>
            /// Set of (int, int) node pairs shared with the caller; it is read here, not copied.
            /// </summary>
            public HashSet<Tuple<int, int>> dropped;

            internal DroppedEdgeFilter(HashSet<Tuple<int, int>> dropped)
            {
                this.dropped = dropped;
            }

            /// <summary>
            /// Returns a new array holding, in their original order, each target of u that
            /// DroppedPairFilter accepts for this set and u; the input array is left unchanged.
            /// </summary>
            public override int[] Invoke(int u, int[] targets)
            {
                return ArrayModule.Filter<int>(new DroppedPairFilter(dropped, u), targets);
            }
        }

        /// <summary>
        /// Tests whether a node has no remaining incoming edges.
        /// </summary>
        [Serializable]
        internal sealed class ZeroInDegreeTest : FSharpFunc<int, bool>
        {
            /// <summary>
            /// In-degree per node index, owned by the caller; because the array is shared, a node
            /// whose count the caller lowers to 0 passes on the next call.
            /// </summary>
            public int[] indeg;

            internal ZeroInDegreeTest(int[] indeg)
            {
                this.indeg = indeg;
            }

            /// <summary>
            /// A node index outside the array throws IndexOutOfRangeException.
            /// </summary>
            public override bool Invoke(int u)
            {
                return indeg[u] == 0;
            }
        }

        /// <summary>
        /// Lowers a target's lane to at most the lane of u plus an offset, so a node never sits
        /// more than that offset below its source.
        /// </summary>
        [Serializable]
        internal sealed class RelaxLaneEdge : OptimizedClosures.FSharpFunc<int, int, Unit>
        {
            public int[] lane;
            public int u;

            internal RelaxLaneEdge(int[] lane, int u)
            {
                this.lane = lane;
                this.u = u;
            }

            /// <summary>
            /// Only ever lowers lane[v]: with lane[u] = 2, j = 1 and lane[v] = 5 the result is 3,
            /// while lane[v] = 1 stays 1. Returning null is the F# unit value.
            /// </summary>
            public override Unit Invoke(int j, int v)
            {
                lane[v] = Math.Min(lane[v], lane[u] + j);
                return null;
            }
        }

        /// <summary>
        /// Writes a lane number straight into the shared lane array.
        /// </summary>
        [Serializable]
        internal sealed class LaneAssigner : OptimizedClosures.FSharpFunc<int, int, Unit>
        {
            public int[] lane;

            internal LaneAssigner(int[] lane)
            {
                this.lane = lane;
            }

            /// <summary>
            /// Overwrites any earlier lane: with k = 3 and u = 7, lane[7] becomes 3 whatever it
            /// held before.
            /// </summary>
            public override Unit Invoke(int k, int u)
            {
                lane[u] = k;
                return null;
            }
        }

        /// <summary>
        /// Builds a (lane, node) sort key, so nodes order by lane first and by index where lanes
        /// are equal.
        /// </summary>
        [Serializable]
        internal sealed class LaneKeyPairer : FSharpFunc<int, Tuple<int, int>>
        {
            public int[] lane;

            internal LaneKeyPairer(int[] lane)
            {
                this.lane = lane;
            }

            public override Tuple<int, int> Invoke(int u)
            {
                // For lane[4] = 2 this gives (2, 4), which sorts before (2, 5) and after (1, 9).
                return new Tuple<int, int>(lane[u], u);
            }
        }

        /// <summary>
        /// Pairs a work id with the column of its node index, for building an id-to-column map.
        /// </summary>
        [Serializable]
        internal sealed class ColumnPairer : OptimizedClosures.FSharpFunc<int, string, Tuple<string, int>>
        {
            public int[] column;

            internal ColumnPairer(int[] column)
            {
                this.column = column;
            }

            /// <summary>
            /// u indexes the column array while id only labels the result; with column[u] = 3 the
            /// pair is (id, 3).
            /// </summary>
            public override Tuple<string, int> Invoke(int u, string id)
            {
                return new Tuple<string, int>(id, column[u]);
            }
        }

        /// <summary>
        /// Pairs a work id with the lane of its node index, the lane counterpart of ColumnPairer.
        /// </summary>
        [Serializable]
        internal sealed class LanePairer : OptimizedClosures.FSharpFunc<int, string, Tuple<string, int>>
        {
            public int[] lane;

            internal LanePairer(int[] lane)
            {
                this.lane = lane;
            }

            public override Tuple<string, int> Invoke(int u, string id)
            {
                return new Tuple<string, int>(id, lane[u]);
            }
        }

        /// <summary>
        /// Sort key that orders works by their DeclarationOrder value.
        /// </summary>
        [Serializable]
        internal sealed class DeclarationOrderSelector : FSharpFunc<IrWork, int>
        {
            internal DeclarationOrderSelector()
            {
            }

            public override int Invoke(IrWork w)
            {
                return w.DeclarationOrder;
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly DeclarationOrderSelector Instance = new DeclarationOrderSelector();
        }

        /// <summary>
        /// Takes the part of a call string before its first dot, trimmed.
        /// </summary>
        [Serializable]
        internal sealed class FirstSegmentOf : FSharpFunc<string, string>
        {
            internal FirstSegmentOf()
            {
            }

            public override string Invoke(string c)
            {
                // "Pump.Start" gives "Pump" and " Pump .Run" gives "Pump"; a string without a dot
                // is returned whole but trimmed. A null string throws NullReferenceException.
                return c.Split('.')[0].Trim();
            }

            internal static readonly FirstSegmentOf Instance = new FirstSegmentOf();
        }

        /// <summary>
        /// Groups or sorts works by their system name.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameSelector : FSharpFunc<IrWork, string>
        {
            internal SystemNameSelector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.SystemName;
            }

            internal static readonly SystemNameSelector Instance = new SystemNameSelector();
        }

        /// <summary>
        /// Lists the system each call of a work goes to, using the call-to-system function it is
        /// given.
        /// </summary>
        [Serializable]
        internal sealed class CalledSystemsMapper : FSharpFunc<IrWork, FSharpList<string>>
        {
            public FSharpFunc<string, string> systemOfCall;

            internal CalledSystemsMapper(FSharpFunc<string, string> systemOfCall)
            {
                this.systemOfCall = systemOfCall;
            }

            public override FSharpList<string> Invoke(IrWork w)
            {
                // Keeps the order and any repeats of w.Calls: two calls into one system give that
                // name twice.
                return ListModule.Map<string, string>(systemOfCall, w.Calls);
            }
        }

        /// <summary>
        /// Tests whether a work belongs to system s and that system is marked passive.
        /// </summary>
        [Serializable]
        internal sealed class IsPassiveSystemNamed : FSharpFunc<IrWork, bool>
        {
            public string s;

            internal IsPassiveSystemNamed(string s)
            {
                this.s = s;
            }

            public override bool Invoke(IrWork w)
            {
                // The static string.Equals is ordinal and case-sensitive, and two nulls compare
                // equal; the kind is checked only once the name matches.
                if (string.Equals(w.SystemName, s))
                {
                    return w.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Decides whether a system name counts as passive: either some work declares it passive or
        /// it appears among the systems that works call.
        /// </summary>
        [Serializable]
        internal sealed class IsPassiveOrCalledSystem : FSharpFunc<string, bool>
        {
            public FSharpList<IrWork> works;
            public FSharpList<string> calledSystems;

            internal IsPassiveOrCalledSystem(FSharpList<IrWork> works, FSharpList<string> calledSystems)
            {
                this.works = works;
                this.calledSystems = calledSystems;
            }

            public override bool Invoke(string s)
            {
                // The declared kind is tried first; ContainsText on the called-system list is
                // consulted only when no work declares s passive.
                if (ListModule.Exists<IrWork>(new IsPassiveSystemNamed(s), works))
                {
                    return true;
                }
                return ContainsText<string>(s, s, calledSystems);
            }
        }

        /// <summary>
        /// Tests whether a work's system is missing from the passive system list, which makes the
        /// work active.
        /// </summary>
        [Serializable]
        internal sealed class IsActiveSystem : FSharpFunc<IrWork, bool>
        {
            public FSharpList<string> passiveSystems;

            internal IsActiveSystem(FSharpList<string> passiveSystems)
            {
                this.passiveSystems = passiveSystems;
            }

            public override bool Invoke(IrWork w)
            {
                string name = w.SystemName;
                // Negated, so a work whose system name is in the passive list gives false and
                // every other work gives true.
                return !ContainsValue<string>(name, name, passiveSystems);
            }
        }

        /// <summary>
        /// Key for grouping works by system name.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameKeySelector : FSharpFunc<IrWork, string>
        {
            internal SystemNameKeySelector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.SystemName;
            }

            internal static readonly SystemNameKeySelector Instance = new SystemNameKeySelector();
        }

        /// <summary>
        /// Projects a work to its Id.
        /// </summary>
        [Serializable]
        internal sealed class IdSelector : FSharpFunc<IrWork, string>
        {
            internal IdSelector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly IdSelector Instance = new IdSelector();
        }

        [Serializable]
        internal sealed partial class ActiveEdgeTupleMapper : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string, string>>>
        {
            /// <summary>
            /// Set of work ids held for mapping edge groups to (string, string, string) triples.
            /// </summary>
            public FSharpSet<string> activeIds;

            internal ActiveEdgeTupleMapper(FSharpSet<string> activeIds)
            {
                this.activeIds = activeIds;
            }
        }

        /// <summary>
        /// Key for building maps keyed by work Id.
        /// </summary>
        [Serializable]
        internal sealed class IdKeySelector : FSharpFunc<IrWork, string>
        {
            internal IdKeySelector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly IdKeySelector Instance = new IdKeySelector();
        }

        /// <summary>
        /// Tests whether a work's SystemName equals sysName exactly (ordinal, case-sensitive).
        /// </summary>
        [Serializable]
        internal sealed class IsSystemNamed : FSharpFunc<IrWork, bool>
        {
            public string sysName;

            internal IsSystemNamed(string sysName)
            {
                this.sysName = sysName;
            }

            public override bool Invoke(IrWork w)
            {
                return string.Equals(w.SystemName, sysName);
            }
        }

        /// <summary>
        /// Keeps mutexes both of whose ends are ids in the given set.
        /// </summary>
        [Serializable]
        internal sealed class BothEndsInSet : FSharpFunc<IrMutex, bool>
        {
            public FSharpSet<string> ids;

            internal BothEndsInSet(FSharpSet<string> ids)
            {
                this.ids = ids;
            }

            public override bool Invoke(IrMutex m)
            {
                // A mutex with only one end in the set is rejected, so Left in the set but Right
                // outside gives false.
                if (ids.Contains(m.Left))
                {
                    return ids.Contains(m.Right);
                }
                return false;
            }
        }

        /// <summary>
        /// Tests whether a system name is in the passive system list, via ContainsEntry.
        /// </summary>
        [Serializable]
        internal sealed class IsInPassiveList : FSharpFunc<string, bool>
        {
            public FSharpList<string> passiveSystems;

            internal IsInPassiveList(FSharpList<string> passiveSystems)
            {
                this.passiveSystems = passiveSystems;
            }

            public override bool Invoke(string s)
            {
                return ContainsEntry<string>(s, s, passiveSystems);
            }
        }

        /// <summary>
        /// Maps a work to the system of each of its calls, in call order.
        /// </summary>
        [Serializable]
        internal sealed class CallSystemsProjector : FSharpFunc<IrWork, FSharpList<string>>
        {
            public FSharpFunc<string, string> systemOfCall;

            internal CallSystemsProjector(FSharpFunc<string, string> systemOfCall)
            {
                this.systemOfCall = systemOfCall;
            }

            public override FSharpList<string> Invoke(IrWork w)
            {
                return ListModule.Map<string, string>(systemOfCall, w.Calls);
            }
        }

        /// <summary>
        /// Selects the works of one named system; DeviceInstFactory uses it to gather a device's
        /// works.
        /// </summary>
        [Serializable]
        internal sealed class IsSystemWithName : FSharpFunc<IrWork, bool>
        {
            public string sysName;

            internal IsSystemWithName(string sysName)
            {
                this.sysName = sysName;
            }

            public override bool Invoke(IrWork w)
            {
                return string.Equals(w.SystemName, sysName);
            }
        }

        /// <summary>
        /// Finds the work whose Id is the mutex's Left end.
        /// </summary>
        [Serializable]
        internal sealed class IsLeftEndWork : FSharpFunc<IrWork, bool>
        {
            public IrMutex m;

            internal IsLeftEndWork(IrMutex m)
            {
                this.m = m;
            }

            public override bool Invoke(IrWork w)
            {
                return string.Equals(w.Id, m.Left);
            }
        }

        /// <summary>
        /// Finds the work whose Id is the mutex's Right end.
        /// </summary>
        [Serializable]
        internal sealed class IsRightEndWork : FSharpFunc<IrWork, bool>
        {
            public IrMutex m;

            internal IsRightEndWork(IrMutex m)
            {
                this.m = m;
            }

            public override bool Invoke(IrWork w)
            {
                return string.Equals(w.Id, m.Right);
            }
        }

        /// <summary>
        /// Maps a string to the value largestTextElement gives for it, used when sizing device
        /// boxes.
        /// </summary>
        [Serializable]
        internal sealed class LargestElementLength : FSharpFunc<string, int>
        {
            internal LargestElementLength()
            {
            }

            public override int Invoke(string text)
            {
                return largestTextElement(text);
            }

            internal static readonly LargestElementLength Instance = new LargestElementLength();
        }

        /// <summary>
        /// Projects a work to its Id, used to list a device's work ids for width measurement.
        /// </summary>
        [Serializable]
        internal sealed class IdProjector : FSharpFunc<IrWork, string>
        {
            internal IdProjector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly IdProjector Instance = new IdProjector();
        }

        /// <summary>
        /// Projects a work to its QualifiedId.
        /// </summary>
        [Serializable]
        internal sealed class QualifiedIdSelector : FSharpFunc<IrWork, string>
        {
            internal QualifiedIdSelector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.QualifiedId;
            }

            internal static readonly QualifiedIdSelector Instance = new QualifiedIdSelector();
        }

        /// <summary>
        /// Tests whether a call string targets sysName, using the same first-segment rule as
        /// FirstSegmentOf.
        /// </summary>
        [Serializable]
        internal sealed class IsCallToSystem : FSharpFunc<string, bool>
        {
            public string sysName;

            internal IsCallToSystem(string sysName)
            {
                this.sysName = sysName;
            }

            public override bool Invoke(string c)
            {
                // "Valve.Open" matches sysName "Valve" but "Valve2.Open" does not, since the
                // comparison is exact and ordinal.
                return string.Equals(c.Split('.')[0].Trim(), sysName);
            }
        }

        /// <summary>
        /// Tests whether any call of a work goes to sysName; a work with no calls gives false.
        /// </summary>
        [Serializable]
        internal sealed class CallsSystem : FSharpFunc<IrWork, bool>
        {
            public string sysName;

            internal CallsSystem(string sysName)
            {
                this.sysName = sysName;
            }

            public override bool Invoke(IrWork w)
            {
                return ListModule.Exists<string>(new IsCallToSystem(sysName), w.Calls);
            }
        }

        /// <summary>
        /// Builds the DeviceInst for one system name, choosing which of its works turns the device
        /// on and which turns it off.
        /// </summary>
        [Serializable]
        internal sealed class DeviceInstFactory : FSharpFunc<string, DeviceInst>
        {
            /// <summary>
            /// The IR is passed to FindSystemMutex when looking up this system's mutex.
            /// </summary>
            public ControlProjectIr ir;
            public FSharpList<IrWork> works;
            /// <summary>
            /// Works whose Calls are scanned to record which of them call this device.
            /// </summary>
            public FSharpList<IrWork> activeWorks;

            internal DeviceInstFactory(ControlProjectIr ir, FSharpList<IrWork> works, FSharpList<IrWork> activeWorks)
            {
                this.ir = ir;
                this.works = works;
                this.activeWorks = activeWorks;
            }

            /// <summary>
            /// systemWorks keeps the order of works, which decides on and off when there is no
            /// mutex. With a mutex the ends are looked up among this system's works; when both are
            /// found, the end that starts finished becomes off, but only if the other does not also
            /// start finished.
            /// </summary>
            public override DeviceInst Invoke(string sysName)
            {
                FSharpList<IrWork> systemWorks = ListModule.Filter<IrWork>(new IsSystemWithName(sysName), works);
                FSharpOption<string> onId;
                FSharpOption<string> offId;
                FSharpOption<IrMutex> mutex = FindSystemMutex(ir, works, sysName);
                if (mutex != null)
                {
                    IrMutex m = mutex.Value;
                    FSharpOption<IrWork> leftWork = ListModule.TryFind<IrWork>(new IsLeftEndWork(m), systemWorks);
                    FSharpOption<IrWork> rightWork = ListModule.TryFind<IrWork>(new IsRightEndWork(m), systemWorks);
                    // If either end is not among this system's works, the mutex's own Left and
                    // Right ids are used as on and off without checking them.
                    if (leftWork != null && rightWork != null)
                    {
                        IrWork left = leftWork.Value;
                        IrWork right = rightWork.Value;
                        // Left finished and right not gives on = right, off = left; every other
                        // mix, both finished included, gives on = left, off = right.
                        if (left.InitialFinished && !right.InitialFinished)
                        {
                            onId = FSharpOption<string>.Some(right.Id);
                            offId = FSharpOption<string>.Some(left.Id);
                        }
                        else
                        {
                            onId = FSharpOption<string>.Some(left.Id);
                            offId = FSharpOption<string>.Some(right.Id);
                        }
                    }
                    else
                    {
                        onId = FSharpOption<string>.Some(m.Left);
                        offId = FSharpOption<string>.Some(m.Right);
                    }
                }
                else if (systemWorks.IsEmpty)
                {
                    onId = null;
                    offId = null;
                }
                else if (systemWorks.Tail.IsEmpty)
                {
                    onId = FSharpOption<string>.Some(systemWorks.Head.Id);
                    offId = null;
                }
                else
                {
                    IrWork first = systemWorks.Head;
                    IrWork second = systemWorks.Tail.Head;
                    if (first.InitialFinished)
                    {
                        onId = FSharpOption<string>.Some(second.Id);
                        offId = FSharpOption<string>.Some(first.Id);
                    }
                    else
                    {
                        onId = FSharpOption<string>.Some(first.Id);
                        offId = FSharpOption<string>.Some(second.Id);
                    }
                }

                // The list always holds sysName, so it is never empty and Max has a value even for
                // a system with no works.
                int widest = ListModule.Max<int>(
                    ListModule.Map<string, int>(
                        LargestElementLength.Instance,
                        FSharpList<string>.Cons(sysName, ListModule.Map<IrWork, string>(IdProjector.Instance, systemWorks))));

                // Width is at least devW and grows 12.5 per unit of the widest name: a widest
                // value of 10 gives 20 + 125 = 145. x and y start at 0.0; the last argument lists
                // the qualified ids of active works that call this system.
                return new DeviceInst(
                    "dev-" + sysName,
                    sysName,
                    kindOf(sysName, systemWorks),
                    0.0,
                    0.0,
                    Math.Max(devW, 20.0 + 12.5 * widest),
                    devH,
                    systemWorks,
                    onId,
                    offId,
                    ListModule.Map<IrWork, string>(
                        QualifiedIdSelector.Instance,
                        ListModule.Filter<IrWork>(new CallsSystem(sysName), activeWorks)));
            }
        }

        /// <summary>
        /// Keys a device by its name for building a name-to-device map.
        /// </summary>
        [Serializable]
        internal sealed class DeviceKeyPairer : FSharpFunc<DeviceInst, Tuple<string, DeviceInst>>
        {
            internal DeviceKeyPairer()
            {
            }

            public override Tuple<string, DeviceInst> Invoke(DeviceInst d)
            {
                return new Tuple<string, DeviceInst>(d.name, d);
            }

            internal static readonly DeviceKeyPairer Instance = new DeviceKeyPairer();
        }

        [Serializable]
        internal sealed partial class DeviceLookup : FSharpFunc<string, FSharpOption<DeviceInst>>
        {
            /// <summary>
            /// Map from name to device that this lookup reads.
            /// </summary>
            public FSharpMap<string, DeviceInst> deviceMap;

            internal DeviceLookup(FSharpMap<string, DeviceInst> deviceMap)
            {
                this.deviceMap = deviceMap;
            }
        }

        /// <summary>
        /// Returns the larger of two ints, the first one when they are equal, for reducing to a
        /// maximum.
        /// </summary>
        [Serializable]
        internal sealed class MaxIntCombiner : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal MaxIntCombiner()
            {
            }

            public override int Invoke(int e1, int e2)
            {
                if (e1 < e2)
                {
                    return e2;
                }
                return e1;
            }

            internal static readonly MaxIntCombiner Instance = new MaxIntCombiner();
        }

        /// <summary>
        /// Takes the int half of an (id, value) pair, such as a column or lane number.
        /// </summary>
        [Serializable]
        internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, int>, int>
        {
            internal SecondItemSelector()
            {
            }

            public override int Invoke(Tuple<string, int> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly SecondItemSelector Instance = new SecondItemSelector();
        }

        /// <summary>
        /// Returns the larger of two doubles; Math.Max gives NaN if either input is NaN.
        /// </summary>
        [Serializable]
        internal sealed class MaxDoubleCombiner : OptimizedClosures.FSharpFunc<double, double, double>
        {
            internal MaxDoubleCombiner()
            {
            }

            public override double Invoke(double e1, double e2)
            {
                return Math.Max(e1, e2);
            }

            internal static readonly MaxDoubleCombiner Instance = new MaxDoubleCombiner();
        }

        /// <summary>
        /// Reads a device's w2 value, which MaxDoubleCombiner can reduce to a maximum.
        /// </summary>
        [Serializable]
        internal sealed class DeviceExtentSelector : FSharpFunc<DeviceInst, double>
        {
            internal DeviceExtentSelector()
            {
            }

            public override double Invoke(DeviceInst d)
            {
                return d.w2;
            }

            internal static readonly DeviceExtentSelector Instance = new DeviceExtentSelector();
        }

        /// <summary>
        /// Returns the larger of two ints, keeping e1 on a tie, for finding the highest index.
        /// </summary>
        [Serializable]
        internal sealed class MaxIndexCombiner : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal MaxIndexCombiner()
            {
            }

            public override int Invoke(int e1, int e2)
            {
                if (e1 < e2)
                {
                    return e2;
                }
                return e1;
            }

            internal static readonly MaxIndexCombiner Instance = new MaxIndexCombiner();
        }

        /// <summary>
        /// Tests whether an edge's target column is at or left of its source column, so the edge
        /// does not run forward.
        /// </summary>
        [Serializable]
        internal sealed class ColumnOrderCheck : FSharpFunc<Tuple<string, string, string>, bool>
        {
            public FSharpMap<string, int> columns;

            internal ColumnOrderCheck(FSharpMap<string, int> columns)
            {
                this.columns = columns;
            }

            public override bool Invoke(Tuple<string, string, string> tupledArg)
            {
                string from = tupledArg.Item1;
                string to = tupledArg.Item2;
                // With from in column 2, to in column 2 gives true and to in column 3 gives false.
                // Either id missing from the map throws KeyNotFoundException; the third item of
                // the tuple is not read.
                return columns[to] <= columns[from];
            }
        }

        /// <summary>
        /// Places a work's step in its column and row, centred horizontally within the column
        /// width.
        /// </summary>
        [Serializable]
        internal sealed class StepInstFactory : FSharpFunc<IrWork, StepInst>
        {
            public FSharpMap<string, int> columns;
            public double[] columnWidths;
            public double[] columnX;
            /// <summary>
            /// Row index per work id; a work missing from it makes Invoke throw
            /// KeyNotFoundException, as a work missing from columns does.
            /// </summary>
            public Dictionary<string, int> rowOf;
            public double[] rowY;

            internal StepInstFactory(FSharpMap<string, int> columns, double[] columnWidths, double[] columnX, Dictionary<string, int> rowOf, double[] rowY)
            {
                this.columns = columns;
                this.columnWidths = columnWidths;
                this.columnX = columnX;
                this.rowOf = rowOf;
                this.rowY = rowY;
            }

            public override StepInst Invoke(IrWork work)
            {
                int column = columns[work.Id];
                double width = stepLayout(work.Id, work.Calls).Item1;
                // x centres the step: columnX 100, column width 200 and step width 120 give 100 +
                // 40 = 140. A step wider than its column gets an x left of columnX.
                return new StepInst(work, columnX[column] + (columnWidths[column] - width) / 2.0, rowY[rowOf[work.Id]], work.Calls);
            }
        }

        /// <summary>
        /// Tests whether a usage refers to this device by comparing instanceId exactly (ordinal).
        /// </summary>
        [Serializable]
        internal sealed class IsUseOfDevice : FSharpFunc<DeviceUse, bool>
        {
            public DeviceInst device;

            internal IsUseOfDevice(DeviceInst device)
            {
                this.device = device;
            }

            public override bool Invoke(DeviceUse usage)
            {
                return string.Equals(usage.instanceId, device.instanceId);
            }
        }

        [Serializable]
        internal sealed partial class DeviceUseCollector : FSharpFunc<DeviceInst, DeviceInst>
        {
            /// <summary>
            /// List of device uses shared with the caller.
            /// </summary>
            public List<DeviceUse> uses;

            internal DeviceUseCollector(List<DeviceUse> uses)
            {
                this.uses = uses;
            }
        }
    }
}
