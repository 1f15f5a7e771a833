/*
 * Turns a control-project IR into a 2D SCADA scene. Works in active systems become steps placed on
 * a grid: the column comes from workColumns over the edges between active works, and the row is
 * the work's order of arrival in that column. Device instances for passive systems are stacked
 * under the steps that call them, and devices with no caller are parked in a strip below the grid.
 * The remaining properties expose curried SVG symbol builders from the serialization library.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>Builds the 2D SCADA scene from IR: device instances as
/// layout nodes and a topological-column layout of the steps.</summary>
public static partial class HostScada {
  public static Scene2d buildScene2d(ControlProjectIr ir) {
    // Later loops walk activeWorks in this sorted order, so it fixes each work's row within its
    // column.
    var works = ListModule.SortBy<IrWork, int>(DeclarationOrderSelector.Instance, ir.Works);
    FSharpFunc<string, string> firstSegment = FirstSegmentOf.Instance;
    var systemNames = ListModule.Distinct(ListModule.Map<IrWork, string>(SystemNameSelector.Instance, works));
    var calledSystems = ListModule.Distinct(ListModule.Collect<IrWork, string>(new CalledSystemsMapper(firstSegment), works));
    var passiveSystems = ListModule.Filter<string>(new IsPassiveOrCalledSystem(works, calledSystems), systemNames);
    var activeWorks = ListModule.Filter<IrWork>(new IsActiveSystem(passiveSystems), works);
    var activeSystemNames = ListModule.Distinct(ListModule.Map<IrWork, string>(SystemNameKeySelector.Instance, activeWorks));
    var activeWorkIds = new FSharpSet<string>(ListModule.Map<IrWork, string>(IdSelector.Instance, activeWorks));
    // Edges are kept only when they touch active works, and duplicates are dropped, so the layout
    // and the crossing count see each tuple once.
    var edges = ListModule.Distinct(ListModule.Collect<IrEdgeGroup, Tuple<string, string, string>>(new ActiveEdgeTupleMapper(activeWorkIds), ir.Edges));
    FSharpMap<string, int> columns = workColumns(activeWorks, edges);
    // Call targets (first path segment) and passive systems are merged and then filtered against
    // the passive list, so only passive systems become devices.
    var deviceNames = ListModule.Distinct(ListModule.Filter<string>(new IsInPassiveList(passiveSystems), ListModule.Append(ListModule.Collect<IrWork, string>(new CallSystemsProjector(firstSegment), activeWorks), passiveSystems)));
    var devices = ListModule.Map<string, DeviceInst>(new DeviceInstFactory(ir, works, activeWorks), deviceNames);
    var deviceMap = MapModule.OfList(ListModule.Map<DeviceInst, Tuple<string, DeviceInst>>(DeviceKeyPairer.Instance, devices));
    // The fold starts at -1, so an empty column map gives 0 columns; columns {a:0, b:2} give max 2
    // and 3 columns.
    int columnCount = 1 + ListModule.Fold<int, int>(MaxIntCombiner.Instance, -1, ListModule.Map<Tuple<string, int>, int>(SecondItemSelector.Instance, MapModule.ToList(columns)));

    // Every column is at least stepW wide and grows to its widest step or widest device beneath a
    // step.
    double[] columnWidths = ArrayModule.Create(columnCount, stepW);
    foreach (var work in activeWorks) {
      var layout = stepLayout(work.Id, work.Calls);
      double stepWidth = layout.Item1;
      double deviceWidth = ListModule.Fold<double, double>(MaxDoubleCombiner.Instance, 0d, ListModule.Map<DeviceInst, double>(DeviceExtentSelector.Instance, DevicesForWork(firstSegment, deviceMap, work)));
      int col = columns[work.Id];
      columnWidths[col] = Math.Max(columnWidths[col], Math.Max(stepWidth, deviceWidth));
    }

    double[] columnX = new double[columnCount];
    double x = 40d;
    for (int col = 0; col < columnCount; col++) {
      columnX[col] = x;
      x = x + columnWidths[col] + stepGap;
    }

    var rowOf = new Dictionary<string, int>();
    int[] rowCounts = new int[columnCount];
    foreach (var work in activeWorks) {
      int col = columns[work.Id];
      // Rows restart at 0 in each column, so one row index spans all columns and shares one
      // height.
      rowOf[work.Id] = rowCounts[col];
      rowCounts[col] = rowCounts[col] + 1;
    }
    // rowOf values index stepHeights and rowHeights, so this fold must give at least the largest
    // per-column count.
    int rowCount = ArrayModule.Fold<int, int>(MaxIndexCombiner.Instance, 0, rowCounts);

    double[] stepHeights = new double[rowCount];
    double[] rowHeights = new double[rowCount];
    foreach (var work in activeWorks) {
      var layout = stepLayout(work.Id, work.Calls);
      int row = rowOf[work.Id];
      stepHeights[row] = Math.Max(stepHeights[row], layout.Item2);
    }
    foreach (var work in activeWorks) {
      int row = rowOf[work.Id];
      var workDevices = DevicesForWork(firstSegment, deviceMap, work);
      double stackHeight = 0d;
      foreach (var device in workDevices) {
        stackHeight = stackHeight + (deviceLayout(device).Item1 + devGap);
      }
      double deviceBlock = workDevices.IsEmpty ? 0d : 40d + stackHeight;
      // A row is as tall as its tallest step plus the tallest device stack under any step in it,
      // plus a 64 margin.
      rowHeights[row] = Math.Max(rowHeights[row], stepHeights[row] + deviceBlock + 64d);
    }

    int crossings = ListModule.Filter<Tuple<string, string, string>>(new ColumnOrderCheck(columns), edges).Length;
    double[] rowY = new double[rowCount];
    // The whole grid shifts down 8 per edge that passes ColumnOrderCheck; 3 such edges give 24.
    double y = laneStepY + crossings * 8d;
    for (int row = 0; row < rowCount; row++) {
      rowY[row] = y;
      y = y + rowHeights[row];
    }

    var steps = ListModule.Map<IrWork, StepInst>(new StepInstFactory(columns, columnWidths, columnX, rowOf, rowY), activeWorks);
    var uses = new List<DeviceUse>();
    foreach (var step in steps) {
      double stepWidth = stepLayout(step.work.Id, step.calls).Item1;
      double deviceY = step.y + stepHeights[rowOf[step.work.Id]] + 40d;
      foreach (var device in DevicesForWork(firstSegment, deviceMap, step.work)) {
        // Each device is centred under its step: step x plus half the difference between step
        // width and device width.
        uses.Add(new DeviceUse(device.instanceId, FSharpOption<string>.Some(step.work.QualifiedId), step.x4 + (stepWidth - device.w2) / 2d, deviceY));
        deviceY = deviceY + deviceLayout(device).Item1 + devGap;
      }
    }

    double parkedX = 40d;
    foreach (var device in devices) {
      if (device.calledBy.IsEmpty) {
        // Devices without callers are laid out left to right at the grid's bottom y, never above
        // 130.
        uses.Add(new DeviceUse(device.instanceId, FSharpOption<string>.None, parkedX, Math.Max(130d, y)));
        parkedX = parkedX + device.w2 + devGap;
      }
    }

    var placedDevices = ListModule.Map<DeviceInst, DeviceInst>(new DeviceUseCollector(uses), devices);
    double bottom = SeqModule.Fold<double, double>(MaxCombiner.Instance, 0d, SeqModule.Map<DeviceUse, double>(new UsageCostCalculator(placedDevices), uses));
    // The scene is never smaller than 640 by 240 and includes the parked strip and the lowest
    // placed device.
    double width = Math.Max(640d, Math.Max(x - stepGap, parkedX) + 40d);
    double height = Math.Max(240d, Math.Max(y, bottom + 40d));
    return new Scene2d(ir.ProjectName, activeSystemNames, placedDevices, SeqModule.ToList(uses), steps, edges, width, height);
  }

  /// <summary>SVG fragments for the block-symbol library.</summary>
  internal static string symbolDefs => Serialization.SymbolLibrary.SymbolSheet;

  /// <summary>
  /// The symbol builders are curried: each string argument is applied in turn until the last one
  /// returns the SVG text.
  /// </summary>
  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> ThreePartFormatter => Serialization.SymbolLibrary.CylinderSymbol;

  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> FourPartFormatter => Serialization.SymbolLibrary.ClampSymbol;

  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> ThreePartJoiner => Serialization.SymbolLibrary.GateSymbol;

  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> ThreePartSelector => Serialization.SymbolLibrary.RobotSymbol;

  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> ThreePartComposer => Serialization.SymbolLibrary.SpindleSymbol;

  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> SevenPartFormatter => Serialization.SymbolLibrary.ConveyorSymbol;

  internal static FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> ThreePartNamer => Serialization.SymbolLibrary.WelderSymbol;
}
