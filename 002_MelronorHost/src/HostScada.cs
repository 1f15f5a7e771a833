/*
 * Supports scene layout and lookups over the IR: it maps device id keywords to asset kinds, sizes
 * device boxes from wrapped text, hashes scenes, and finds mutexes and devices for works. The core
 * is workColumns, which groups works that reach each other through edges, using StrongConnect
 * (Tarjan's strongly connected components) with shared index, low-link, stack and counter state.
 * It then orders those groups with Kahn's algorithm to assign column starts. The layout constants
 * are pass-through reads of Serialization.SymbolLibrary, and deviceLayout takes its line widths
 * and spacings as literals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Host;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class HostScada
{
    /// <summary>Inferred behaviour kind from a device id keyword. Unknown ids -> None.</summary>
    public static FSharpOption<AssetKind> kindOfId(string id)
    {
        // A null id becomes empty, and trimming plus invariant lowercasing make the match
        // case-insensitive, so " Robot " yields Robot.
        string low = ((id == null ? "" : id).Trim()).ToLowerInvariant();
        string text = low;
        switch (text)
        {
            case "clamp":
                return FSharpOption<AssetKind>.Some(AssetKind.Clamp);
            case "gate":
                return FSharpOption<AssetKind>.Some(AssetKind.Gate);
            case "cylinder":
                return FSharpOption<AssetKind>.Some(AssetKind.Cylinder);
            case "robot":
                return FSharpOption<AssetKind>.Some(AssetKind.Robot);
            case "inspector":
                return FSharpOption<AssetKind>.Some(AssetKind.Inspector);
            case "spindle":
                return FSharpOption<AssetKind>.Some(AssetKind.Spindle);
            case "buffer":
                return FSharpOption<AssetKind>.Some(AssetKind.Buffer);
            case "conveyor":
                return FSharpOption<AssetKind>.Some(AssetKind.Conveyor);
            case "welder":
                return FSharpOption<AssetKind>.Some(AssetKind.Welder);
            case "generic":
                return FSharpOption<AssetKind>.Some(AssetKind.Generic);
            // A null FSharpOption is F# None, so any keyword not listed above yields None.
            default:
                return null;
        }
    }
    /// <summary>
    /// True once the matcher accepts an element; an empty list gives false.
    /// </summary>
    internal static bool ContainsName(string n, FSharpList<string> xs)
    {
        return ListModule.Exists<string>(new NameMatcher(n), xs);
    }
    internal static bool ContainsWorkName(string wn, FSharpList<string> xs)
    {
        return ListModule.Exists<string>(new WorkNameMatcher(wn), xs);
    }
    /// <summary>
    /// Mixes each field into the running value in a fixed order (height, width, the five lists,
    /// then project name), so reordering these steps changes every hash produced.
    /// </summary>
    internal static int CombinedHash(IEqualityComparer comp, Scene2d @this, Unit unitVar)
    {
        int acc = 0;
        // Each step shifts the previous accumulator left by 6 and right by 2, so a field's
        // contribution depends on all fields hashed before it.
        acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.HeightValue) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.WidthValue) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (@this.StepEdgeList.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (@this.StepList.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (@this.DeviceUseList.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (@this.DeviceList.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (@this.ControllerList.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        int nxt = -1640531527;
        string value = @this.ProjectName;
        int num;
        // A null ProjectName contributes 0 instead of throwing.
        if (value == null)
        {
            num = 0;
        }
        else
        {
            num = value.GetHashCode();
        }
        acc = nxt + (num + ((acc << 6) + (acc >> 2)));
        return acc;
    }
    /// <summary>
    /// These properties return Serialization.SymbolLibrary values on every read and hold no copy of
    /// their own.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Tuple<double, double, double> DeviceMargins
    {
        get
        {
            return Serialization.SymbolLibrary.BaseSize;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static double devW
    {
        get
        {
            return Serialization.SymbolLibrary.BaseWidth;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static double devH
    {
        get
        {
            return Serialization.SymbolLibrary.BaseHeight;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static double devGap
    {
        get
        {
            return Serialization.SymbolLibrary.BaseDepth;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Tuple<double, double, double, double> StepMargins
    {
        get
        {
            return Serialization.SymbolLibrary.FrameSize;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static double stepW
    {
        get
        {
            return Serialization.SymbolLibrary.MarginLeft;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static double stepH
    {
        get
        {
            return Serialization.SymbolLibrary.MarginTop;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static double stepGap
    {
        get
        {
            return Serialization.SymbolLibrary.MarginRight;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static double laneStepY
    {
        get
        {
            return Serialization.SymbolLibrary.MarginBottom;
        }
    }
    /// <summary>
    /// Returns (total height, wrapped name lines, wrapped work lines, height up to the end of the
    /// name block); the width limits and spacings are literals here.
    /// </summary>
    internal static Tuple<double, FSharpList<string>, FSharpList<string>, double> deviceLayout(DeviceInst device)
    {
        FSharpOption<string> label = device.pairRight;
        FSharpList<IrWork> works = device.works2;
        string defaultArg;
        // A non-null tail marks a non-empty F# list, so the first work's Id is the fallback and an
        // empty list gives an empty fallback.
        if (works.TailOrNull != null)
        {
            defaultArg = works.HeadOrDefault.Id;
        }
        else
        {
            defaultArg = "";
        }
        // pairRight wins when it is Some; otherwise the fallback chosen above is used.
        string workName = Operators.DefaultArg<string>(label, defaultArg);
        double num = device.w2 - 20.0;
        FSharpList<string> headLines;
        // Name lines fit (w2 - 20) / 12.5 characters, clamped to at least 1; for w2 = 145 that is
        // 10, and a width under 32.5 still gives 1.
        int num2 = (int)(num / 12.5);
        int num3;
        if (1 < num2)
        {
            num3 = num2;
        }
        else
        {
            num3 = 1;
        }
        headLines = HostScada.textLines(num3, device.name);
        num = device.w2 - 20.0;
        FSharpList<string> workLines;
        // Work lines use a narrower 10.5 per character, so w2 = 145 allows 11 (125 / 10.5 = 11.9
        // truncated).
        int num4 = (int)(num / 10.5);
        int num5;
        if (1 < num4)
        {
            num5 = num4;
        }
        else
        {
            num5 = 1;
        }
        workLines = HostScada.textLines(num5, workName);
        // With h = 40 and two name lines, headBody = 40 + 14 + 32 = 86.
        double headBody = device.h + 14.0 + (double)headLines.Length * 16.0;
        // The first work line is included in the 10 of padding, so one work line gives 86 + 0 + 10
        // = 96 and each extra line adds 14.
        return new Tuple<double, FSharpList<string>, FSharpList<string>, double>(headBody + (double)(workLines.Length - 1) * 14.0 + 10.0, headLines, workLines, headBody);
    }
    /// <summary>
    /// One visit of Tarjan's algorithm: it numbers id, explores its successors, and, if id is a
    /// component root, emits that component into components; next is the shared visit counter.
    /// </summary>
    internal static void StrongConnect(FSharpMap<string, int> order, FSharpMap<string, FSharpList<string>> adjacent, Dictionary<string, int> indices, Dictionary<string, int> low, Stack<string> stack, HashSet<string> onStack, List<FSharpList<string>> components, FSharpRef<int> next, string id)
    {
        indices[id] = next.contents;
        low[id] = next.contents;
        next.contents += 1;
        stack.Push(id);
        bool flag = onStack.Add(id);
        // The F# Map indexer throws KeyNotFoundException, so every visited id needs an entry in
        // adjacent.
        FSharpList<string> items = adjacent[id];
        FSharpList<string> tail = items.TailOrNull;
        while (tail != null)
        {
            string next2 = items.HeadOrDefault;
            if (indices.ContainsKey(next2))
            {
                // Visited successors off the stack belong to components already emitted and must
                // not lower this node's low-link.
                if (onStack.Contains(next2))
                {
                    Dictionary<string, int> dictionary = low;
                    string key = id;
                    int num;
                    if (low[id] < indices[next2])
                    {
                        num = low[id];
                    }
                    else
                    {
                        num = indices[next2];
                    }
                    dictionary[key] = num;
                }
            }
            else
            {
                // Recursion depth grows with the longest unvisited path, so a very long chain of
                // edges can exhaust the call stack.
                StrongConnect(order, adjacent, indices, low, stack, onStack, components, next, next2);
                Dictionary<string, int> dictionary2 = low;
                string key2 = id;
                int num2;
                if (low[id] < low[next2])
                {
                    num2 = low[id];
                }
                else
                {
                    num2 = low[next2];
                }
                dictionary2[key2] = num2;
            }
            items = tail;
            tail = items.TailOrNull;
        }
        // Equal index and low-link mark id as the root, so everything above it on the stack, with
        // id, forms one component.
        if (low[id] == indices[id])
        {
            items = FSharpList<string>.Empty;
            flag = false;
            while (!flag)
            {
                string popped = stack.Pop();
                bool flag2 = onStack.Remove(popped);
                items = FSharpList<string>.Cons(popped, items);
                flag = string.Equals(popped, id);
            }
            // Members are sorted by their position in order, so a component's list follows the
            // input work order.
            components.Add(ListModule.SortBy<string, int>(new OrderKeySelector(order), items));
        }
    }
    /// <summary>
    /// The count of links the filter accepts for group i; workColumns uses it as group i's
    /// indegree.
    /// </summary>
    internal static int CountIncomingLinks(FSharpList<Tuple<int, int>> links, int i)
    {
        return ListModule.Filter<Tuple<int, int>>(new LinkFromIndexFilter(i), links).Length;
    }
    /// <summary>
    /// Gives each work id a column: works in one strongly connected component share a group, and a
    /// group starts no earlier than the end of every group linked into it.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpMap<string, int> workColumns(FSharpList<IrWork> works, FSharpList<Tuple<string, string, string>> edges)
    {
        FSharpList<string> names = ListModule.Map<IrWork, string>(WorkIdSelector.Instance, works);
        // Map.ofList keeps the last pair for a repeated key, so duplicate work ids keep only their
        // last order value.
        FSharpMap<string, int> order = MapModule.OfList<string, int>(ListModule.Map<IrWork, Tuple<string, int>>(WorkIdOrderSelector.Instance, works));
        FSharpMap<string, FSharpList<string>> adjacent = MapModule.OfList<string, FSharpList<string>>(ListModule.Map<string, Tuple<string, FSharpList<string>>>(new AdjacencyBuilder(edges, order), names));
        Dictionary<string, int> indices = new Dictionary<string, int>();
        Dictionary<string, int> low = new Dictionary<string, int>();
        Stack<string> stack = new Stack<string>();
        HashSet<string> onStack = new HashSet<string>();
        List<FSharpList<string>> components = new List<FSharpList<string>>();
        FSharpRef<int> next = new FSharpRef<int>(0);
        FSharpList<string> list = names;
        FSharpList<string> tail = list.TailOrNull;
        // Starting from each unvisited id in list order makes sure disconnected works are still
        // placed in some component.
        while (tail != null)
        {
            string id = list.HeadOrDefault;
            if (!indices.ContainsKey(id))
            {
                StrongConnect(order, adjacent, indices, low, stack, onStack, components, next, id);
            }
            list = tail;
            tail = list.TailOrNull;
        }
        // Components are sorted by the order key before receiving indexes, so group numbering is
        // stable for a given input.
        FSharpList<string>[] ordered = SeqModule.ToArray<FSharpList<string>>(SeqModule.SortBy<FSharpList<string>, int>(new ComponentOrderKey(order), components));
        FSharpList<FSharpList<Tuple<string, int>>> grouped = ArrayModule.ToList<FSharpList<Tuple<string, int>>>(ArrayModule.MapIndexed<FSharpList<string>, FSharpList<Tuple<string, int>>>(ComponentLayerMapper.Instance, ordered));
        FSharpMap<string, int> componentOf = MapModule.OfList<string, int>(ListModule.Concat<Tuple<string, int>>(grouped));
        // Edges inside one group are dropped by Choose, and Distinct keeps each group pair once,
        // so indegree and the decrement loop count the same links.
        FSharpList<Tuple<int, int>> links = ListModule.Distinct<Tuple<int, int>>(ListModule.Choose<Tuple<string, string, string>, Tuple<int, int>>(new CrossGroupEdgeSelector(componentOf), edges));
        int[] indegree = new int[ordered.Length];
        for (int i = 0; i < indegree.Length; i++)
        {
            indegree[i] = CountIncomingLinks(links, i);
        }
        int[] start = ArrayModule.ZeroCreate<int>(ordered.Length);
        // Taking the minimum of a SortedSet processes ready groups lowest index first, so ties
        // resolve the same way on every run.
        SortedSet<int> sortedSet = new SortedSet<int>();
        for (int j = 0; j < ordered.Length; j++)
        {
            if (indegree[j] == 0)
            {
                bool flag = sortedSet.Add(j);
            }
        }
        // Each removed group scans the whole link list, costing groups times links in total.
        while (sortedSet.Count > 0)
        {
            int min = sortedSet.Min;
            bool flag2 = sortedSet.Remove(min);
            FSharpList<Tuple<int, int>> rest = links;
            FSharpList<Tuple<int, int>> tail2 = rest.TailOrNull;
            while (tail2 != null)
            {
                Tuple<int, int> tuple = rest.HeadOrDefault;
                int item = tuple.Item2;
                int item2 = tuple.Item1;
                if (item2 == min)
                {
                    int current = start[item];
                    // A group starts after the end of each predecessor: group 0 with 2 works at
                    // start 0 pushes a linked group to max(its start, 0 + 2) = 2.
                    int reach = start[min] + ordered[min].Length;
                    int num4;
                    if (current < reach)
                    {
                        num4 = reach;
                    }
                    else
                    {
                        num4 = current;
                    }
                    start[item] = num4;
                    indegree[item] -= 1;
                    // A group joins the ready set only after all of its incoming links have been
                    // applied, so its start is final when it is processed.
                    if (indegree[item] == 0)
                    {
                        bool flag3 = sortedSet.Add(item);
                    }
                }
                rest = tail2;
                tail2 = rest.TailOrNull;
            }
        }
        // The computed starts are turned back into per-work columns through
        // ComponentPositionMapper.
        grouped = ArrayModule.ToList<FSharpList<Tuple<string, int>>>(ArrayModule.MapIndexed<FSharpList<string>, FSharpList<Tuple<string, int>>>(new ComponentPositionMapper(start), ordered));
        return MapModule.OfList<string, int>(ListModule.Concat<Tuple<string, int>>(grouped));
    }
    /// <summary>
    /// Returns 0 for a node with no incoming edges and n otherwise.
    /// </summary>
    internal static int IndegreeOrZero(int n, int[] indeg, int u)
    {
        if (indeg[u] == 0)
        {
            return 0;
        }
        return n;
    }
    /// <summary>
    /// Linear scan using ordinal, case-sensitive string.Equals; a null s matches a null element,
    /// and an empty list gives false.
    /// </summary>
    internal static bool ContainsText<T>(string s, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(s, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }
    /// <summary>
    /// Same ordinal scan as ContainsText, returning true on the first equal element.
    /// </summary>
    internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(value, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }
    /// <summary>
    /// Collects the ids of works that IsSystemNamed accepts for sysName and returns the first mutex
    /// in ir.Mutexes that BothEndsInSet accepts for that id set, or None.
    /// </summary>
    internal static FSharpOption<IrMutex> FindSystemMutex(ControlProjectIr ir, FSharpList<IrWork> works, string sysName)
    {
        FSharpList<IrWork> source = ListModule.Filter<IrWork>(new IsSystemNamed(sysName), works);
        FSharpList<string> ids = ListModule.Map<IrWork, string>(IdKeySelector.Instance, source);
        FSharpSet<string> workIds = new FSharpSet<string>(ids);
        return ListModule.TryFind<IrMutex>(new BothEndsInSet(workIds), ir.Mutexes);
    }
    /// <summary>
    /// Same ordinal scan as ContainsText.
    /// </summary>
    internal static bool ContainsEntry<T>(string s, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(s, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }
    /// <summary>
    /// Calls are mapped to system names, duplicates are removed keeping first-seen order, and names
    /// that DeviceLookup finds no device for are dropped by Choose.
    /// </summary>
    internal static FSharpList<DeviceInst> DevicesForWork(FSharpFunc<string, string> systemOfCall, FSharpMap<string, DeviceInst> deviceMap, IrWork work)
    {
        return ListModule.Choose<string, DeviceInst>(new DeviceLookup(deviceMap), ListModule.Distinct<string>(ListModule.Map<string, string>(systemOfCall, work.Calls)));
    }
}
