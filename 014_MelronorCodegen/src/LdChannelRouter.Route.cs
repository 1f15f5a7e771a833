using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class LdChannelRouter
  {
    /// <summary>
    /// True when the axis-aligned segment a-b passes through the inside of the rectangle. Running
    /// along or ending on its border is not a hit, so wires may end on a node's pins.
    /// </summary>
    internal static bool segmentHitsObstacle(LdChannelRouter.Point2D a, LdChannelRouter.Point2D b, LdChannelRouter.ObstacleRect r)
    {
      int left = r.rectX;
      int right = r.rectX + r.rectWidth;
      int top = r.rectY;
      int bottom = r.rectY + r.rectHeight;
      if (a.pointX == b.pointX)
      {
        int lo = Math.Min(a.pointY, b.pointY);
        int hi = Math.Max(a.pointY, b.pointY);
        return a.pointX > left && a.pointX < right && hi > top && lo < bottom;
      }
      int xlo = Math.Min(a.pointX, b.pointX);
      int xhi = Math.Max(a.pointX, b.pointX);
      return a.pointY > top && a.pointY < bottom && xhi > left && xlo < right;
    }

    /// <summary>The conflict cost of segment a-b against the segments already routed.</summary>
    internal static int segmentOverlapPenalty(int netId, List<LdChannelRouter.UsedSeg> used, LdChannelRouter.Point2D a, LdChannelRouter.Point2D b)
    {
      bool isVert = a.pointX == b.pointX;
      int coord = isVert ? a.pointX : a.pointY;
      int lo = isVert ? Math.Min(a.pointY, b.pointY) : Math.Min(a.pointX, b.pointX);
      int hi = isVert ? Math.Max(a.pointY, b.pointY) : Math.Max(a.pointX, b.pointX);
      return SegmentConflictCost(netId, used, isVert, coord, lo, hi, null);
    }

    /// <summary>ObstacleRect order after id and rail flag: x, y, width, height.</summary>
    internal static int ird(LdChannelRouter.ObstacleRect self, LdChannelRouter.ObstacleRect obj, Unit unitVar)
    {
      int c = self.rectX.CompareTo(obj.rectX);
      if (c == 0) c = self.rectY.CompareTo(obj.rectY);
      if (c == 0) c = self.rectWidth.CompareTo(obj.rectWidth);
      if (c == 0) c = self.rectHeight.CompareTo(obj.rectHeight);
      return c;
    }

    internal static int ire(LdChannelRouter.ObstacleRect self, LdChannelRouter.ObstacleRect obj, Unit unitVar) => ird(self, obj, unitVar);

    /// <summary>UsedSeg order after the net id: orientation, coordinate, low and high end.</summary>
    internal static int irh(LdChannelRouter.UsedSeg self, LdChannelRouter.UsedSeg obj, Unit unitVar)
    {
      int c = self.segIsVertical.CompareTo(obj.segIsVertical);
      if (c == 0) c = self.segCoord.CompareTo(obj.segCoord);
      if (c == 0) c = self.segLo.CompareTo(obj.segLo);
      if (c == 0) c = self.segHi.CompareTo(obj.segHi);
      return c;
    }

    internal static int iri(LdChannelRouter.UsedSeg self, LdChannelRouter.UsedSeg obj, int netOrder, Unit unitVar) => netOrder > 0 ? netOrder : irh(self, obj, unitVar);

    internal sealed partial class CandidateRouteSeq
    {
      /// <summary>
      /// Channel routes that leave the source on an exit lane, cross on a channel row and reach
      /// the target from a lane left of it; only routes clear of every obstacle are kept.
      /// </summary>
      public override FSharpList<FSharpList<LdChannelRouter.Point2D>> Invoke(IEnumerable<int> exitXs)
      {
        var routes = new List<FSharpList<LdChannelRouter.Point2D>>();
        foreach (int rx in exitXs)
        {
          foreach (int cy in cys)
          {
            foreach (int lx in leftXs)
            {
              FSharpList<LdChannelRouter.Point2D> pts = simplifyPolyline(ListModule.OfArray(new[]
              {
                src, new LdChannelRouter.Point2D(rx, src.pointY), new LdChannelRouter.Point2D(rx, cy),
                new LdChannelRouter.Point2D(lx, cy), new LdChannelRouter.Point2D(lx, dst.pointY), dst,
              }));
              if (PathClear(obstacles, pts))
              {
                routes.Add(pts);
              }
            }
          }
        }
        return SeqModule.ToList(routes);
      }
    }

    /// <summary>
    /// Routes every wire between the node rectangles, one after another: each takes the cheapest
    /// grid path around the non-rail rectangles given the wires already placed (wires of one net
    /// may share segments); a wire with no clear path falls back to a dog-leg through the middle
    /// column. Returns the points of each wire by its index.
    /// </summary>
    public static FSharpMap<int, FSharpList<LdChannelRouter.Point2D>> route(FSharpList<LdChannelRouter.ObstacleRect> rects, FSharpList<LdChannelRouter.WireSpec> wires)
    {
      LdChannelRouter.ObstacleRect[] obstacles = ListModule.ToArray(ListModule.Filter(FSharpFunc<LdChannelRouter.ObstacleRect, bool>.FromConverter(r => !r.railFlag), rects));
      FSharpMap<int, int> netIds = computeWireNetIds(wires);
      var used = new List<LdChannelRouter.UsedSeg>();
      var result = MapModule.Empty<int, FSharpList<LdChannelRouter.Point2D>>();
      int lane = 0;
      foreach (LdChannelRouter.WireSpec wire in wires)
      {
        int netId = netIds[wire.wireIndex];
        FSharpOption<FSharpList<LdChannelRouter.Point2D>> found = gridDijkstra(obstacles, rects, used, netId, wire, lane);
        FSharpList<LdChannelRouter.Point2D> pts;
        if (found != null)
        {
          pts = found.Value;
        }
        else
        {
          int mx = (wire.sourcePoint.pointX + wire.targetPoint.pointX) / 2;
          pts = simplifyPolyline(ListModule.OfArray(new[]
          {
            wire.sourcePoint, new LdChannelRouter.Point2D(mx, wire.sourcePoint.pointY),
            new LdChannelRouter.Point2D(mx, wire.targetPoint.pointY), wire.targetPoint,
          }));
        }
        recordUsed(netId, used, pts);
        result = result.Add(wire.wireIndex, pts);
        lane++;
      }
      return result;
    }
  }
}
