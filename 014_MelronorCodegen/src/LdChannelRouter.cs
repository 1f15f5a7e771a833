/*
 * Routes LD wires as axis-aligned polylines around rectangular obstacles. gridDijkstra builds a
 * sparse grid from endpoint, lane and obstacle-margin coordinates. It then runs a shortest-path
 * search whose states also carry the direction of the last step, and scores each step by length, a
 * turn penalty and an overlap penalty against a shared List<UsedSeg> of segments already taken.
 * recordUsed appends a chosen route to that list, so cost checks for wires routed afterwards read
 * it. computeWireNetIds groups wires into nets with union-find over port keys, and the net id
 * decides which taken segments count as another wire's. Point2D, ObstacleRect, WireSpec and
 * UsedSeg are records with structural equality and ordering, and the small function classes wrap
 * projections, predicates, clearance checks and cost calls for FSharp.Core list and map functions.
 */
namespace Melronor.Codegen
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Obstacle-aware wire routing for LD diagrams.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class LdChannelRouter
  {
    /// <summary>
    /// Drops the middle point of every run of three consecutive points that share an x or a y, so a
    /// straight run keeps only its two ends. Example: [(0,0),(0,5),(0,9),(4,9)] first becomes
    /// [(0,0),(0,9),(4,9)]. That triple is not collinear, so (0,0) is emitted and the rest is
    /// processed recursively, giving [(0,0),(0,9),(4,9)].
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> RemoveCollinearPoints(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> xs)
    {
      // The loop restarts on the shortened list after each drop, so the kept first point is tested
      // again against the next two points.
      while(true)
      {
        // An empty input yields an empty result, which also ends the recursion.
        if(xs.IsEmpty)
        return Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>.Empty;
        Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> rest = xs.Tail;
        // Only lists with at least three points can have a middle point dropped. One or two points
        // fall through and are returned unchanged.
        if(!rest.IsEmpty && !rest.Tail.IsEmpty)
        {
          LdChannelRouter.Point2D a = xs.Head;
          LdChannelRouter.Point2D b = rest.Head;
          LdChannelRouter.Point2D c = rest.Tail.Head;
          // The test looks only at shared coordinates, so b is dropped whenever all three share an
          // x or a y, whether or not b lies between a and c.
          bool collinear = (a.pointX == b.pointX && b.pointX == c.pointX) || (a.pointY == b.pointY && b.pointY == c.pointY);
          if(collinear)
          {
            // Keeps a, removes b and rejoins c with the tail. Continuing without advancing lets a
            // long collinear run collapse to its two ends in one pass.
            xs = Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>.Cons(a, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>.Cons(c, rest.Tail.Tail));
            continue;
          }
        }
        // Emits the head once it can no longer be merged and recurses on the tail. This call is
        // not in tail position, so stack depth grows with the number of emitted points.
        return Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>.Cons(xs.Head, RemoveCollinearPoints(xs.Tail));
      }
    }
    /// <summary>
    /// Polyline -> simplified polyline:
    /// 1) remove consecutive duplicate points
    /// 2) merge adjacent translations in the same direction
    /// </summary>
    public static Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> simplifyPolyline(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
    => RemoveCollinearPoints(Microsoft.FSharp.Collections.ListModule.Reverse<LdChannelRouter.Point2D>(Microsoft.FSharp.Collections.ListModule.Fold<LdChannelRouter.Point2D, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>((LdChannelRouter.DuplicatePointFolder.Instance), Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>.Empty, pts)));
    /// <summary>
    /// Reports whether no segment of the polyline meets any obstacle. Each consecutive pair of
    /// points is tested with segmentHitsObstacle against every rectangle in order. The answer is
    /// true for an empty list or a single point, because there is no segment to test.
    /// </summary>
    internal static bool PathClear(LdChannelRouter.ObstacleRect[] obstacles, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> _arg1)
    {
      while(true)
      {
        // Fewer than two points left means every earlier segment passed, so the path is clear.
        if(_arg1.IsEmpty || _arg1.Tail.IsEmpty)
        return true;
        LdChannelRouter.Point2D a = _arg1.Head;
        LdChannelRouter.Point2D b = _arg1.Tail.Head;
        bool clear = true;
        int i = 0;
        // Stops scanning obstacles at the first hit for this segment. The whole check then fails
        // without testing later segments.
        while(clear && i < obstacles.Length)
        {
          if(segmentHitsObstacle(a, b, obstacles[i]))
          clear = false;
          i = i+1;
        }
        if(!clear)
        return false;
        // Advances by one point, so the next segment starts where this one ended.
        _arg1 = _arg1.Tail;
      }
    }
    /// <summary>
    /// Scores a proposed axis-aligned segment, given by orientation, fixed coordinate coord and
    /// span lo..hi, against segments already recorded. Segments of other nets are penalised for
    /// sharing the track, running close alongside or crossing. Overlap with the same net lowers the
    /// score. The result can be negative when only same-net overlap is found.
    /// </summary>
    internal static int SegmentConflictCost(int netId, System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, bool isVert, int coord, int lo, int hi, Microsoft.FSharp.Core.Unit unitVar)
    {
      // pen collects penalties for other nets. overlap keeps only the single longest overlap with
      // this net's own segments, not their sum.
      int pen = 0;
      int overlap = 0;
      foreach(LdChannelRouter.UsedSeg seg in used)
      {
        if(seg.segIsVertical == isVert)
        {
          // ov is the length of the shared span: min(hi, segHi) - max(lo, segLo). Example: lo=0,
          // hi=40 against a stored 10..30 gives 30 - 10 = 20. It is 0 when the spans only touch
          // and negative when they are apart.
          int ov = (hi < seg.segHi ? hi : seg.segHi) - (lo < seg.segLo ? seg.segLo : lo);
          if(seg.segCoord == coord)
          {
            // Same orientation and same coordinate with a positive overlap means the two segments
            // lie on one track.
            if(ov > 0)
            {
              // Another net on the same track costs 5000 plus 10 per unit of overlap, so an
              // overlap of 20 adds 5200.
              if(seg.segNetId != netId)
              pen = pen+5000+ov*10;
              else
              overlap = overlap<ov?ov:overlap;
            }
          }
          else if(seg.segNetId != netId && System.Math.Abs(seg.segCoord-coord) < 10 && ov >= 0)
          pen = pen+1200;
        }
        else if(seg.segIsVertical != isVert && seg.segNetId != netId)
        {
          // A perpendicular segment of another net adds 1500 when the two cross or touch. The
          // cross happens when this segment's coordinate lies in the other's span and the other's
          // coordinate lies in lo..hi, both bounds inclusive.
          if(coord >= seg.segLo && coord <= seg.segHi && seg.segCoord >= lo && seg.segCoord <= hi)
          pen = pen+1500;
        }
      }
      // Gives back three quarters of the longest same-net overlap, rounded toward zero. Example:
      // an own-net overlap of 20 and no other penalties returns 0 - 60/4 = -15.
      return pen-overlap*3/4;
    }
    /// <summary>
    /// Total cost of a whole polyline for net netId. It sums the Manhattan length of each segment,
    /// 180 for every interior point, and segmentOverlapPenalty for each segment against the used
    /// list. Example: (0,0),(10,0),(10,5) costs 10 + 5 + 180 plus the two overlap terms.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int [] {1, 1, 1})]
    internal static int pathCost(int netId, System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
    {
      // Copies the list to an array so each segment can be reached by index as the pair j, j+1.
      LdChannelRouter.Point2D[] aPts = Microsoft.FSharp.Collections.ListModule.ToArray<LdChannelRouter.Point2D>(pts);
      int len = 0;
      int overlapPen = 0;
      // Runs Length-1 times. For an empty or one-point list the bound is negative and no segment
      // is scored.
      for(var j=0; j<=aPts.Length-2; j++)
      { var ptA = aPts[j];
        var ptB = aPts[j+1];
        len = len+System.Math.Abs(ptA.pointX-ptB.pointX)+System.Math.Abs(ptA.pointY-ptB.pointY);
        overlapPen = overlapPen+segmentOverlapPenalty(netId, used, ptA, ptB);
      }
      // Every interior point is counted as a turn, which holds for simplified polylines where
      // interior points are corners. Clamping at zero makes lists of zero or one point cost
      // nothing.
      int i = aPts.Length-2;
      int turns = 0<i?i:0;
      // 180 per turn matches the turn penalty that RelaxNeighbor adds during the grid search.
      return len+turns*180+overlapPen;
    }
    /// <summary>
    /// Appends each segment of a chosen route to used, tagged with netId. The cost calls that later
    /// read the same list then treat these segments as taken.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int [] {1, 1, 1})]
    internal static void recordUsed(int netId, System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
    {
      LdChannelRouter.Point2D[] aPts = Microsoft.FSharp.Collections.ListModule.ToArray<LdChannelRouter.Point2D>(pts);
      // Walks consecutive point pairs. A list of fewer than two points records nothing.
      for(var i=0; i<=aPts.Length-2; i++)
      {
        LdChannelRouter.Point2D a = aPts[i];
        LdChannelRouter.Point2D p = aPts[i+1];
        // A segment whose ends share an x is stored as vertical with coord = x. Every other
        // segment is stored as horizontal with coord taken from the first point's y.
        bool isVert = a.pointX == p.pointX;
        // For vertical segments coord is the shared x and the span is in y. For horizontal
        // segments coord is the y and the span is in x.
        int coord = isVert?a.pointX:a.pointY;
        int lo, hi;
        // lo and hi are ordered so the stored span is the same whichever end the segment started
        // from. Example: (10,30)->(10,0) is stored as vertical, coord 10, lo 0, hi 30.
        if(isVert)
        {
          lo = a.pointY<p.pointY?a.pointY:p.pointY;
          hi = a.pointY<p.pointY?p.pointY:a.pointY;
        }
        else
        {
          lo = a.pointX<p.pointX?a.pointX:p.pointX;
          hi = a.pointX<p.pointX?p.pointX:a.pointX;
        }
        // Zero-length segments, such as repeated points, are not recorded.
        if(hi > lo)
        used.Add(new LdChannelRouter.UsedSeg(netId, isVert, coord, lo, hi));
      }
    }
    /// <summary>
    /// Tries one grid step from cell (ix,iy) to cell (nix,niy) for the search in gridDijkstra. The
    /// step is rejected if the straight segment between the two cell coordinates hits any obstacle.
    /// Otherwise its cost is the current cost plus Manhattan length, a turn penalty and
    /// segmentOverlapPenalty, and the target state is updated and queued when that cost is lower.
    /// stepDir is 0 for a horizontal step and 1 for a vertical one.
    /// </summary>
    internal static void RelaxNeighbor(LdChannelRouter.ObstacleRect[] obstacles, System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId, int[] xArr, int[] yArr, int ny, int[] dist, int[] prev, System.Collections.Generic.PriorityQueue<int,int> pq, int curState, int curCost, int ix, int iy, int curDir, int nix, int niy, int stepDir)
    {
      // Cell indices are converted back to real coordinates through the sorted coordinate arrays.
      // A single step can therefore span a long distance between adjacent grid lines.
      LdChannelRouter.Point2D p0 = new LdChannelRouter.Point2D(xArr[ix], yArr[iy]);
      LdChannelRouter.Point2D p1 = new LdChannelRouter.Point2D(xArr[nix], yArr[niy]);
      bool a = true;
      int i = 0;
      // Same per-obstacle scan as PathClear, applied to this one step and stopping at the first
      // hit.
      while(a && i<obstacles.Length)
      {
        if(segmentHitsObstacle(p0, p1, obstacles[i]))
        a = false;
        i = i+1;
      }
      if(a)
      {
        int segLen; int turnPenalty; int ovPen; int newCost; int nState;
        // Grid steps are axis-aligned, so one of the two differences is always zero here.
        segLen = System.Math.Abs(p0.pointX-p1.pointX)+System.Math.Abs(p0.pointY-p1.pointY);
        // Direction 2 marks the start state, which has no previous direction, so the first step
        // never pays for a turn. Any change between horizontal (0) and vertical (1) adds 180.
        turnPenalty = curDir==2 || curDir==stepDir?0:180;
        ovPen = segmentOverlapPenalty(netId, used, p0, p1);
        newCost = curCost+segLen+turnPenalty+ovPen;
        // States are packed as (cell index)*3 + direction, with cell index = nix*ny + niy.
        // Example: ny=4, nix=2, niy=1, stepDir=1 gives (2*4+1)*3+1 = 28.
        nState = (nix*ny+niy)*3+stepDir;
        // Only a strictly lower cost updates the state. Older queue entries for it are not
        // removed, so the same state can be dequeued again later.
        if(newCost<dist[nState])
        {
          dist[nState] = newCost;
          prev[nState] = curState;
          pq.Enqueue(nState, newCost);
        }
      }
    }
    /// <summary>
    /// Finds a low-cost orthogonal route for one wire as a shortest-path search over a sparse grid,
    /// or returns null (FSharpOption None) when the target cell cannot be reached. Grid lines come
    /// from the wire ends, lane-dependent stubs, the margins around each non-rail rectangle in
    /// allRects, and an outer column and row. Only obstacles is used for blocking steps. The search
    /// tracks direction per cell so turns are charged, and the found path is walked back through
    /// prevArr and simplified.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int [] {1, 1, 1, 1, 1, 1})]
    internal static Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>> gridDijkstra(LdChannelRouter.ObstacleRect[] obstacles, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.ObstacleRect> allRects, System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId, LdChannelRouter.WireSpec wire, int laneIndex)
    {
      LdChannelRouter.Point2D srcPt = wire.sourcePoint;
      LdChannelRouter.Point2D tgtPt = wire.targetPoint;
      // Sorted sets keep grid coordinates unique and ascending, which the index arithmetic and the
      // BinarySearch calls below rely on.
      System.Collections.Generic.SortedSet<int> xSet = new System.Collections.Generic.SortedSet<int>();
      System.Collections.Generic.SortedSet<int> ySet = new System.Collections.Generic.SortedSet<int>();
      int v;
      // Source and target coordinates are always added. This guarantees that BinarySearch later
      // finds them and returns non-negative indices.
      xSet.Add(srcPt.pointX);
      xSet.Add(tgtPt.pointX);
      // Adds a stub column just past the source and just before the target, shifted by 4 per lane
      // in a cycle of 3. Example: laneIndex 5 gives 5%3 = 2, so the columns sit at srcX+16 and
      // tgtX-16. Both are raised to at least 6.
      v = srcPt.pointX+8+laneIndex%3*4;
      xSet.Add(6<v?v:6);
      v = tgtPt.pointX-8-laneIndex%3*4;
      xSet.Add(6<v?v:6);
      // A fixed column at x = 8 is always available.
      xSet.Add(8);
      ySet.Add(srcPt.pointY);
      ySet.Add(tgtPt.pointY);
      // Adds a lane row at y = 12 + 8*laneIndex, never below 6. Example: laneIndex 5 gives y = 52.
      v = 12+laneIndex*8;
      ySet.Add(6<v?v:6);
      // maxX and maxY start at the farther wire end and grow to the right and bottom edges of the
      // non-rail rectangles. They are used for the outer column and row added below.
      int maxX = srcPt.pointX<tgtPt.pointX?tgtPt.pointX:srcPt.pointX;
      int maxY = srcPt.pointY<tgtPt.pointY?tgtPt.pointY:srcPt.pointY;
      foreach(LdChannelRouter.ObstacleRect r in allRects)
      {
        // Rail rectangles contribute neither margin lines nor extent.
        if(!r.railFlag)
        {
          v = r.rectX+r.rectWidth;
          maxX = maxX<v?v:maxX;
          v = r.rectY+r.rectHeight;
          maxY = maxY<v?v:maxY;
          // Two columns on each side of the rectangle, 8 and 16 units away. Coordinates below 6
          // are skipped.
          foreach(int o in new int[] {-16, -8, r.rectWidth+8, r.rectWidth+16})
          {
            v = r.rectX+o;
            if(v >= 6)
            xSet.Add(v);
          }
          // Two rows above and below the rectangle, 8 and 14 units away, with the same lower bound
          // of 6.
          foreach(int o in new int[] {-14, -8, r.rectHeight+8, r.rectHeight+14})
          {
            v = r.rectY+o;
            if(v >= 6)
            ySet.Add(v);
          }
        }
      }
      // An outer column beyond everything, offset by 8 per lane in a cycle of 4. Example:
      // laneIndex 5 gives maxX + 16 + 8 = maxX + 24.
      xSet.Add(maxX+16+laneIndex%4*8);
      // An outer row below everything, spread by 8 per lane. Example: laneIndex 5 gives maxY + 52.
      ySet.Add(maxY+12+laneIndex*8);
      int[] xArr; int[] yArr; int nx; int ny; int srcXi; int srcYi; int tgtXi; int tgtYi; int t;
      // The sets enumerate in ascending order, so xArr and yArr are sorted and suitable for
      // BinarySearch.
      xArr = Microsoft.FSharp.Collections.SeqModule.ToArray<int>((System.Collections.Generic.IEnumerable<int>)xSet);
      yArr = Microsoft.FSharp.Collections.SeqModule.ToArray<int>((System.Collections.Generic.IEnumerable<int>)ySet);
      nx = xArr.Length;
      ny = yArr.Length;
      srcXi = System.Array.BinarySearch<int>(xArr, srcPt.pointX);
      srcYi = System.Array.BinarySearch<int>(yArr, srcPt.pointY);
      tgtXi = System.Array.BinarySearch<int>(xArr, tgtPt.pointX);
      tgtYi = System.Array.BinarySearch<int>(yArr, tgtPt.pointY);
      // There are three states per cell, one for each arrival direction: 0 horizontal, 1 vertical,
      // 2 start. Memory therefore grows with nx*ny.
      t = nx*ny*3;
      int[] distArr; int[] prevArr; System.Collections.Generic.PriorityQueue<int,int> pq; int startState; int bestEnd; int bestCost;
      // int.MaxValue marks unreached states. A prev of -1 marks a state with no recorded
      // predecessor.
      distArr = Microsoft.FSharp.Collections.ArrayModule.Create<int>(t, int.MaxValue);
      prevArr = Microsoft.FSharp.Collections.ArrayModule.Create<int>(t, -1);
      pq = new System.Collections.Generic.PriorityQueue<int,int>();
      // The search starts at the source cell in direction state 2, so the first step carries no
      // turn penalty.
      startState = (srcXi*ny+srcYi)*3+2;
      distArr[startState] = 0;
      pq.Enqueue(startState, 0);
      bestEnd = -1;
      bestCost = int.MaxValue;
      // The queue is drained completely rather than stopped at the first arrival. The target may
      // be reached in different direction states, and a cheaper one is kept.
      while(pq.Count > 0)
      {
        int curState = pq.Dequeue();
        // The cost is read from distArr rather than the queued priority. A stale entry for a state
        // that was since improved therefore expands with the improved cost.
        int curCost = distArr[curState];
        // States whose cost is not below the best target cost found so far are skipped. This
        // prunes the search once the target is reached.
        if(curCost < bestCost)
        {
          // Decodes the packed state: dir = state % 3, cell = state / 3, iy = cell % ny, ix = cell
          // / ny. Example: 28 gives dir 1, cell 9, and with ny = 4, iy 1 and ix 2.
          int dir = curState%3;
          int cell = curState/3;
          int iy = cell%ny;
          int ix = cell/ny;
          // The target cell is not expanded further. The lowest-cost state reaching it becomes
          // bestEnd.
          if(ix == tgtXi && iy == tgtYi)
          {
            bestEnd = curState;
            bestCost = curCost;
          }
          else
          {
            // The four neighbours are the adjacent grid lines left, right, up and down. Horizontal
            // moves pass direction 0 and vertical moves pass 1.
            if(ix > 0) RelaxNeighbor(obstacles, used, netId, xArr, yArr, ny, distArr, prevArr, pq, curState, curCost, ix, iy, dir, ix-1, iy, 0);
            if(ix+1 < nx) RelaxNeighbor(obstacles, used, netId, xArr, yArr, ny, distArr, prevArr, pq, curState, curCost, ix, iy, dir, ix+1, iy, 0);
            if(iy > 0) RelaxNeighbor(obstacles, used, netId, xArr, yArr, ny, distArr, prevArr, pq, curState, curCost, ix, iy, dir, ix, iy-1, 1);
            if(iy+1 < ny) RelaxNeighbor(obstacles, used, netId, xArr, yArr, ny, distArr, prevArr, pq, curState, curCost, ix, iy, dir, ix, iy+1, 1);
          }
        }
      }
      // No state at the target cell was ever dequeued under the bound, so there is no route.
      if(bestEnd < 0)
      return null;
      System.Collections.Generic.List<LdChannelRouter.Point2D> pts = new System.Collections.Generic.List<LdChannelRouter.Point2D>();
      int state = bestEnd;
      // Follows prevArr back from the best end state. The walk stops at a state with no recorded
      // predecessor, which for the start state is the initial -1. Each state is turned back into
      // the coordinates of its cell.
      while(state >= 0)
      {
        int cell = state/3;
        pts.Add(new LdChannelRouter.Point2D(xArr[cell/ny], yArr[cell%ny]));
        state = prevArr[state];
      }
      // Points were gathered from target to source, so they are reversed to run source to target.
      pts.Reverse();
      // Grid paths carry a point at every grid line crossed, so simplifyPolyline removes repeats
      // and straight-through points before the route is returned.
      return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>.Some(simplifyPolyline(Microsoft.FSharp.Collections.SeqModule.ToList<LdChannelRouter.Point2D>((System.Collections.Generic.IEnumerable<LdChannelRouter.Point2D>)pts)));
    }
    /// <summary>
    /// Maps port string identifiers to integer ids for fast comparison.
    /// </summary>
    internal static int GetPortId<T>(System.Collections.Generic.Dictionary<string,int> portIds, bool isOut, T nodeId, string portName)
    {
      // Builds a key of the form "O:<node>:<port>" for output ports and "I:<node>:<port>" for
      // input ports, then returns its dense integer id. Example: output port Q of node 7 gives
      // "O:7:Q", which differs from the input key "I:7:Q".
      string k; string idText; string s; int x;
      k = isOut?"O:":"I:";
      object boxed = nodeId;
      // Formattable ids such as int are written with the invariant culture, so the key text does
      // not change with the current culture. A null id becomes empty text.
      if(boxed is System.IFormattable formattable)
      idText = formattable.ToString(null, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture) ?? "";
      else if(boxed == null)
      idText = "";
      else
      idText = nodeId.ToString() ?? "";
      s = k+idText+":"+portName;
      // A key seen before returns its existing id, so repeated calls for the same port agree.
      if(portIds.TryGetValue(s, out x))
      return x;
      // New keys receive the current count as their id, so ids run 0, 1, 2, … in first-seen order.
      // Arrays sized by portIds.Count can then be indexed by them.
      int id = portIds.Count;
      portIds[s] = id;
      return id;
    }
    /// <summary>
    /// Union-find root lookup with path compression. Every node visited on the way is re-pointed
    /// straight at the root, so later lookups are shorter. The recursion depth equals the current
    /// chain length.
    /// </summary>
    internal static int FindRoot(int[] parent, int x)
    {
      if(parent[x] == x)
      return x;
      // Compresses the path before returning, which modifies parent in place.
      parent[x] = FindRoot(parent, parent[x]);
      return parent[x];
    }
    /// <summary>
    /// Assign net ids per wire: the output and input ports of each wire are joined,
    /// so wires that share a port belong to the same net.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpMap<int, int> computeWireNetIds(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.WireSpec> wires)
    {
      // Ordinal comparison makes port keys match exactly, by character codes.
      System.Collections.Generic.Dictionary<string,int> portIds = new System.Collections.Generic.Dictionary<string,int>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
      // The first pass only registers every port so that the total count is known before the
      // parent array is sized.
      foreach(LdChannelRouter.WireSpec w in wires)
      {
        GetPortId<int>(portIds, true, w.fromNodeId, w.fromPortName);
        GetPortId<int>(portIds, false, w.toNodeId, w.toPortName);
      }
      // Each port id starts as its own set.
      int count = portIds.Count;
      int[] parent = new int[count];
      for(int i = 0; i < parent.Length; i++)
      parent[i] = i;
      // The second pass joins the output and input ports of each wire. Wires that share any port,
      // output or input, end up in one set. Example: wires 1.Q→2.X and 4.Q→2.X share input 2.X, so
      // both get the same net.
      foreach(LdChannelRouter.WireSpec w in wires)
      {
        int fromRoot = FindRoot(parent, GetPortId<int>(portIds, true, w.fromNodeId, w.fromPortName));
        int toRoot = FindRoot(parent, GetPortId<int>(portIds, false, w.toNodeId, w.toPortName));
        // The input port's root is attached under the output port's root. A root's identity
        // depends on wire order, and net ids are port ids, not a compact 0..n-1 numbering.
        if(fromRoot != toRoot)
        parent[toRoot] = fromRoot;
      }
      // Maps each wire index to the root of its output port, giving a map from wire index to net
      // id.
      return Microsoft.FSharp.Collections.MapModule.OfList<int, int>(Microsoft.FSharp.Collections.ListModule.Map<LdChannelRouter.WireSpec,System.Tuple<int,int>>((Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,System.Tuple<int,int>>)new LdChannelRouter.WireNetMapper(portIds, parent), wires));
    }
    /// <summary>
    /// Captures the obstacle array, both end points, leftXs and cys in a CandidateRouteSeq function
    /// object and returns it. Nothing is computed here; the candidate routes are produced only when
    /// that function is invoked with a sequence of ints.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> CreateCandidateRoutes(LdChannelRouter.ObstacleRect[] obstacles, LdChannelRouter.Point2D src, LdChannelRouter.Point2D dst, Microsoft.FSharp.Collections.FSharpList<int> leftXs, System.Collections.Generic.IEnumerable<int> cys)
    => new LdChannelRouter.CandidateRouteSeq(obstacles, src, dst, leftXs, cys);
    /// <summary>
    /// Immutable integer point with structural equality. Points are ordered by X, then Y, so (3,9)
    /// sorts before (4,0). It is used as a polyline vertex and a grid coordinate throughout.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Point2D : System.IEquatable<LdChannelRouter.Point2D>, System.Collections.IStructuralEquatable, System.IComparable<LdChannelRouter.Point2D>, System.IComparable, System.Collections.IStructuralComparable
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int pointX;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int pointY;
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public int X
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.pointX; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public int Y
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.pointY; }
      }
      [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LdChannelRouter.Point2D))]
      public Point2D(int x, int y)
      {
        this.pointX = x;
        this.pointY = y;
      }
      public override string ToString()
      => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.Point2D,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.Point2D,string>, Microsoft.FSharp.Core.Unit,string,string,LdChannelRouter.Point2D>("%+A")).Invoke(this);
      /// <summary>
      /// A null argument compares as smaller, so any point sorts after null.
      /// </summary>
      public int CompareTo(LdChannelRouter.Point2D obj)
      {
        if(obj == null)
        return 1;
        // Computes the sign of the comparison as (x > y) - (x < y). This avoids the overflow a
        // subtraction of large coordinates could cause.
        int c = (this.pointX>obj.pointX?1:0)-(this.pointX<obj.pointX?1:0);
        if(c != 0)
        return c;
        return (this.pointY>obj.pointY?1:0)-(this.pointY<obj.pointY?1:0);
      }
      public int CompareTo(object obj)
      => this.CompareTo((LdChannelRouter.Point2D)obj);
      /// <summary>
      /// The comparer argument is not consulted. The ordering is the same X-then-Y ordering as
      /// CompareTo(Point2D), and a non-Point2D argument makes the cast throw.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        LdChannelRouter.Point2D other = (LdChannelRouter.Point2D)obj;
        if(other == null)
        return 1;
        int c = (this.pointX>other.pointX?1:0)-(this.pointX<other.pointX?1:0);
        if(c != 0)
        return c;
        return (this.pointY>other.pointY?1:0)-(this.pointY<other.pointY?1:0);
      }
      /// <summary>
      /// Mixes Y and then X into the hash with shift-and-add steps and a fixed constant. Equal
      /// points hash alike, and (1,2) and (2,1) get different inputs at each step.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        int hash = 0;
        hash = -1640531527+(this.pointY+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.pointX+((hash<<6)+(hash>>2)));
        return hash;
      }
      public sealed override int GetHashCode()
      => this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      /// <summary>
      /// Equality compares both coordinates and is false for null. This is the check
      /// DuplicatePointFolder uses.
      /// </summary>
      public bool Equals(LdChannelRouter.Point2D obj, System.Collections.IEqualityComparer comp)
      => obj != null && this.pointX == obj.pointX && this.pointY == obj.pointY;
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      => obj is LdChannelRouter.Point2D p && this.Equals(p, comp);
      public bool Equals(LdChannelRouter.Point2D obj)
      => obj != null && this.pointX == obj.pointX && this.pointY == obj.pointY;
      public sealed override bool Equals(object obj)
      => obj is LdChannelRouter.Point2D p && this.Equals(p);
    }
    /// <summary>
    /// Immutable rectangle record: Id, IsRail flag, top-left X and Y, Width and Height. The right
    /// edge is X+Width and the bottom is Y+Height wherever the routing code tests overlap. Rail
    /// rectangles are skipped by the grid builder and by the obstacle filters below.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ObstacleRect : System.IEquatable<LdChannelRouter.ObstacleRect>, System.Collections.IStructuralEquatable, System.IComparable<LdChannelRouter.ObstacleRect>, System.IComparable, System.Collections.IStructuralComparable
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int rectId;
      /// <summary>
      /// Marks rectangles that the routing code excludes from grid margins and from the blocker
      /// filters.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool railFlag;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int rectX;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int rectY;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int rectWidth;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int rectHeight;
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public int Id
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.rectId; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public bool IsRail
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.railFlag; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public int X
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.rectX; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public int Y
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.rectY; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public int Width
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.rectWidth; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public int Height
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.rectHeight; }
      }
      [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LdChannelRouter.ObstacleRect))]
      public ObstacleRect(int id, bool isRail, int x, int y, int width, int height)
      {
        this.rectId = id;
        this.railFlag = isRail;
        this.rectX = x;
        this.rectY = y;
        this.rectWidth = width;
        this.rectHeight = height;
      }
      public override string ToString()
      => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,string>, Microsoft.FSharp.Core.Unit,string,string,LdChannelRouter.ObstacleRect>("%+A")).Invoke(this);
      /// <summary>
      /// Orders first by Id and then by IsRail, with false before true. Rectangles that still tie
      /// are ordered by ird.
      /// </summary>
      public int CompareTo(LdChannelRouter.ObstacleRect obj)
      {
        if(obj == null)
        return 1;
        // Uses the sign form (a > b) - (a < b) so large ids cannot overflow.
        int c = (this.rectId>obj.rectId?1:0)-(this.rectId<obj.rectId?1:0);
        if(c != 0)
        return c;
        c = (this.railFlag?1:0)-(obj.railFlag?1:0);
        if(c != 0)
        return c;
        return LdChannelRouter.ird(this, obj, null);
      }
      public int CompareTo(object obj)
      => this.CompareTo((LdChannelRouter.ObstacleRect)obj);
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        LdChannelRouter.ObstacleRect other = (LdChannelRouter.ObstacleRect)obj;
        if(other == null)
        return 1;
        int c = (this.rectId>other.rectId?1:0)-(this.rectId<other.rectId?1:0);
        if(c != 0)
        return c;
        c = (this.railFlag?1:0)-(other.railFlag?1:0);
        if(c != 0)
        return c;
        return LdChannelRouter.ire(this, other, null);
      }
      /// <summary>
      /// The hash mixes all six fields, from Height back to Id, so it agrees with the
      /// field-by-field equality below.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        int hash = 0;
        hash = -1640531527+(this.rectHeight+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.rectWidth+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.rectY+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.rectX+((hash<<6)+(hash>>2)));
        hash = -1640531527+((this.railFlag?1:0)+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.rectId+((hash<<6)+(hash>>2)));
        return hash;
      }
      public sealed override int GetHashCode()
      => this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      public bool Equals(LdChannelRouter.ObstacleRect obj, System.Collections.IEqualityComparer comp)
      => obj != null && this.rectId == obj.rectId && this.railFlag == obj.railFlag && this.rectX == obj.rectX && this.rectY == obj.rectY && this.rectWidth == obj.rectWidth && this.rectHeight == obj.rectHeight;
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      => obj is LdChannelRouter.ObstacleRect o && this.Equals(o, comp);
      public bool Equals(LdChannelRouter.ObstacleRect obj)
      => obj != null && this.rectId == obj.rectId && this.railFlag == obj.railFlag && this.rectX == obj.rectX && this.rectY == obj.rectY && this.rectWidth == obj.rectWidth && this.rectHeight == obj.rectHeight;
      public sealed override bool Equals(object obj)
      => obj is LdChannelRouter.ObstacleRect o && this.Equals(o);
    }
    /// <summary>
    /// Immutable description of one wire: its index, its source node and port, its target node and
    /// port, and the source and target points to connect. wireIndex keys the net map built by
    /// computeWireNetIds.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class WireSpec : System.IEquatable<LdChannelRouter.WireSpec>, System.Collections.IStructuralEquatable, System.IComparable<LdChannelRouter.WireSpec>, System.IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// The key under which computeWireNetIds stores the wire's net and under which NetIdLookup
      /// reads it back.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int wireIndex;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int fromNodeId;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string fromPortName;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int toNodeId;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string toPortName;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal LdChannelRouter.Point2D sourcePoint;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal LdChannelRouter.Point2D targetPoint;
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public int Index
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.wireIndex; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public int FromId
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.fromNodeId; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string FromPort
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.fromPortName; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public int ToId
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.toNodeId; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public string ToPort
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.toPortName; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public LdChannelRouter.Point2D Source
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.sourcePoint; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public LdChannelRouter.Point2D Target
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.targetPoint; }
      }
      [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LdChannelRouter.WireSpec))]
      public WireSpec(int index, int fromId, string fromPort, int toId, string toPort, LdChannelRouter.Point2D source, LdChannelRouter.Point2D target)
      {
        this.wireIndex = index;
        this.fromNodeId = fromId;
        this.fromPortName = fromPort;
        this.toNodeId = toId;
        this.toPortName = toPort;
        this.sourcePoint = source;
        this.targetPoint = target;
      }
      public override string ToString()
      => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,string>, Microsoft.FSharp.Core.Unit,string,string,LdChannelRouter.WireSpec>("%+A")).Invoke(this);
      /// <summary>
      /// Total order on wires: index first, then source node, source port, target node, target
      /// port, and finally the two points. Port names compare ordinally, which is by character code
      /// and independent of culture.
      /// </summary>
      public int CompareTo(LdChannelRouter.WireSpec obj)
      {
        if(obj == null)
        return 1;
        System.Collections.IComparer comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int c = (this.wireIndex>obj.wireIndex?1:0)-(this.wireIndex<obj.wireIndex?1:0);
        if(c != 0)
        return c;
        c = (this.fromNodeId>obj.fromNodeId?1:0)-(this.fromNodeId<obj.fromNodeId?1:0);
        if(c != 0)
        return c;
        // string.CompareOrdinal orders a null name before any non-null one.
        c = string.CompareOrdinal(this.fromPortName, obj.fromPortName);
        if(c != 0)
        return c;
        c = (this.toNodeId>obj.toNodeId?1:0)-(this.toNodeId<obj.toNodeId?1:0);
        if(c != 0)
        return c;
        c = string.CompareOrdinal(this.toPortName, obj.toPortName);
        if(c != 0)
        return c;
        // The points use Point2D's X-then-Y ordering. The comparer passed along is not consulted
        // by Point2D.
        c = this.sourcePoint.CompareTo((object)obj.sourcePoint, comparer);
        if(c != 0)
        return c;
        return this.targetPoint.CompareTo((object)obj.targetPoint, comparer);
      }
      public int CompareTo(object obj)
      => this.CompareTo((LdChannelRouter.WireSpec)obj);
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        LdChannelRouter.WireSpec other = (LdChannelRouter.WireSpec)obj;
        if(other == null)
        return 1;
        int c = (this.wireIndex>other.wireIndex?1:0)-(this.wireIndex<other.wireIndex?1:0);
        if(c != 0)
        return c;
        c = (this.fromNodeId>other.fromNodeId?1:0)-(this.fromNodeId<other.fromNodeId?1:0);
        if(c != 0)
        return c;
        c = string.CompareOrdinal(this.fromPortName, other.fromPortName);
        if(c != 0)
        return c;
        c = (this.toNodeId>other.toNodeId?1:0)-(this.toNodeId<other.toNodeId?1:0);
        if(c != 0)
        return c;
        c = string.CompareOrdinal(this.toPortName, other.toPortName);
        if(c != 0)
        return c;
        c = this.sourcePoint.CompareTo((object)other.sourcePoint, comp);
        if(c != 0)
        return c;
        return this.targetPoint.CompareTo((object)other.targetPoint, comp);
      }
      /// <summary>
      /// Combines all seven fields into the hash. A null port name contributes 0, and the points
      /// use Point2D's own hash.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        int hash = 0;
        hash = -1640531527+(this.targetPoint.GetHashCode(comp)+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.sourcePoint.GetHashCode(comp)+((hash<<6)+(hash>>2)));
        hash = -1640531527+((this.toPortName == null?0:this.toPortName.GetHashCode())+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.toNodeId+((hash<<6)+(hash>>2)));
        hash = -1640531527+((this.fromPortName == null?0:this.fromPortName.GetHashCode())+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.fromNodeId+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.wireIndex+((hash<<6)+(hash>>2)));
        return hash;
      }
      public sealed override int GetHashCode()
      => this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      public bool Equals(LdChannelRouter.WireSpec obj, System.Collections.IEqualityComparer comp)
      => obj != null && this.wireIndex == obj.wireIndex && this.fromNodeId == obj.fromNodeId && string.Equals(this.fromPortName, obj.fromPortName) && this.toNodeId == obj.toNodeId && string.Equals(this.toPortName, obj.toPortName) && this.sourcePoint.Equals(obj.sourcePoint, comp) && this.targetPoint.Equals(obj.targetPoint, comp);
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      => obj is LdChannelRouter.WireSpec o && this.Equals(o, comp);
      public bool Equals(LdChannelRouter.WireSpec obj)
      => obj != null && this.wireIndex == obj.wireIndex && this.fromNodeId == obj.fromNodeId && string.Equals(this.fromPortName, obj.fromPortName) && this.toNodeId == obj.toNodeId && string.Equals(this.toPortName, obj.toPortName) && this.sourcePoint.Equals(obj.sourcePoint) && this.targetPoint.Equals(obj.targetPoint);
      public sealed override bool Equals(object obj)
      => obj is LdChannelRouter.WireSpec o && this.Equals(o);
    }
    /// <summary>
    /// Fold step used by simplifyPolyline. It pushes each point onto an accumulator in reverse
    /// order but skips a point equal to the one just pushed, which removes consecutive duplicates.
    /// Example: folding (1,1),(1,1),(2,1) gives [(2,1),(1,1)], which simplifyPolyline reverses
    /// back.
    /// </summary>
    [System.Serializable]
    internal sealed class DuplicatePointFolder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,LdChannelRouter.Point2D,Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DuplicatePointFolder() { }
      /// <summary>
      /// Only the most recent point is compared, so equal points that are not adjacent are both
      /// kept.
      /// </summary>
      public override Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> acc, LdChannelRouter.Point2D p)
      => !acc.IsEmpty && acc.Head.Equals(p, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)?acc:Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>.Cons(p, acc);
      /// <summary>
      /// The folder holds no state, so one shared instance serves every call.
      /// </summary>
      internal static readonly LdChannelRouter.DuplicatePointFolder Instance;
      static DuplicatePointFolder()
      {
        Instance = new LdChannelRouter.DuplicatePointFolder();
      }
    }
    /// <summary>
    /// A segment already taken by a routed wire.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class UsedSeg : System.IEquatable<LdChannelRouter.UsedSeg>, System.Collections.IStructuralEquatable, System.IComparable<LdChannelRouter.UsedSeg>, System.IComparable, System.Collections.IStructuralComparable
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int segNetId;
      /// <summary>
      /// True when the stored segment runs along a fixed x, as decided by recordUsed.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool segIsVertical;
      /// <summary>
      /// The fixed coordinate: x for vertical segments, y for horizontal ones.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int segCoord;
      /// <summary>
      /// segLo and segHi are the ordered span along the other axis. recordUsed keeps segHi strictly
      /// greater than segLo.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int segLo;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int segHi;
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal int NetId {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.segNetId; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal bool IsVertical {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.segIsVertical; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal int Coord {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.segCoord; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal int Lo {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.segLo; }
      }
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal int Hi {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get { return this.segHi; }
      }
      [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LdChannelRouter.UsedSeg))]
      internal UsedSeg(int netId, bool isVertical, int coord, int lo, int hi)
      {
        this.segNetId = netId;
        this.segIsVertical = isVertical;
        this.segCoord = coord;
        this.segLo = lo;
        this.segHi = hi;
      }
      public override string ToString()
      => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.UsedSeg,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.UsedSeg,string>, Microsoft.FSharp.Core.Unit,string,string,LdChannelRouter.UsedSeg>("%+A")).Invoke(this);
      /// <summary>
      /// Orders by net id first. Segments of the same net are then ordered by irh.
      /// </summary>
      public int CompareTo(LdChannelRouter.UsedSeg obj)
      {
        if(obj == null)
        return 1;
        int c = (this.segNetId>obj.segNetId?1:0)-(this.segNetId<obj.segNetId?1:0);
        if(c != 0)
        return c;
        return LdChannelRouter.irh(this, obj, null);
      }
      public int CompareTo(object obj)
      => this.CompareTo((LdChannelRouter.UsedSeg)obj);
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        LdChannelRouter.UsedSeg other = (LdChannelRouter.UsedSeg)obj;
        if(other == null)
        return 1;
        int c = (this.segNetId>other.segNetId?1:0)-(this.segNetId<other.segNetId?1:0);
        if(c < 0)
        return c;
        return LdChannelRouter.iri(this, other, c, null);
      }
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        int hash = 0;
        hash = -1640531527+(this.segHi+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.segLo+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.segCoord+((hash<<6)+(hash>>2)));
        hash = -1640531527+((this.segIsVertical?1:0)+((hash<<6)+(hash>>2)));
        hash = -1640531527+(this.segNetId+((hash<<6)+(hash>>2)));
        return hash;
      }
      public sealed override int GetHashCode()
      => this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      internal bool Equals(LdChannelRouter.UsedSeg obj, System.Collections.IEqualityComparer comp)
      => obj != null && this.segNetId == obj.segNetId && this.segIsVertical == obj.segIsVertical && this.segCoord == obj.segCoord && this.segLo == obj.segLo && this.segHi == obj.segHi;
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      => obj is LdChannelRouter.UsedSeg o && this.Equals(o, comp);
      public bool Equals(LdChannelRouter.UsedSeg obj)
      => obj != null && this.segNetId == obj.segNetId && this.segIsVertical == obj.segIsVertical && this.segCoord == obj.segCoord && this.segLo == obj.segLo && this.segHi == obj.segHi;
      public sealed override bool Equals(object obj)
      => obj is LdChannelRouter.UsedSeg o && this.Equals(o);
    }
    /// <summary>
    /// Function object that maps a wire to (wireIndex, net id). The net id is the union-find root
    /// of the wire's output port. It shares portIds and parent with computeWireNetIds.
    /// </summary>
    [System.Serializable]
    internal sealed class WireNetMapper : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,System.Tuple<int,int>>
    {
      public System.Collections.Generic.Dictionary<string,int> portIds;
      public int[] parent;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WireNetMapper(System.Collections.Generic.Dictionary<string,int> portIds, int[] parent)
      {
        this.portIds = portIds;
        this.parent = parent;
      }
      /// <summary>
      /// Every wire passed in must already have its output port registered in portIds. A new key
      /// would get an id past the end of parent.
      /// </summary>
      public override System.Tuple<int,int> Invoke(LdChannelRouter.WireSpec w)
      => new System.Tuple<int,int>(w.wireIndex, LdChannelRouter.FindRoot(this.parent, LdChannelRouter.GetPortId<int>(this.portIds, true, w.fromNodeId, w.fromPortName)));
    }
    /// <summary>
    /// Pairs each rectangle with its Id, giving (Id, rect) tuples suited to building a map keyed by
    /// rectangle id.
    /// </summary>
    [System.Serializable]
    internal sealed class RectKeyer : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,System.Tuple<int,LdChannelRouter.ObstacleRect>>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RectKeyer() { }
      public override System.Tuple<int,LdChannelRouter.ObstacleRect> Invoke(LdChannelRouter.ObstacleRect r)
      => new System.Tuple<int,LdChannelRouter.ObstacleRect>(r.rectId, r);
      internal static readonly LdChannelRouter.RectKeyer Instance;
      static RectKeyer()
      {
        Instance = new LdChannelRouter.RectKeyer();
      }
    }
    /// <summary>
    /// Looks up a wire's net id by wire index in the map built by computeWireNetIds.
    /// </summary>
    [System.Serializable]
    internal sealed class NetIdLookup : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      public Microsoft.FSharp.Collections.FSharpMap<int, int> netIds;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NetIdLookup(Microsoft.FSharp.Collections.FSharpMap<int, int> netIds)
      {
        this.netIds = netIds;
      }
      /// <summary>
      /// The F# map indexer throws KeyNotFoundException for a wire index that is not in the map.
      /// </summary>
      public override int Invoke(LdChannelRouter.WireSpec w)
      => this.netIds[w.wireIndex];
    }
    /// <summary>
    /// Projects a wire to the X of its source point.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceXSelector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceXSelector() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX;
      internal static readonly LdChannelRouter.SourceXSelector Instance;
      static SourceXSelector()
      {
        Instance = new LdChannelRouter.SourceXSelector();
      }
    }
    /// <summary>
    /// For a group of wires under a (node id, port name) key, returns that key with the largest
    /// source X among the group's wires. The key has the shape TargetPortSelector produces.
    /// </summary>
    [System.Serializable]
    internal sealed class MaxSourceXSelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Tuple<int,string>, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.WireSpec>>,System.Tuple<System.Tuple<int,string>,int>>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MaxSourceXSelector() { }
      public override System.Tuple<System.Tuple<int,string>,int> Invoke(System.Tuple<System.Tuple<int,string>,Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.WireSpec>> tupledArg)
      {
        System.Tuple<int,string> key = tupledArg.Item1;
        Microsoft.FSharp.Collections.FSharpList<int> xs = Microsoft.FSharp.Collections.ListModule.Map<LdChannelRouter.WireSpec,int>(LdChannelRouter.SourceXSelector.Instance, tupledArg.Item2);
        // An empty group throws ArgumentException, so every group passed in needs at least one
        // wire.
        if(xs.IsEmpty)
        throw new System.ArgumentException(Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
        // Linear scan for the maximum, seeded with the first value. Example: source Xs 40, 120, 80
        // give 120.
        int maxX = xs.Head;
        foreach(int x in xs.Tail)
        if(x > maxX)
        maxX = x;
        return new System.Tuple<System.Tuple<int,string>,int>(key, maxX);
      }
      internal static readonly LdChannelRouter.MaxSourceXSelector Instance;
      static MaxSourceXSelector()
      {
        Instance = new LdChannelRouter.MaxSourceXSelector();
      }
    }
    /// <summary>
    /// Projects a wire to its target (node id, port name) pair, usable as a grouping key.
    /// </summary>
    [System.Serializable]
    internal sealed class TargetPortSelector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,System.Tuple<int,string>>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TargetPortSelector() { }
      public override System.Tuple<int,string> Invoke(LdChannelRouter.WireSpec w)
      => new System.Tuple<int,string>(w.toNodeId, w.toPortName);
      internal static readonly LdChannelRouter.TargetPortSelector Instance;
      static TargetPortSelector()
      {
        Instance = new LdChannelRouter.TargetPortSelector();
      }
    }
    /// <summary>
    /// True when the source lies strictly left of the target. Equal X counts as not left-to-right.
    /// </summary>
    [System.Serializable]
    internal sealed class IsLeftToRight : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,bool>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsLeftToRight() { }
      public override bool Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX < w.targetPoint.pointX;
      internal static readonly LdChannelRouter.IsLeftToRight Instance;
      static IsLeftToRight()
      {
        Instance = new LdChannelRouter.IsLeftToRight();
      }
    }
    /// <summary>
    /// Selects the rectangles that may block a given wire. Rails and the rectangles of the wire's
    /// own source and target nodes are excluded.
    /// </summary>
    [System.Serializable]
    internal sealed class IsNotWireEndpoint : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,bool>
    {
      public LdChannelRouter.WireSpec wire;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsNotWireEndpoint(LdChannelRouter.WireSpec wire)
      {
        this.wire = wire;
      }
      /// <summary>
      /// Evaluates as: not a rail, and Id differs from the source node id, and Id differs from the
      /// target node id. Example: for a wire from node 3 to node 9, rectangles 3 and 9 are
      /// excluded.
      /// </summary>
      public override bool Invoke(LdChannelRouter.ObstacleRect r)
      => !r.railFlag && r.rectId != this.wire.fromNodeId?r.rectId != this.wire.toNodeId:false;
    }
    /// <summary>
    /// True when the target is not right of the source (X greater or equal) and the target has a
    /// larger Y than the source.
    /// </summary>
    [System.Serializable]
    internal sealed class IsReversedWire : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,bool>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsReversedWire() { }
      public override bool Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX >= w.targetPoint.pointX && w.targetPoint.pointY > w.sourcePoint.pointY;
      internal static readonly LdChannelRouter.IsReversedWire Instance;
      static IsReversedWire()
      {
        Instance = new LdChannelRouter.IsReversedWire();
      }
    }
    /// <summary>
    /// Finds the target node's rectangle by id and returns its Y as Some. It returns None (null)
    /// when no rectangle has that id.
    /// </summary>
    [System.Serializable]
    internal sealed class TargetRectYLookup : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,Microsoft.FSharp.Core.FSharpOption<int>>
    {
      public Microsoft.FSharp.Collections.FSharpMap<int, LdChannelRouter.ObstacleRect> rectById;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TargetRectYLookup(Microsoft.FSharp.Collections.FSharpMap<int, LdChannelRouter.ObstacleRect> rectById)
      {
        this.rectById = rectById;
      }
      public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(LdChannelRouter.WireSpec w)
      { Microsoft.FSharp.Core.FSharpOption<LdChannelRouter.ObstacleRect> o;
      // MapModule.TryFind returns null for None, so the null test is the "not found" branch.
      return (object)(o = Microsoft.FSharp.Collections.MapModule.TryFind<int, LdChannelRouter.ObstacleRect>(w.toNodeId, this.rectById)) != null?Microsoft.FSharp.Core.FSharpOption<int>.Some(o.Value.rectY):null;
      }
    }
    /// <summary>
    /// Projects a wire to the Y of its target point.
    /// </summary>
    [System.Serializable]
    internal sealed class TargetYSelector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TargetYSelector() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.targetPoint.pointY;
      internal static readonly LdChannelRouter.TargetYSelector Instance;
      static TargetYSelector()
      {
        Instance = new LdChannelRouter.TargetYSelector();
      }
    }
    /// <summary>
    /// Like TargetRectYLookup, but looks up the source node's rectangle and returns its top Y.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceRectYLookup : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,Microsoft.FSharp.Core.FSharpOption<int>>
    {
      public Microsoft.FSharp.Collections.FSharpMap<int, LdChannelRouter.ObstacleRect> rectById;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceRectYLookup(Microsoft.FSharp.Collections.FSharpMap<int, LdChannelRouter.ObstacleRect> rectById)
      {
        this.rectById = rectById;
      }
      public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(LdChannelRouter.WireSpec w)
      { Microsoft.FSharp.Core.FSharpOption<LdChannelRouter.ObstacleRect> o;
      // A missing source rectangle yields None rather than an exception.
      return (object)(o = Microsoft.FSharp.Collections.MapModule.TryFind<int, LdChannelRouter.ObstacleRect>(w.fromNodeId, this.rectById)) != null?Microsoft.FSharp.Core.FSharpOption<int>.Some(o.Value.rectY):null;
      }
    }
    /// <summary>
    /// Projects a wire to the Y of its source point.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceYSelector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceYSelector() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointY;
      internal static readonly LdChannelRouter.SourceYSelector Instance;
      static SourceYSelector()
      {
        Instance = new LdChannelRouter.SourceYSelector();
      }
    }
    /// <summary>
    /// Returns the bottom edge (Y + Height) of the source node's rectangle, or None when no
    /// rectangle has that id.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceRectBottomLookup : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,Microsoft.FSharp.Core.FSharpOption<int>>
    {
      public Microsoft.FSharp.Collections.FSharpMap<int, LdChannelRouter.ObstacleRect> rectById;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceRectBottomLookup(Microsoft.FSharp.Collections.FSharpMap<int, LdChannelRouter.ObstacleRect> rectById)
      {
        this.rectById = rectById;
      }
      public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(LdChannelRouter.WireSpec w)
      { Microsoft.FSharp.Core.FSharpOption<LdChannelRouter.ObstacleRect> o;
      // Example: a source rectangle at Y=100 with Height=40 gives Some 140.
      return (object)(o = Microsoft.FSharp.Collections.MapModule.TryFind<int, LdChannelRouter.ObstacleRect>(w.fromNodeId, this.rectById)) != null?Microsoft.FSharp.Core.FSharpOption<int>.Some(o.Value.rectY+o.Value.rectHeight):null;
      }
    }
    /// <summary>
    /// Projects a wire to the Y of its source point, the same value as SourceYSelector.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceYProjector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceYProjector() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointY;
      internal static readonly LdChannelRouter.SourceYProjector Instance;
      static SourceYProjector()
      {
        Instance = new LdChannelRouter.SourceYProjector();
      }
    }
    /// <summary>
    /// Binary max of two ints, for use as a reduce step. Equal inputs return the first.
    /// </summary>
    [System.Serializable]
    internal sealed class MaxIntOperator : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,int,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MaxIntOperator() { }
      public override int Invoke(int e1, int e2)
      => (e1<e2?e2:e1);
      internal static readonly LdChannelRouter.MaxIntOperator Instance;
      static MaxIntOperator()
      {
        Instance = new LdChannelRouter.MaxIntOperator();
      }
    }
    /// <summary>
    /// Projects a wire to the X of its source point.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceXProjector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceXProjector() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX;
      internal static readonly LdChannelRouter.SourceXProjector Instance;
      static SourceXProjector()
      {
        Instance = new LdChannelRouter.SourceXProjector();
      }
    }
    /// <summary>
    /// Binary min of two ints, for use as a reduce step. Equal inputs return the second.
    /// </summary>
    [System.Serializable]
    internal sealed class MinIntOperator : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,int,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MinIntOperator() { }
      public override int Invoke(int e1, int e2)
      => (e1<e2?e1:e2);
      internal static readonly LdChannelRouter.MinIntOperator Instance;
      static MinIntOperator()
      {
        Instance = new LdChannelRouter.MinIntOperator();
      }
    }
    /// <summary>
    /// Projects a wire to the X of its target point.
    /// </summary>
    [System.Serializable]
    internal sealed class TargetXProjector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TargetXProjector() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.targetPoint.pointX;
      internal static readonly LdChannelRouter.TargetXProjector Instance;
      static TargetXProjector()
      {
        Instance = new LdChannelRouter.TargetXProjector();
      }
    }
    /// <summary>
    /// Binary max of two ints, for use as a reduce step.
    /// </summary>
    [System.Serializable]
    internal sealed class MaxIntPairOperator : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,int,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MaxIntPairOperator() { }
      public override int Invoke(int e1, int e2)
      => (e1<e2?e2:e1);
      internal static readonly LdChannelRouter.MaxIntPairOperator Instance;
      static MaxIntPairOperator()
      {
        Instance = new LdChannelRouter.MaxIntPairOperator();
      }
    }
    /// <summary>
    /// Projects a rectangle to its right edge, X + Width.
    /// </summary>
    [System.Serializable]
    internal sealed class RectRightEdge : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RectRightEdge() { }
      public override int Invoke(LdChannelRouter.ObstacleRect r)
      => r.rectX+r.rectWidth;
      internal static readonly LdChannelRouter.RectRightEdge Instance;
      static RectRightEdge()
      {
        Instance = new LdChannelRouter.RectRightEdge();
      }
    }
    /// <summary>
    /// Selects non-rail rectangles that lie in the vertical band between the source and target
    /// rectangle tops and do not start too far right. Its three bounds are captured when it is
    /// created.
    /// </summary>
    [System.Serializable]
    internal sealed class SerpentineBlockerFilter : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,bool>
    {
      public int minTargetRectY;
      public int minSourceRectY;
      public int maxSerpSrcX;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SerpentineBlockerFilter(int minTargetRectY, int minSourceRectY, int maxSerpSrcX)
      {
        this.minTargetRectY = minTargetRectY;
        this.minSourceRectY = minSourceRectY;
        this.maxSerpSrcX = maxSerpSrcX;
      }
      /// <summary>
      /// A rectangle passes when its top is above minTargetRectY, its bottom is below
      /// minSourceRectY and its left X is at most max(880, maxSerpSrcX). Example: maxSerpSrcX = 600
      /// uses 880, while maxSerpSrcX = 1000 uses 1000.
      /// </summary>
      public override bool Invoke(LdChannelRouter.ObstacleRect r)
      => !r.railFlag && r.rectY < this.minTargetRectY && r.rectY+r.rectHeight > this.minSourceRectY && r.rectX <= (880<this.maxSerpSrcX?this.maxSerpSrcX:880);
    }
    /// <summary>
    /// Accepts y values in the half-open range 6 ≤ y &lt; minTargetRectY. The lower bound of 6 is
    /// the same one gridDijkstra applies to its grid lines.
    /// </summary>
    [System.Serializable]
    internal sealed class IsYBelowLimit : Microsoft.FSharp.Core.FSharpFunc<int,bool>
    {
      public int minTargetRectY;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsYBelowLimit(int minTargetRectY)
      {
        this.minTargetRectY = minTargetRectY;
      }
      public override bool Invoke(int y)
      => y >= 6 && y < this.minTargetRectY;
    }
    /// <summary>
    /// Accepts y values of at least 6, the same floor gridDijkstra uses.
    /// </summary>
    [System.Serializable]
    internal sealed class IsYAboveMargin : Microsoft.FSharp.Core.FSharpFunc<int,bool>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsYAboveMargin() { }
      public override bool Invoke(int y)
      => y >= 6;
      internal static readonly LdChannelRouter.IsYAboveMargin Instance;
      static IsYAboveMargin()
      {
        Instance = new LdChannelRouter.IsYAboveMargin();
      }
    }
    /// <summary>
    /// Wraps PathClear with a fixed obstacle array so it can be used as a list filter over
    /// candidate polylines.
    /// </summary>
    [System.Serializable]
    internal sealed class PathClearPredicate : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,bool>
    {
      public LdChannelRouter.ObstacleRect[] obstacles;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathClearPredicate(LdChannelRouter.ObstacleRect[] obstacles)
      {
        this.obstacles = obstacles;
      }
      public override bool Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.PathClear(this.obstacles, pts);
    }
    [System.Serializable]
    internal sealed partial class CandidateRouteSeq : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<int>, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>>
    {
      /// <summary>
      /// Obstacles captured for the candidate sequence function, as passed to
      /// CreateCandidateRoutes.
      /// </summary>
      public LdChannelRouter.ObstacleRect[] obstacles;
      /// <summary>
      /// src and dst are the end points handed to CreateCandidateRoutes and kept for later
      /// evaluation.
      /// </summary>
      public LdChannelRouter.Point2D src;
      public LdChannelRouter.Point2D dst;
      /// <summary>
      /// leftXs and cys are stored unchanged from the CreateCandidateRoutes call.
      /// </summary>
      public Microsoft.FSharp.Collections.FSharpList<int> leftXs;
      public System.Collections.Generic.IEnumerable<int> cys;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CandidateRouteSeq(LdChannelRouter.ObstacleRect[] obstacles, LdChannelRouter.Point2D src, LdChannelRouter.Point2D dst, Microsoft.FSharp.Collections.FSharpList<int> leftXs, System.Collections.Generic.IEnumerable<int> cys)
      {
        this.obstacles = obstacles;
        this.src = src;
        this.dst = dst;
        this.leftXs = leftXs;
        this.cys = cys;
      }
    }
    /// <summary>
    /// Adapts a function over IEnumerable&lt;int&gt; so that it takes an FSharpList&lt;int&gt;,
    /// which implements that interface. The list is passed straight through.
    /// </summary>
    [System.Serializable]
    internal sealed class CandidateRouteFunc : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CandidateRouteFunc(Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      /// <summary>
      /// Only an upcast; the list is not copied or changed.
      /// </summary>
      public override Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>> Invoke(Microsoft.FSharp.Collections.FSharpList<int> arg10)
      => this.innerFunc.Invoke((System.Collections.Generic.IEnumerable<int>)arg10);
    }
    /// <summary>
    /// Curried builder for candidate routes. The first list supplies cys for CreateCandidateRoutes
    /// with the captured obstacles, end points and leftXs. The returned function takes a second
    /// list and passes it to the CandidateRouteSeq that was built.
    /// </summary>
    [System.Serializable]
    internal sealed class CandidateRouteFactory : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>>>
    {
      public LdChannelRouter.ObstacleRect[] obstacles;
      public LdChannelRouter.Point2D src;
      public LdChannelRouter.Point2D dst;
      public Microsoft.FSharp.Collections.FSharpList<int> leftXs;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CandidateRouteFactory(LdChannelRouter.ObstacleRect[] obstacles, LdChannelRouter.Point2D src, LdChannelRouter.Point2D dst, Microsoft.FSharp.Collections.FSharpList<int> leftXs)
      {
        this.obstacles = obstacles;
        this.src = src;
        this.dst = dst;
        this.leftXs = leftXs;
      }
      /// <summary>
      /// A new CandidateRouteSeq is created on each call, so each first-list argument gets its own
      /// captured state.
      /// </summary>
      public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> Invoke(Microsoft.FSharp.Collections.FSharpList<int> arg00)
      => new LdChannelRouter.CandidateRouteFunc(LdChannelRouter.CreateCandidateRoutes(this.obstacles, this.src, this.dst, this.leftXs, arg00));
    }
    /// <summary>
    /// Binds net id and used list so that pathCost can score a polyline as a one-argument function.
    /// It reads used at call time, so segments recorded later affect later scores.
    /// </summary>
    [System.Serializable]
    internal sealed class PathCostFunction : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,int>
    {
      public System.Collections.Generic.List<LdChannelRouter.UsedSeg> used;
      public int netId;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathCostFunction(System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId)
      {
        this.used = used;
        this.netId = netId;
      }
      public override int Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.pathCost(this.netId, this.used, pts);
    }
    /// <summary>
    /// Same pass-through adaptation as CandidateRouteFunc: an FSharpList&lt;int&gt; is given to the
    /// wrapped function as IEnumerable&lt;int&gt;.
    /// </summary>
    [System.Serializable]
    internal sealed class CandidateRouteWrapper : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CandidateRouteWrapper(Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      public override Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>> Invoke(Microsoft.FSharp.Collections.FSharpList<int> arg10)
      => this.innerFunc.Invoke((System.Collections.Generic.IEnumerable<int>)arg10);
    }
    /// <summary>
    /// Same curried construction as CandidateRouteFactory. The first list becomes cys, and the
    /// result is wrapped in a CandidateRouteWrapper.
    /// </summary>
    [System.Serializable]
    internal sealed class CandidateRouteWrapperFactory : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>>>
    {
      public LdChannelRouter.ObstacleRect[] obstacles;
      public LdChannelRouter.Point2D src;
      public LdChannelRouter.Point2D dst;
      public Microsoft.FSharp.Collections.FSharpList<int> leftXs;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CandidateRouteWrapperFactory(LdChannelRouter.ObstacleRect[] obstacles, LdChannelRouter.Point2D src, LdChannelRouter.Point2D dst, Microsoft.FSharp.Collections.FSharpList<int> leftXs)
      {
        this.obstacles = obstacles;
        this.src = src;
        this.dst = dst;
        this.leftXs = leftXs;
      }
      public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>> Invoke(Microsoft.FSharp.Collections.FSharpList<int> arg00)
      => new LdChannelRouter.CandidateRouteWrapper(LdChannelRouter.CreateCandidateRoutes(this.obstacles, this.src, this.dst, this.leftXs, arg00));
    }
    /// <summary>
    /// Removes repeated ints with List.distinct, keeping each value at its first position. Example:
    /// [8,6,8,10] gives [8,6,10].
    /// </summary>
    [System.Serializable]
    internal sealed class DistinctFunction : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>,Microsoft.FSharp.Collections.FSharpList<int>>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DistinctFunction() { }
      public override Microsoft.FSharp.Collections.FSharpList<int> Invoke(Microsoft.FSharp.Collections.FSharpList<int> list)
      => Microsoft.FSharp.Collections.ListModule.Distinct<int>(list);
      internal static readonly LdChannelRouter.DistinctFunction Instance;
      static DistinctFunction()
      {
        Instance = new LdChannelRouter.DistinctFunction();
      }
    }
    /// <summary>
    /// Binds net id and used list so that pathCost can be called with only a polyline. Scores
    /// reflect the list's contents at call time.
    /// </summary>
    [System.Serializable]
    internal sealed class PathCostEvaluator : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,int>
    {
      public System.Collections.Generic.List<LdChannelRouter.UsedSeg> used;
      public int netId;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathCostEvaluator(System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId)
      {
        this.used = used;
        this.netId = netId;
      }
      public override int Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.pathCost(this.netId, this.used, pts);
    }
    /// <summary>
    /// Projects a rectangle to its right edge, X + Width.
    /// </summary>
    [System.Serializable]
    internal sealed class RectRightEdgeSelector : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RectRightEdgeSelector() { }
      public override int Invoke(LdChannelRouter.ObstacleRect r)
      => r.rectX+r.rectWidth;
      internal static readonly LdChannelRouter.RectRightEdgeSelector Instance;
      static RectRightEdgeSelector()
      {
        Instance = new LdChannelRouter.RectRightEdgeSelector();
      }
    }
    /// <summary>
    /// True for wires whose source lies left of the captured destination point and also left of
    /// their own target.
    /// </summary>
    [System.Serializable]
    internal sealed class IsLeftOfDestination : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,bool>
    {
      public LdChannelRouter.Point2D dst;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsLeftOfDestination(LdChannelRouter.Point2D dst)
      {
        this.dst = dst;
      }
      public override bool Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX < this.dst.pointX && w.sourcePoint.pointX < w.targetPoint.pointX;
    }
    /// <summary>
    /// Binary min of two ints, for use as a reduce step.
    /// </summary>
    [System.Serializable]
    internal sealed class MinIntFunction : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,int,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MinIntFunction() { }
      public override int Invoke(int e1, int e2)
      => (e1<e2?e1:e2);
      internal static readonly LdChannelRouter.MinIntFunction Instance;
      static MinIntFunction()
      {
        Instance = new LdChannelRouter.MinIntFunction();
      }
    }
    /// <summary>
    /// Projects a wire to the X of its source point, for use as a sort or group key.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceXKey : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceXKey() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX;
      internal static readonly LdChannelRouter.SourceXKey Instance;
      static SourceXKey()
      {
        Instance = new LdChannelRouter.SourceXKey();
      }
    }
    /// <summary>
    /// Binary max of two ints, for use as a reduce step.
    /// </summary>
    [System.Serializable]
    internal sealed class MaxIntFunction : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,int,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MaxIntFunction() { }
      public override int Invoke(int e1, int e2)
      => (e1<e2?e2:e1);
      internal static readonly LdChannelRouter.MaxIntFunction Instance;
      static MaxIntFunction()
      {
        Instance = new LdChannelRouter.MaxIntFunction();
      }
    }
    /// <summary>
    /// Projects a wire to the X of its source point.
    /// </summary>
    [System.Serializable]
    internal sealed class SourceXMapper : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.WireSpec,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceXMapper() { }
      public override int Invoke(LdChannelRouter.WireSpec w)
      => w.sourcePoint.pointX;
      internal static readonly LdChannelRouter.SourceXMapper Instance;
      static SourceXMapper()
      {
        Instance = new LdChannelRouter.SourceXMapper();
      }
    }
    /// <summary>
    /// Binary max of two ints, for use as a reduce step.
    /// </summary>
    [System.Serializable]
    internal sealed class MaxIntCombiner : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,int,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MaxIntCombiner() { }
      public override int Invoke(int e1, int e2)
      => (e1<e2?e2:e1);
      internal static readonly LdChannelRouter.MaxIntCombiner Instance;
      static MaxIntCombiner()
      {
        Instance = new LdChannelRouter.MaxIntCombiner();
      }
    }
    /// <summary>
    /// Projects a rectangle to its right edge, X + Width, for use as a key.
    /// </summary>
    [System.Serializable]
    internal sealed class RectRightEdgeKey : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RectRightEdgeKey() { }
      public override int Invoke(LdChannelRouter.ObstacleRect r)
      => r.rectX+r.rectWidth;
      internal static readonly LdChannelRouter.RectRightEdgeKey Instance;
      static RectRightEdgeKey()
      {
        Instance = new LdChannelRouter.RectRightEdgeKey();
      }
    }
    /// <summary>
    /// Selects the non-rail rectangles that sit horizontally between a net's leftmost source X and
    /// the destination and vertically within a span. All four bounds are captured when it is
    /// created.
    /// </summary>
    [System.Serializable]
    internal sealed class IsInSpanPredicate : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,bool>
    {
      public LdChannelRouter.Point2D dst;
      public int netMinSrcX;
      public int spanMinY;
      public int spanMaxY;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsInSpanPredicate(LdChannelRouter.Point2D dst, int netMinSrcX, int spanMinY, int spanMaxY)
      {
        this.dst = dst;
        this.netMinSrcX = netMinSrcX;
        this.spanMinY = spanMinY;
        this.spanMaxY = spanMaxY;
      }
      /// <summary>
      /// The conditions are: left X ≥ netMinSrcX, right edge strictly left of dst.X, and a strict
      /// vertical overlap with (spanMinY, spanMaxY). Example: with a span of 100..200, a rectangle
      /// from Y=200 to 240 only touches the span and is rejected.
      /// </summary>
      public override bool Invoke(LdChannelRouter.ObstacleRect r)
      => !r.railFlag && r.rectX >= this.netMinSrcX && r.rectX+r.rectWidth < this.dst.pointX && r.rectY < this.spanMaxY && r.rectY+r.rectHeight > this.spanMinY;
    }
    /// <summary>
    /// Accepts values of at least 6, the same floor used for grid lines.
    /// </summary>
    [System.Serializable]
    internal sealed class IsAboveMarginTest : Microsoft.FSharp.Core.FSharpFunc<int,bool>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsAboveMarginTest() { }
      public override bool Invoke(int x)
      => x >= 6;
      internal static readonly LdChannelRouter.IsAboveMarginTest Instance;
      static IsAboveMarginTest()
      {
        Instance = new LdChannelRouter.IsAboveMarginTest();
      }
    }
    /// <summary>
    /// Wraps PathClear with a fixed obstacle array to filter candidate polylines.
    /// </summary>
    [System.Serializable]
    internal sealed class PathClearChecker : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,bool>
    {
      public LdChannelRouter.ObstacleRect[] obstacles;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathClearChecker(LdChannelRouter.ObstacleRect[] obstacles)
      {
        this.obstacles = obstacles;
      }
      public override bool Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.PathClear(this.obstacles, pts);
    }
    /// <summary>
    /// Binds net id and used list so that pathCost can score a polyline as a one-argument function.
    /// </summary>
    [System.Serializable]
    internal sealed class PathCostCalculator : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,int>
    {
      public System.Collections.Generic.List<LdChannelRouter.UsedSeg> used;
      public int netId;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathCostCalculator(System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId)
      {
        this.used = used;
        this.netId = netId;
      }
      public override int Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.pathCost(this.netId, this.used, pts);
    }
    /// <summary>
    /// Accepts values of at least 6.
    /// </summary>
    [System.Serializable]
    internal sealed class IsAboveMarginTest2 : Microsoft.FSharp.Core.FSharpFunc<int,bool>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsAboveMarginTest2() { }
      public override bool Invoke(int x)
      => x >= 6;
      internal static readonly LdChannelRouter.IsAboveMarginTest2 Instance;
      static IsAboveMarginTest2()
      {
        Instance = new LdChannelRouter.IsAboveMarginTest2();
      }
    }
    /// <summary>
    /// Wraps PathClear with a fixed obstacle array for use as a list predicate.
    /// </summary>
    [System.Serializable]
    internal sealed class PathClearChecker2 : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,bool>
    {
      public LdChannelRouter.ObstacleRect[] obstacles;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathClearChecker2(LdChannelRouter.ObstacleRect[] obstacles)
      {
        this.obstacles = obstacles;
      }
      public override bool Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.PathClear(this.obstacles, pts);
    }
    /// <summary>
    /// Binds net id and used list so that pathCost can be called with only a polyline.
    /// </summary>
    [System.Serializable]
    internal sealed class PathCostCalculator2 : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,int>
    {
      public System.Collections.Generic.List<LdChannelRouter.UsedSeg> used;
      public int netId;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathCostCalculator2(System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId)
      {
        this.used = used;
        this.netId = netId;
      }
      public override int Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.pathCost(this.netId, this.used, pts);
    }
    /// <summary>
    /// Accepts values of at least 6.
    /// </summary>
    [System.Serializable]
    internal sealed class IsAboveMarginTest3 : Microsoft.FSharp.Core.FSharpFunc<int,bool>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsAboveMarginTest3() { }
      public override bool Invoke(int x)
      => x >= 6;
      internal static readonly LdChannelRouter.IsAboveMarginTest3 Instance;
      static IsAboveMarginTest3()
      {
        Instance = new LdChannelRouter.IsAboveMarginTest3();
      }
    }
    /// <summary>
    /// Wraps PathClear with a fixed obstacle array for use as a list predicate.
    /// </summary>
    [System.Serializable]
    internal sealed class PathClearChecker3 : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,bool>
    {
      public LdChannelRouter.ObstacleRect[] obstacles;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathClearChecker3(LdChannelRouter.ObstacleRect[] obstacles)
      {
        this.obstacles = obstacles;
      }
      public override bool Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.PathClear(this.obstacles, pts);
    }
    /// <summary>
    /// Binds net id and used list so that pathCost can be called with only a polyline. The list is
    /// read at call time.
    /// </summary>
    [System.Serializable]
    internal sealed class PathCostCalculator3 : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>,int>
    {
      public System.Collections.Generic.List<LdChannelRouter.UsedSeg> used;
      public int netId;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PathCostCalculator3(System.Collections.Generic.List<LdChannelRouter.UsedSeg> used, int netId)
      {
        this.used = used;
        this.netId = netId;
      }
      public override int Invoke(Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D> pts)
      => LdChannelRouter.pathCost(this.netId, this.used, pts);
    }
    /// <summary>
    /// Projects a rectangle to its right edge, X + Width.
    /// </summary>
    [System.Serializable]
    internal sealed class RectRightEdgeKey2 : Microsoft.FSharp.Core.FSharpFunc<LdChannelRouter.ObstacleRect,int>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RectRightEdgeKey2() { }
      public override int Invoke(LdChannelRouter.ObstacleRect r)
      => r.rectX+r.rectWidth;
      internal static readonly LdChannelRouter.RectRightEdgeKey2 Instance;
      static RectRightEdgeKey2()
      {
        Instance = new LdChannelRouter.RectRightEdgeKey2();
      }
    }
    /// <summary>
    /// Turns a dictionary entry of wire key and polyline into an (int, polyline) tuple, a form that
    /// F# list and map functions accept.
    /// </summary>
    [System.Serializable]
    internal sealed class KeyValueToTuple : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<int, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>,System.Tuple<int, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal KeyValueToTuple() { }
      public override System.Tuple<int, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>> Invoke(System.Collections.Generic.KeyValuePair<int, Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>> kv)
      => new System.Tuple<int,Microsoft.FSharp.Collections.FSharpList<LdChannelRouter.Point2D>>(kv.Key, kv.Value);
      internal static readonly LdChannelRouter.KeyValueToTuple Instance;
      static KeyValueToTuple()
      {
        Instance = new LdChannelRouter.KeyValueToTuple();
      }
    }
  }
}
