/*
 * Maps authored references and endpoint items to instance labels, and gives small list helpers for
 * the causal links between them. bbr splits a reference into parts and works out system
 * coordinates from an optional leading system part. It then matches the remaining one-part or
 * two-part path against the work declarations and looks the unique match up in the label map. bbs
 * runs endpoint items through resolveEndpointItemName in the same way, and bbw builds labels from
 * WorkInstanceOrigin values. The other closures are selectors, filters and projections over
 * EndpointItem, CausalLink and name tuples, for use with ListModule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    internal sealed partial class bbr : FSharpFunc<string, FSharpOption<string>>
    {
      /// <summary>
      /// Returns Some(label plus member suffix) only when the reference gives usable coordinates
      /// and matches exactly one declaration. An empty reference, zero or several matches, or a
      /// missing label all give None.
      /// </summary>
      public override FSharpOption<string> Invoke(string origin)
      {
        FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> parts = authoredReferenceParts(origin);
        FSharpOption<FSharpList<int>> coords = null;
        FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> rest;
        // On an F# list TailOrNull is null only for the empty list, so this test means there is at
        // least one part.
        if (parts != null && parts.TailOrNull != null)
        {
          FSharpList<Tuple<string, FSharpOption<FSharpList<string>>>> tail = parts.TailOrNull;
          string head = parts.HeadOrDefault.Item1;
          // The leading part is taken as a system reference only if it names this system and at
          // least one more part follows it. A lone part equal to s.Name falls through and is read
          // as a work name instead.
          if (string.Equals(head, s.Name) && tail.TailOrNull != null)
          {
            FSharpOption<FSharpList<string>> arguments = parts.HeadOrDefault.Item2;
            // A system part with no argument list keeps the current coordinates unchanged.
            if (arguments == null)
            {
              coords = FSharpOption<FSharpList<int>>.Some(currentCoords);
              rest = tail;
            }
            else
            {
              FSharpList<string> argumentNames = arguments.Value;
              // A system with no declared index names gets an empty name list, and so an empty
              // index map unless currentCoords is also empty.
              FSharpOption<FSharpList<string>> declaredIndices = MapModule.TryFind(s.Name, ctx.SystemIndexNames);
              FSharpList<string> indexNames;
              if (declaredIndices == null)
              {
                indexNames = FSharpList<string>.Empty;
              }
              else
              {
                indexNames = declaredIndices.Value;
              }

              FSharpMap<string, int> index;
              // Names are paired with coordinates by position only when the counts agree. For
              // example, ["i"; "k"] with [2; 5] gives i→2 and k→5, but the same names with [2; 5;
              // 7] give an empty map.
              if (indexNames.Length == currentCoords.Length)
              {
                FSharpList<Tuple<string, int>> pairs = ListModule.Zip(indexNames, currentCoords);
                index = MapModule.OfList(pairs);
              }
              else
              {
                index = MapModule.Empty<string, int>();
              }

              FSharpList<FSharpOption<int>> resolved = ListModule.Map(new bbk(index), argumentNames);
              // If the bbl.ehd check fails for any argument, coords becomes None but rest still
              // skips the system part. The coords test below then makes the whole call return
              // None.
              if (ListModule.ForAll(bbl.ehd, resolved))
              {
                coords = FSharpOption<FSharpList<int>>.Some(ListModule.Choose(bbm.ehe, resolved));
                rest = tail;
              }
              else
              {
                coords = null;
                rest = tail;
              }
            }
          }
          else
          {
            // When the head is not this system, or no part follows it, every part is kept for the
            // path match under the current coordinates.
            coords = FSharpOption<FSharpList<int>>.Some(currentCoords);
            rest = parts;
          }
        }
        else
        {
          coords = FSharpOption<FSharpList<int>>.Some(currentCoords);
          rest = parts;
        }

        FSharpList<Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>> candidates;
        // Only paths of one or two parts can match. Longer paths, and empty ones, give no
        // candidates.
        if (rest != null && rest.TailOrNull != null)
        {
          if (rest.TailOrNull.TailOrNull == null)
          {
            // A one-part path is a work name, and its own argument list becomes the member path
            // carried by each candidate.
            FSharpOption<FSharpList<string>> members = rest.HeadOrDefault.Item2;
            string workName = rest.HeadOrDefault.Item1;
            candidates = ListModule.Map(new bbn(members), ListModule.Filter(new bbo(flowName, workName), declarations));
          }
          else if (rest.TailOrNull.TailOrNull.TailOrNull == null && rest.HeadOrDefault.Item2 == null)
          {
            FSharpOption<FSharpList<string>> members = rest.TailOrNull.HeadOrDefault.Item2;
            string flowPart = rest.HeadOrDefault.Item1;
            string workName = rest.TailOrNull.HeadOrDefault.Item1;
            candidates = ListModule.Map(new bbp(members), ListModule.Filter(new bbq(flowPart, workName), declarations));
          }
          else
          {
            candidates = FSharpList<Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>>.Empty;
          }
        }
        else
        {
          candidates = FSharpList<Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>>.Empty;
        }

        if (candidates != null && candidates.TailOrNull != null)
        {
          // Exactly one candidate is required, so an ambiguous match fails the same way as no
          // match. Coordinates must also have been resolved.
          if (candidates.TailOrNull.TailOrNull == null && coords != null)
          {
            FSharpOption<FSharpList<string>> memberPath = candidates.HeadOrDefault.Item3;
            FSharpOption<string> flow = candidates.HeadOrDefault.Item1;
            string work = candidates.HeadOrDefault.Item2;
            FSharpList<int> key = coords.Value;
            // The lookup key is (flow, work, coordinates), so the same work at different
            // coordinates has different labels.
            FSharpOption<string> found = MapModule.TryFind(Tuple.Create(flow, work, key), labels);
            if (found == null)
            {
              return null;
            }

            string label = found.Value;
            // Without a member path the suffix is formatted from an empty list.
            FSharpList<string> path = memberPath == null ? FSharpList<string>.Empty : memberPath.Value;
            return FSharpOption<string>.Some(string.Concat(label, formatIndexSuffix(path)));
          }
        }

        return null;
      }
    }

    [Serializable]
    internal sealed class bbs : FSharpFunc<EndpointItem, FSharpOption<EndpointItem>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public SystemDecl s;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpOption<string> flowName;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public SdfSourceContext ctx;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpList<Tuple<FSharpOption<string>, WorkDecl>> declarations;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels;

      /// <summary>
      /// Coordinates used for every item this instance resolves.
      /// </summary>
      public FSharpList<int> coords;

      [DebuggerNonUserCode]
      internal bbs(SystemDecl s, FSharpOption<string> flowName, SdfSourceContext ctx, FSharpList<Tuple<FSharpOption<string>, WorkDecl>> declarations, FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels, FSharpList<int> coords)
      {
        this.s = s;
        this.flowName = flowName;
        this.ctx = ctx;
        this.declarations = declarations;
        this.labels = labels;
        this.coords = coords;
      }

      /// <summary>
      /// An unresolved item gives None rather than an error. A resolved one becomes a new item with
      /// the expanded name and the original Role.
      /// </summary>
      public override FSharpOption<EndpointItem> Invoke(EndpointItem item)
      {
        FSharpOption<string> expanded = resolveEndpointItemName(s, flowName, ctx, declarations, labels, coords, item);
        if (expanded == null)
        {
          return null;
        }

        FSharpOption<string> found = expanded;
        string name = found.Value;
        return FSharpOption<EndpointItem>.Some(new EndpointItem(name, item.Role));
      }
    }

    [Serializable]
    internal sealed class bbt : FSharpFunc<FSharpOption<EndpointItem>, bool>
    {
        [DebuggerNonUserCode]
        internal bbt()
        {
        }

        public override bool Invoke(FSharpOption<EndpointItem> option)
        {
          return option != null;
        }

        internal static readonly bbt Instance = new bbt();
    }

    [Serializable]
    internal sealed class bbu : FSharpFunc<FSharpOption<EndpointItem>, FSharpOption<EndpointItem>>
    {
        [DebuggerNonUserCode]
        internal bbu()
        {
        }

        public override FSharpOption<EndpointItem> Invoke(FSharpOption<EndpointItem> x)
        {
          return x;
        }

        internal static readonly bbu Instance = new bbu();
    }

    [Serializable]
    internal sealed class bbv : FSharpFunc<int, string>
    {
        [DebuggerNonUserCode]
        internal bbv()
        {
        }

        public override string Invoke(int value)
        {
          return value.ToString(CultureInfo.InvariantCulture);
        }

        internal static readonly bbv Instance = new bbv();
    }

    [Serializable]
    internal sealed class bbw : FSharpFunc<WorkInstanceOrigin, string>
    {
      public FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels;

      [DebuggerNonUserCode]
      internal bbw(FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels)
      {
        this.labels = labels;
      }

      public override string Invoke(WorkInstanceOrigin origin)
      {
        // The F# map indexer throws KeyNotFoundException when no label exists for the key, unlike
        // the TryFind lookup in bbr. For example, work coordinates [1; 2] are passed to
        // formatIndexSuffix as ["1"; "2"].
        return labels[Tuple.Create(origin.FlowName, origin.Work.Name, origin.SystemCoordinates)] + formatIndexSuffix(ListModule.Map(bbv.Instance, origin.WorkCoordinates));
      }
    }


    [Serializable]
    internal sealed class bby : FSharpFunc<Tuple<string, string, bool, bool>, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal bby()
        {
        }

        public override FSharpList<string> Invoke(Tuple<string, string, bool, bool> tupledArg)
        {
          string source = tupledArg.Item1;
          string target = tupledArg.Item2;
          // Both flags are read but play no part in the result.
          bool firstFlag = tupledArg.Item3;
          bool secondFlag = tupledArg.Item4;
          return FSharpList<string>.Cons(source, FSharpList<string>.Cons(target, FSharpList<string>.Empty));
        }

        internal static readonly bby Instance = new bby();
    }

    [Serializable]
    internal sealed class bbz : FSharpFunc<Tuple<string, string, bool, bool>, Tuple<int, int, bool, bool>>
    {
      public Dictionary<string, int> index;

      [DebuggerNonUserCode]
      internal bbz(Dictionary<string, int> index)
      {
        this.index = index;
      }

      public override Tuple<int, int, bool, bool> Invoke(Tuple<string, string, bool, bool> tupledArg)
      {
        string source = tupledArg.Item1;
        string target = tupledArg.Item2;
        bool firstFlag = tupledArg.Item3;
        bool secondFlag = tupledArg.Item4;
        // A source or target missing from the dictionary throws KeyNotFoundException.
        return Tuple.Create(index[source], index[target], firstFlag, secondFlag);
      }
    }


    [Serializable]
    internal sealed class bcb : FSharpFunc<EndpointItem, string>
    {
        [DebuggerNonUserCode]
        internal bcb()
        {
        }

        public override string Invoke(EndpointItem it)
        {
          return it.Ref;
        }

        internal static readonly bcb Instance = new bcb();
    }

    [Serializable]
    internal sealed class bcc : FSharpFunc<EndpointItem, bool>
    {
        [DebuggerNonUserCode]
        internal bcc()
        {
        }

        public override bool Invoke(EndpointItem it)
        {
          return !it.Role.Equals(EndpointRole.ExitRole);
        }

        internal static readonly bcc Instance = new bcc();
    }

    [Serializable]
    internal sealed class bcd : FSharpFunc<CausalLink, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal bcd()
        {
        }

        public override FSharpList<string> Invoke(CausalLink l)
        {
          return ListModule.Map(bcb.Instance, ListModule.Filter(bcc.Instance, Operators.op_Append(l.Source.Items, l.Target.Items)));
        }

        internal static readonly bcd Instance = new bcd();
    }

    [Serializable]
    internal sealed class bce : OptimizedClosures.FSharpFunc<int, string, Tuple<string, int>>
    {
        [DebuggerNonUserCode]
        internal bce()
        {
        }

        public override Tuple<string, int> Invoke(int i, string r)
        {
          return Tuple.Create(r, i);
        }

        internal static readonly bce Instance = new bce();
    }

    [Serializable]
    internal sealed class bcf : OptimizedClosures.FSharpFunc<int, bool, bool>
    {
      public bool[] hasReset;

      public bool[] hasSeed;

      [DebuggerNonUserCode]
      internal bcf(bool[] hasReset, bool[] hasSeed)
      {
        this.hasReset = hasReset;
        this.hasSeed = hasSeed;
      }

      /// <summary>
      /// True only when cycle is set and neither hasSeed[i] nor hasReset[i] is set. Any seed or
      /// reset at i makes the result false.
      /// </summary>
      public override bool Invoke(int i, bool cycle)
      {
        if (cycle && !hasSeed[i])
        {
          return !hasReset[i];
        }

        return false;
      }
    }

    [Serializable]
    internal sealed class bcg : FSharpFunc<EndpointItem, string>
    {
        [DebuggerNonUserCode]
        internal bcg()
        {
        }

        public override string Invoke(EndpointItem item)
        {
          return item.Ref;
        }

        internal static readonly bcg Instance = new bcg();
    }

    [Serializable]
    internal sealed class bch : FSharpFunc<EndpointItem, bool>
    {
        [DebuggerNonUserCode]
        internal bch()
        {
        }

        public override bool Invoke(EndpointItem item)
        {
          return !item.Role.Equals(EndpointRole.ExitRole);
        }

        internal static readonly bch Instance = new bch();
    }

    [Serializable]
    internal sealed class bci : FSharpFunc<CausalLink, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal bci()
        {
        }

        public override FSharpList<string> Invoke(CausalLink link)
        {
          return ListModule.Map(bcg.Instance, ListModule.Filter(bch.Instance, link.Source.Items));
        }

        internal static readonly bci Instance = new bci();
    }

    [Serializable]
    internal sealed class bcj : FSharpFunc<EndpointItem, string>
    {
        [DebuggerNonUserCode]
        internal bcj()
        {
        }

        public override string Invoke(EndpointItem item)
        {
          return item.Ref;
        }

        internal static readonly bcj Instance = new bcj();
    }

    [Serializable]
    internal sealed class bck : FSharpFunc<EndpointItem, bool>
    {
        [DebuggerNonUserCode]
        internal bck()
        {
        }

        public override bool Invoke(EndpointItem item)
        {
          return !item.Role.Equals(EndpointRole.ExitRole);
        }

        internal static readonly bck Instance = new bck();
    }

    [Serializable]
    internal sealed class bcl : FSharpFunc<CausalLink, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal bcl()
        {
        }

        public override FSharpList<string> Invoke(CausalLink link)
        {
          return ListModule.Map(bcj.Instance, ListModule.Filter(bck.Instance, link.Target.Items));
        }

        internal static readonly bcl Instance = new bcl();
    }

    [Serializable]
    internal sealed class bcm : FSharpFunc<CausalLink, bool>
    {
        [DebuggerNonUserCode]
        internal bcm()
        {
        }

        public override bool Invoke(CausalLink link)
        {
          return link.Op.IsReset;
        }

        internal static readonly bcm Instance = new bcm();
    }


    [Serializable]
    internal sealed class bco : FSharpFunc<CausalLink, FSharpOption<Tuple<string, string>>>
    {
        [DebuggerNonUserCode]
        internal bco()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(CausalLink l)
        {
          Endpoint source = l.Source;
          Endpoint target = l.Target;
          // Links with a non-single endpoint on either side return None without the operation
          // being examined.
          if (source is Endpoint.SingleEndpoint)
          {
            Endpoint.SingleEndpoint sourceEndpoint = (Endpoint.SingleEndpoint)source;
            if (target is Endpoint.SingleEndpoint)
            {
              Endpoint.SingleEndpoint targetEndpoint = (Endpoint.SingleEndpoint)target;
              EndpointItem targetItem = targetEndpoint.item;
              EndpointItem sourceItem = sourceEndpoint.item;
              if ((l.Op.IsTransfer || l.Op.Equals(CausalOp.PureStart)) && !sourceItem.Role.Equals(EndpointRole.ExitRole) && !targetItem.Role.Equals(EndpointRole.ExitRole))
              {
                targetItem = targetEndpoint.item;
                sourceItem = sourceEndpoint.item;
                return FSharpOption<Tuple<string, string>>.Some(Tuple.Create(sourceItem.Ref, targetItem.Ref));
              }
            }
          }

          return null;
        }

        internal static readonly bco Instance = new bco();
    }


    [Serializable]
    internal sealed class bcq : FSharpFunc<Tuple<string, string>, string>
    {
        [DebuggerNonUserCode]
        internal bcq()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
          return tupledArg.Item1;
        }

        internal static readonly bcq Instance = new bcq();
    }

    [Serializable]
    internal sealed class bcr : FSharpFunc<Tuple<string, string>, string>
    {
        [DebuggerNonUserCode]
        internal bcr()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
          return tupledArg.Item2;
        }

        internal static readonly bcr Instance = new bcr();
    }
  }
}
