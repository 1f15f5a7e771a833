using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
  /// <summary>
  /// Immutable paper-space layout record: the layout name, its tab order, the sheet, the
  /// title-block height (negative = no frame, zero = the 56 mm default), the unit label of the
  /// frame and the user viewports. Read by DxfDocument.AddPaperSpaceLayout, the DXF paper-space
  /// writers and the DWG writer.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class DxfPaperLayoutSpec
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string NameValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int TabOrderValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal DxfSheetSpec SheetValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double TitleBlockHeightMmValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string UnitLabelValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<DxfViewportSpec> ViewportsValue;

    public DxfPaperLayoutSpec(string name, int tabOrder, DxfSheetSpec sheet, double titleBlockHeightMm, string unitLabel,
      FSharpList<DxfViewportSpec> viewports)
    {
      this.NameValue = name;
      this.TabOrderValue = tabOrder;
      this.SheetValue = sheet;
      this.TitleBlockHeightMmValue = titleBlockHeightMm;
      this.UnitLabelValue = unitLabel;
      this.ViewportsValue = viewports;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name { get { return NameValue; } }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int TabOrder { get { return TabOrderValue; } }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public DxfSheetSpec Sheet { get { return SheetValue; } }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double TitleBlockHeightMm { get { return TitleBlockHeightMmValue; } }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string UnitLabel { get { return UnitLabelValue; } }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<DxfViewportSpec> Viewports { get { return ViewportsValue; } }
  }
}
