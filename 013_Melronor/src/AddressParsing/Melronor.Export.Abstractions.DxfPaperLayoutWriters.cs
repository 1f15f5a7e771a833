/*
 * Turns drawing data into the text of a DXF file, and supplies fixed tables for that work:
 * linetypes, standard layers and a small symbol library. Comparison, hashing and equality helpers
 * order layer, sheet and viewport records field by field; some comparers pass a partial result to
 * the next one in the chain. Geometry helpers build extension lines, arrowheads, rotated points,
 * frame rectangles and title-block cells as entity values. Writer helpers emit STYLE, VIEWPORT and
 * LAYOUT records as group-code/value pairs through a shared writer, and they look up block-record
 * handles by name. Closure classes carry captured state into per-item list callbacks, such as
 * writing each paper-space block and its viewports by index.
 */
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AddressParsing;

/// <summary>
/// Static tables and functions shared by the DXF writers. The lists are immutable F# lists built
/// once when the type initialises.
/// </summary>
internal static class DxfWriterHelpers {
  /// <summary>
  /// The same six names, in the same order, as the first items of LinetypeDefinitions.
  /// </summary>
  internal static readonly FSharpList<string> LinetypeNames = FSharpList<string>.Cons("ByBlock", FSharpList<string>.Cons("ByLayer", FSharpList<string>.Cons("Continuous", FSharpList<string>.Cons("DASHED", FSharpList<string>.Cons("CENTER", FSharpList<string>.Cons("PHANTOM", FSharpList<string>.Empty))))));

  /// <summary>
  /// Symbol keys in the order the symbols appear in SymbolLibrary.
  /// </summary>
  internal static readonly FSharpList<string> SymbolNames = FSharpList<string>.Cons("SYM_SENSOR_DI", FSharpList<string>.Cons("SYM_SOLENOID_DO", FSharpList<string>.Cons("SYM_TERMINAL", FSharpList<string>.Cons("SYM_ESTOP_DUAL", FSharpList<string>.Cons("SYM_CALLOUT_BALLOON", FSharpList<string>.Empty)))));

  /// <summary>
  /// Twelve default layers. Every linetype named here (Continuous, DASHED, PHANTOM) has an entry in
  /// LinetypeDefinitions, so writing these layers never refers to an undefined linetype.
  /// </summary>
  internal static readonly FSharpList<DxfLayer> StandardLayers = FSharpList<DxfLayer>.Cons(new DxfLayer("FRAME_ISO7200", 7, "Continuous", 0.35), FSharpList<DxfLayer>.Cons(new DxfLayer("TITLE_TEXT", 4, "Continuous", 0.25), FSharpList<DxfLayer>.Cons(new DxfLayer("EQUIP_OUTLINE", 7, "Continuous", 0.3), FSharpList<DxfLayer>.Cons(new DxfLayer("SAFETY_FENCE", 2, "DASHED", 0.35), FSharpList<DxfLayer>.Cons(new DxfLayer("WORK_ENVELOPE", 1, "PHANTOM", 0.25), FSharpList<DxfLayer>.Cons(new DxfLayer("PREVIEW_UNVERIFIED", 8, "DASHED", 0.18), FSharpList<DxfLayer>.Cons(new DxfLayer("SENSOR_TAG", 3, "Continuous", 0.25), FSharpList<DxfLayer>.Cons(new DxfLayer("ACTUATOR_TAG", 6, "Continuous", 0.25), FSharpList<DxfLayer>.Cons(new DxfLayer("WIRE_24VDC", 5, "Continuous", 0.2), FSharpList<DxfLayer>.Cons(new DxfLayer("WIRE_AC_POWER", 1, "Continuous", 0.3), FSharpList<DxfLayer>.Cons(new DxfLayer("TERMINAL_BLOCK", 2, "Continuous", 0.25), FSharpList<DxfLayer>.Cons(new DxfLayer("DIMENSION", 8, "Continuous", 0.18), FSharpList<DxfLayer>.Empty))))))))))));

  /// <summary>
  /// Invariant culture keeps number text independent of the machine locale, so a decimal point is
  /// always '.'.
  /// </summary>
  internal static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

  /// <summary>
  /// The encoder is created with BOM output off, so any output written through it starts directly
  /// with the first DXF group code and has no byte-order mark.
  /// </summary>
  internal static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

  /// <summary>
  /// Twenty-four strictly ascending integers from 0 to 211.
  /// </summary>
  internal static readonly int[] ColumnBreaks = new int[24]{ 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };

  /// <summary>
  /// Thirteen characters, among them both slashes, the colon, the comma and the equals sign.
  /// </summary>
  internal static readonly char[] InvalidFileNameChars = new char[13]{ '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', '=', '`', ',' };

  /// <summary>
  /// Five block definitions. Every entity sits on layer "0", so under the usual DXF rule it takes
  /// on the properties of the layer the block is inserted on. Polylines are closed squares or
  /// rectangles. In the callout balloon, 2.83 is about 4/√2, so the leader starts on the rim of the
  /// radius-4 circle at 225° and runs out to (-9,-9).
  /// </summary>
  internal static readonly FSharpList<DxfInternal.Symbol> SymbolLibrary = FSharpList<DxfInternal.Symbol>.Cons(new DxfInternal.Symbol("SYM_SENSOR_DI", FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewEPolyline("0", FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: -2.5, item2: -2.5), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: 2.5, item2: -2.5), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: 2.5, item2: 2.5), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: -2.5, item2: 2.5), FSharpList<Tuple<double, double>>.Empty)))), true), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewECircle("0", 0, 0, 1), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", 2.5, 0, 6, 0), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -5.5, 0, -2.5, 0), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -3.5, 0.8, -2.5, 0), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -3.5, -0.8, -2.5, 0), FSharpList<DxfInternal.Entity>.Empty)))))), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("TAG", "Sensor tag", "DI", 0, 4, 2, 1, 0), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("ADDR", "Input address", "%IX", 0, -5, 1.6, 1, 0), FSharpList<DxfInternal.Anchor>.Empty)), -7.6), FSharpList<DxfInternal.Symbol>.Cons(new DxfInternal.Symbol("SYM_SOLENOID_DO", FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewEPolyline("0", FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: -4, item2: -2), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: 4, item2: -2), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: 4, item2: 2), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(item1: -4, item2: 2), FSharpList<Tuple<double, double>>.Empty)))), true), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -4, -2, 4, 2), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -6.5, 0, -4, 0), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", 4, 0, 6.5, 0), FSharpList<DxfInternal.Entity>.Empty)))), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("TAG", "Solenoid tag", "DO", 0, 3.5, 2, 1, 0), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("ADDR", "Output address", "%QX", 0, -4.5, 1.6, 1, 0), FSharpList<DxfInternal.Anchor>.Empty)), -7.1), FSharpList<DxfInternal.Symbol>.Cons(new DxfInternal.Symbol("SYM_TERMINAL", FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewECircle("0", 0, 0, 1.5), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -4.5, 0, -1.5, 0), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", 1.5, 0, 4.5, 0), FSharpList<DxfInternal.Entity>.Empty))), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("TAG", "Terminal strip", "X1", 0, 2.8, 1.8, 1, 0), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("PIN", "Terminal number", "1", 0, -3.8, 1.4, 1, 0), FSharpList<DxfInternal.Anchor>.Empty)), -6.2), FSharpList<DxfInternal.Symbol>.Cons(new DxfInternal.Symbol("SYM_ESTOP_DUAL", FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewECircle("0", 0, 0, 4), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewECircle("0", 0, 0, 2.4), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", 0, -4, 0, -6.5), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -5, -6.5, 5, -6.5), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -5, -9, 5, -9), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -5, -5.8, -5, -7.2), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", 5, -5.8, 5, -7.2), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -5, -8.3, -5, -9.7), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", 5, -8.3, 5, -9.7), FSharpList<DxfInternal.Entity>.Empty))))))))), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("TAG", "Emergency stop tag", "ES", 0, 5.5, 2, 1, 0), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("CH", "Dual channel", "CH1/CH2", 0, -12.5, 1.6, 1, 0), FSharpList<DxfInternal.Anchor>.Empty)), -15.1), FSharpList<DxfInternal.Symbol>.Cons(new DxfInternal.Symbol("SYM_CALLOUT_BALLOON", FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewECircle("0", 0, 0, 4), FSharpList<DxfInternal.Entity>.Cons(DxfInternal.Entity.NewELine("0", -2.83, -2.83, -9, -9), FSharpList<DxfInternal.Entity>.Empty)), FSharpList<DxfInternal.Anchor>.Cons(new DxfInternal.Anchor("TAG", "Callout number", "1", 0, 0, 3, 1, 2), FSharpList<DxfInternal.Anchor>.Empty), -6.5), FSharpList<DxfInternal.Symbol>.Empty)))));

  /// <summary>
  /// Each entry holds a name, a description and dash-element lengths: positive values are dashes,
  /// negative values are gaps. DASHED repeats 12 on and 6 off, a period of 18. An empty list means
  /// a solid line.
  /// </summary>
  internal static readonly FSharpList<Tuple<string, string, FSharpList<double>>> LinetypeDefinitions = FSharpList<Tuple<string, string, FSharpList<double>>>.Cons(new Tuple<string, string, FSharpList<double>>("ByBlock", "", FSharpList<double>.Empty), FSharpList<Tuple<string, string, FSharpList<double>>>.Cons(new Tuple<string, string, FSharpList<double>>("ByLayer", "", FSharpList<double>.Empty), FSharpList<Tuple<string, string, FSharpList<double>>>.Cons(new Tuple<string, string, FSharpList<double>>("Continuous", "Solid line", FSharpList<double>.Empty), FSharpList<Tuple<string, string, FSharpList<double>>>.Cons(new Tuple<string, string, FSharpList<double>>("DASHED", "Dashed __ __ __ __ __ __ __ __ __ __ __ __ __ _", FSharpList<double>.Cons(12, FSharpList<double>.Cons(-6, FSharpList<double>.Empty))), FSharpList<Tuple<string, string, FSharpList<double>>>.Cons(new Tuple<string, string, FSharpList<double>>("CENTER", "Center ____ _ ____ _ ____ _ ____ _ ____ _ ____", FSharpList<double>.Cons(32, FSharpList<double>.Cons(-6, FSharpList<double>.Cons(6, FSharpList<double>.Cons(-6, FSharpList<double>.Empty))))), FSharpList<Tuple<string, string, FSharpList<double>>>.Cons(new Tuple<string, string, FSharpList<double>>("PHANTOM", "Phantom ______  __  __  ______  __  __  ______", FSharpList<double>.Cons(32, FSharpList<double>.Cons(-6, FSharpList<double>.Cons(6, FSharpList<double>.Cons(-6, FSharpList<double>.Cons(6, FSharpList<double>.Cons(-6, FSharpList<double>.Empty))))))), FSharpList<Tuple<string, string, FSharpList<double>>>.Empty))))));

  /// <summary>
  /// A static int, so one value is shared by every caller in the process.
  /// </summary>
  internal static int NextHandleSeed;

  /// <summary>
  /// Orders layers by name (ordinal), then color index, then linetype, then line weight. The first
  /// field that differs decides the result.
  /// </summary>
  internal static int CompareLayers(DxfLayer @this, DxfLayer obj, Unit unitVar)
  {
    // F#'s generic comparer is used only when the two weights are neither less, greater nor equal,
    // which happens only when a NaN is involved.
    var comp = LanguagePrimitives.GenericComparer;
    int nameCmp = string.CompareOrdinal(@this.layerName, obj.layerName);
    if (nameCmp < 0) {
      return nameCmp;
    }
    else if (nameCmp > 0) {
      return nameCmp;
    }
    else {
      int colorCmp;
      int color = @this.layerColorIndex;
      int color1 = obj.layerColorIndex;
      // Gives 1, -1 or 0 without subtraction, so extreme color values cannot overflow.
      int greater = color > color1 ? 1 : 0;
      int less = color < color1 ? 1 : 0;
      colorCmp = greater - less;
      if (colorCmp < 0) {
        return colorCmp;
      }
      else if (colorCmp > 0) {
        return colorCmp;
      }
      else {
        int lineTypeCmp = string.CompareOrdinal(@this.layerLineType, obj.layerLineType);
        if (lineTypeCmp < 0) {
          return lineTypeCmp;
        }
        else if (lineTypeCmp > 0) {
          return lineTypeCmp;
        }
        else {
          double weight = @this.layerLineWeightMm;
          double weight1 = obj.layerLineWeightMm;
          if (weight < weight1) {
            return -1;
          }
          else if (weight > weight1) {
            return 1;
          }
          else {
            // Reached only when a weight is NaN. The F# comparer then fixes the ordering instead
            // of the comparison returning 0.
            return weight == weight1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, weight, weight1);
          }
        }
      }
    }
  }

  /// <summary>
  /// Same ordering as CompareLayers, but the NaN fallback uses the comparer the caller supplies.
  /// </summary>
  internal static int CompareLayersWithComparer(IComparer comp, DxfLayer @this, DxfLayer objTemp, Unit unitVar)
  {
    int nameCmp = string.CompareOrdinal(@this.layerName, objTemp.layerName);
    if (nameCmp < 0) {
      return nameCmp;
    }
    else if (nameCmp > 0) {
      return nameCmp;
    }
    else {
      int colorCmp;
      int color = @this.layerColorIndex;
      int color1 = objTemp.layerColorIndex;
      int greater = color > color1 ? 1 : 0;
      int less = color < color1 ? 1 : 0;
      colorCmp = greater - less;
      if (colorCmp < 0) {
        return colorCmp;
      }
      else if (colorCmp > 0) {
        return colorCmp;
      }
      else {
        int lineTypeCmp = string.CompareOrdinal(@this.layerLineType, objTemp.layerLineType);
        if (lineTypeCmp < 0) {
          return lineTypeCmp;
        }
        else if (lineTypeCmp > 0) {
          return lineTypeCmp;
        }
        else {
          double weight = @this.layerLineWeightMm;
          double weight1 = objTemp.layerLineWeightMm;
          if (weight < weight1) {
            return -1;
          }
          else if (weight > weight1) {
            return 1;
          }
          else {
            return weight == weight1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, weight, weight1);
          }
        }
      }
    }
  }

  /// <summary>
  /// Last stage of the sheet-spec ordering: checked-by, approved-by, issue date, source hash and
  /// seal digest, all ordinal. Reached from CompareSheetSpecsWithOrder once every earlier field is
  /// equal.
  /// </summary>
  internal static int CompareSheetSpecs(DxfSheetSpec @this, DxfSheetSpec obj, Unit unitVar)
  {
    int checkedCmp = string.CompareOrdinal(@this.CheckedByValue, obj.CheckedByValue);
    if (checkedCmp < 0) {
      return checkedCmp;
    }
    else if (checkedCmp > 0) {
      return checkedCmp;
    }
    else {
      int approvedCmp = string.CompareOrdinal(@this.ApprovedByValue, obj.ApprovedByValue);
      if (approvedCmp < 0) {
        return approvedCmp;
      }
      else if (approvedCmp > 0) {
        return approvedCmp;
      }
      else {
        int issueCmp = string.CompareOrdinal(@this.IssueDateValue, obj.IssueDateValue);
        if (issueCmp < 0) {
          return issueCmp;
        }
        else if (issueCmp > 0) {
          return issueCmp;
        }
        else {
          int hashCmp = string.CompareOrdinal(@this.SourceHashShortValue, obj.SourceHashShortValue);
          if (hashCmp < 0) {
            return hashCmp;
          }
          else if (hashCmp > 0) {
            return hashCmp;
          }
          else {
            return string.CompareOrdinal(@this.SealDigestShortValue, obj.SealDigestShortValue);
          }
        }
      }
    }
  }

  /// <summary>
  /// Middle stage of the sheet-spec chain. n is the revision comparison handed over by
  /// CompareSheetSpecsByHeight.
  /// </summary>
  internal static int CompareSheetSpecsWithOrder(DxfSheetSpec @this, DxfSheetSpec obj, int n, Unit unitVar)
  {
    // Only a positive n settles the result here. Zero goes on to scale, project, owner and
    // drawn-by. Because the caller has already returned negative values, n is never below 0 on
    // that path.
    if (n > 0) {
      return n;
    }
    else {
      int scaleCmp = string.CompareOrdinal(@this.ScaleValue, obj.ScaleValue);
      if (scaleCmp < 0) {
        return scaleCmp;
      }
      else if (scaleCmp > 0) {
        return scaleCmp;
      }
      else {
        int projectCmp = string.CompareOrdinal(@this.ProjectValue, obj.ProjectValue);
        if (projectCmp < 0) {
          return projectCmp;
        }
        else if (projectCmp > 0) {
          return projectCmp;
        }
        else {
          int ownerCmp = string.CompareOrdinal(@this.OwnerValue, obj.OwnerValue);
          if (ownerCmp < 0) {
            return ownerCmp;
          }
          else if (ownerCmp > 0) {
            return ownerCmp;
          }
          else {
            int drawnCmp = string.CompareOrdinal(@this.DrawnByValue, obj.DrawnByValue);
            if (drawnCmp < 0) {
              return drawnCmp;
            }
            else if (drawnCmp > 0) {
              return drawnCmp;
            }
            else {
              // Every field so far is equal, so the tail fields decide.
              return CompareSheetSpecs(@this, obj, null);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Entry point of the full sheet-spec ordering: height, title, drawing number, revision, then the
  /// fields checked in CompareSheetSpecsWithOrder and CompareSheetSpecs. For example, two A3 sheets
  /// both 297 high with titles "Cell A" and "Cell B" are decided by the title, giving a negative
  /// result.
  /// </summary>
  internal static int CompareSheetSpecsByHeight(DxfSheetSpec @this, DxfSheetSpec obj, Unit unitVar)
  {
    var comp = LanguagePrimitives.GenericComparer;
    double height = @this.HeightMmValue;
    double height1 = obj.HeightMmValue;
    int heightCmp;
    if (height < height1) {
      heightCmp = -1;
    }
    else if (height > height1) {
      heightCmp = 1;
    }
    else {
      // A NaN height is ordered by the F# generic comparer, not treated as equal.
      heightCmp = height == height1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, height, height1);
    }
    if (heightCmp < 0) {
      return heightCmp;
    }
    else if (heightCmp > 0) {
      return heightCmp;
    }
    else {
      int titleCmp = string.CompareOrdinal(@this.TitleValue, obj.TitleValue);
      if (titleCmp < 0) {
        return titleCmp;
      }
      else if (titleCmp > 0) {
        return titleCmp;
      }
      else {
        int drawingNoCmp = string.CompareOrdinal(@this.DrawingNoValue, obj.DrawingNoValue);
        if (drawingNoCmp < 0) {
          return drawingNoCmp;
        }
        else if (drawingNoCmp > 0) {
          return drawingNoCmp;
        }
        else {
          // The revision result is returned at once only when it is negative. Zero or positive is
          // passed on so the next stage can return a positive value or keep comparing.
          int revisionCmp = string.CompareOrdinal(@this.RevisionValue, obj.RevisionValue);
          if (revisionCmp < 0) {
            return revisionCmp;
          }
          else {
            return CompareSheetSpecsWithOrder(@this, obj, revisionCmp, null);
          }
        }
      }
    }
  }

  /// <summary>
  /// Same checks as CompareSheetSpecs. This copy is the tail of the comparer-based chain that
  /// starts in CompareSheetSpecsWithComparer.
  /// </summary>
  internal static int CompareSheetSpecsOrdinal(DxfSheetSpec @this, DxfSheetSpec objTemp, Unit unitVar)
  {
    int checkedCmp = string.CompareOrdinal(@this.CheckedByValue, objTemp.CheckedByValue);
    if (checkedCmp < 0) {
      return checkedCmp;
    }
    else if (checkedCmp > 0) {
      return checkedCmp;
    }
    else {
      int approvedCmp = string.CompareOrdinal(@this.ApprovedByValue, objTemp.ApprovedByValue);
      if (approvedCmp < 0) {
        return approvedCmp;
      }
      else if (approvedCmp > 0) {
        return approvedCmp;
      }
      else {
        int issueCmp = string.CompareOrdinal(@this.IssueDateValue, objTemp.IssueDateValue);
        if (issueCmp < 0) {
          return issueCmp;
        }
        else if (issueCmp > 0) {
          return issueCmp;
        }
        else {
          int hashCmp = string.CompareOrdinal(@this.SourceHashShortValue, objTemp.SourceHashShortValue);
          if (hashCmp < 0) {
            return hashCmp;
          }
          else if (hashCmp > 0) {
            return hashCmp;
          }
          else {
            return string.CompareOrdinal(@this.SealDigestShortValue, objTemp.SealDigestShortValue);
          }
        }
      }
    }
  }

  /// <summary>
  /// Same as CompareSheetSpecsWithOrder, except that it ends in CompareSheetSpecsOrdinal.
  /// </summary>
  internal static int CompareSheetSpecsOrdinalWithOrder(DxfSheetSpec @this, DxfSheetSpec objTemp, int n, Unit unitVar)
  {
    if (n > 0) {
      return n;
    }
    else {
      int scaleCmp = string.CompareOrdinal(@this.ScaleValue, objTemp.ScaleValue);
      if (scaleCmp < 0) {
        return scaleCmp;
      }
      else if (scaleCmp > 0) {
        return scaleCmp;
      }
      else {
        int projectCmp = string.CompareOrdinal(@this.ProjectValue, objTemp.ProjectValue);
        if (projectCmp < 0) {
          return projectCmp;
        }
        else if (projectCmp > 0) {
          return projectCmp;
        }
        else {
          int ownerCmp = string.CompareOrdinal(@this.OwnerValue, objTemp.OwnerValue);
          if (ownerCmp < 0) {
            return ownerCmp;
          }
          else if (ownerCmp > 0) {
            return ownerCmp;
          }
          else {
            int drawnCmp = string.CompareOrdinal(@this.DrawnByValue, objTemp.DrawnByValue);
            if (drawnCmp < 0) {
              return drawnCmp;
            }
            else if (drawnCmp > 0) {
              return drawnCmp;
            }
            else {
              return CompareSheetSpecsOrdinal(@this, objTemp, null);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Same key order as CompareSheetSpecsByHeight, but a NaN height is compared with the supplied
  /// comparer and ties go down the Ordinal chain.
  /// </summary>
  internal static int CompareSheetSpecsWithComparer(IComparer comp, DxfSheetSpec @this, DxfSheetSpec objTemp, Unit unitVar)
  {
    double height = @this.HeightMmValue;
    double height1 = objTemp.HeightMmValue;
    int heightCmp;
    if (height < height1) {
      heightCmp = -1;
    }
    else if (height > height1) {
      heightCmp = 1;
    }
    else {
      heightCmp = height == height1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, height, height1);
    }
    if (heightCmp < 0) {
      return heightCmp;
    }
    else if (heightCmp > 0) {
      return heightCmp;
    }
    else {
      int titleCmp = string.CompareOrdinal(@this.TitleValue, objTemp.TitleValue);
      if (titleCmp < 0) {
        return titleCmp;
      }
      else if (titleCmp > 0) {
        return titleCmp;
      }
      else {
        int drawingNoCmp = string.CompareOrdinal(@this.DrawingNoValue, objTemp.DrawingNoValue);
        if (drawingNoCmp < 0) {
          return drawingNoCmp;
        }
        else if (drawingNoCmp > 0) {
          return drawingNoCmp;
        }
        else {
          int revisionCmp = string.CompareOrdinal(@this.RevisionValue, objTemp.RevisionValue);
          if (revisionCmp < 0) {
            return revisionCmp;
          }
          else {
            return CompareSheetSpecsOrdinalWithOrder(@this, objTemp, revisionCmp, null);
          }
        }
      }
    }
  }

  /// <summary>
  /// Folds the sheet fields into one hash in a fixed order: seal digest first, through title, then
  /// height and width. Each step is hash = K + part + (hash&lt;&lt;6) + (hash&gt;&gt;2), so
  /// changing the order of the fields changes the result. A null string adds 0. In the default
  /// unchecked context the sums wrap on overflow.
  /// </summary>
  internal static int HashSheetSpec(IEqualityComparer comp, DxfSheetSpec @this, Unit unitVar)
  {
    var hash = 0;
    string text = @this.SealDigestShortValue;
    int part;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    // Worked first step: hash starts at 0, so the shift terms are 0 and hash becomes the constant
    // plus the seal digest's string hash.
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.SourceHashShortValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.IssueDateValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.ApprovedByValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.CheckedByValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.DrawnByValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.OwnerValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.ProjectValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.ScaleValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.RevisionValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.DrawingNoValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    text = @this.TitleValue;
    if (text == null)
    {
      part = 0;
    }
    else
    {
      part = text.GetHashCode();
    }
    hash = -1640531527 + (part + ((hash << 6) + (hash >> 2)));
    // The doubles are hashed through the supplied comparer, so that comparer decides how values
    // such as NaN or -0.0 hash.
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.HeightMmValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.WidthMmValue) + ((hash << 6) + (hash >> 2)));
    return hash;
  }

  /// <summary>
  /// Ordinal, null-aware equality over nine text fields from scale through seal digest. Two nulls
  /// are equal; a null and a string are not. The &amp;&amp; chain stops at the first field that
  /// differs.
  /// </summary>
  internal static bool EqualSheetSpecs(DxfSheetSpec @this, DxfSheetSpec obj, Unit unitVar) => string.Equals(@this.ScaleValue, obj.ScaleValue) && string.Equals(@this.ProjectValue, obj.ProjectValue) && string.Equals(@this.OwnerValue, obj.OwnerValue) && string.Equals(@this.DrawnByValue, obj.DrawnByValue) && string.Equals(@this.CheckedByValue, obj.CheckedByValue) && string.Equals(@this.ApprovedByValue, obj.ApprovedByValue) && string.Equals(@this.IssueDateValue, obj.IssueDateValue) && string.Equals(@this.SourceHashShortValue, obj.SourceHashShortValue) && string.Equals(@this.SealDigestShortValue, obj.SealDigestShortValue);

  /// <summary>
  /// The same nine checks as EqualSheetSpecs, with the revision checked first.
  /// </summary>
  internal static bool EqualSheetSpecsReordered(DxfSheetSpec @this, DxfSheetSpec obj, Unit unitVar) => string.Equals(@this.RevisionValue, obj.RevisionValue) && string.Equals(@this.ScaleValue, obj.ScaleValue) && string.Equals(@this.ProjectValue, obj.ProjectValue) && string.Equals(@this.OwnerValue, obj.OwnerValue) && string.Equals(@this.DrawnByValue, obj.DrawnByValue) && string.Equals(@this.CheckedByValue, obj.CheckedByValue) && string.Equals(@this.ApprovedByValue, obj.ApprovedByValue) && string.Equals(@this.IssueDateValue, obj.IssueDateValue) && string.Equals(@this.SourceHashShortValue, obj.SourceHashShortValue) && string.Equals(@this.SealDigestShortValue, obj.SealDigestShortValue);

  /// <summary>
  /// Last stage of the viewport ordering: model centre X, model centre Y, then model view height. A
  /// NaN anywhere falls back to the F# generic comparer.
  /// </summary>
  internal static int CompareViewports(DxfViewportSpec @this, DxfViewportSpec obj, Unit unitVar)
  {
    var comp = LanguagePrimitives.GenericComparer;
    double centerX = @this.ModelCenterXValue;
    double centerX1 = obj.ModelCenterXValue;
    int centerXCmp;
    if (centerX < centerX1) {
      centerXCmp = -1;
    }
    else if (centerX > centerX1) {
      centerXCmp = 1;
    }
    else {
      centerXCmp = centerX == centerX1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, centerX, centerX1);
    }
    if (centerXCmp < 0) {
      return centerXCmp;
    }
    else if (centerXCmp > 0) {
      return centerXCmp;
    }
    else {
      double centerY = @this.ModelCenterYValue;
      double centerY1 = obj.ModelCenterYValue;
      int centerYCmp;
      if (centerY < centerY1) {
        centerYCmp = -1;
      }
      else if (centerY > centerY1) {
        centerYCmp = 1;
      }
      else {
        centerYCmp = centerY == centerY1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, centerY, centerY1);
      }
      if (centerYCmp < 0) {
        return centerYCmp;
      }
      else if (centerYCmp > 0) {
        return centerYCmp;
      }
      else {
        double viewHeight = @this.ModelViewHeightMmValue;
        double viewHeight1 = obj.ModelViewHeightMmValue;
        if (viewHeight < viewHeight1) {
          return -1;
        }
        else if (viewHeight > viewHeight1) {
          return 1;
        }
        else {
          return viewHeight == viewHeight1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, viewHeight, viewHeight1);
        }
      }
    }
  }

  /// <summary>
  /// Middle stage of the viewport chain. A positive n from the caller is returned as it stands.
  /// Otherwise paper width is compared, then paper height, then CompareViewports.
  /// </summary>
  internal static int CompareViewportsWithOrder(DxfViewportSpec @this, DxfViewportSpec obj, int n, Unit unitVar)
  {
    if (n > 0) {
      return n;
    }
    else {
      // Created only in the branch that goes on comparing, where a NaN may need it.
      var comp = LanguagePrimitives.GenericComparer;
      double width = @this.WidthPaperMmValue;
      double width1 = obj.WidthPaperMmValue;
      int widthCmp;
      if (width < width1) {
        widthCmp = -1;
      }
      else if (width > width1) {
        widthCmp = 1;
      }
      else {
        widthCmp = width == width1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, width, width1);
      }
      if (widthCmp < 0) {
        return widthCmp;
      }
      else if (widthCmp > 0) {
        return widthCmp;
      }
      else {
        double height = @this.HeightPaperMmValue;
        double height1 = obj.HeightPaperMmValue;
        int heightCmp;
        if (height < height1) {
          heightCmp = -1;
        }
        else if (height > height1) {
          heightCmp = 1;
        }
        else {
          heightCmp = height == height1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, height, height1);
        }
        if (heightCmp < 0) {
          return heightCmp;
        }
        else if (heightCmp > 0) {
          return heightCmp;
        }
        else {
          // Paper size is equal, so the model-space view fields decide.
          return CompareViewports(@this, obj, null);
        }
      }
    }
  }

  /// <summary>
  /// Same as CompareViewports, but a NaN goes to the supplied comparer.
  /// </summary>
  internal static int CompareViewportsWithComparer(IComparer comp, DxfViewportSpec @this, DxfViewportSpec objTemp, Unit unitVar)
  {
    double centerX = @this.ModelCenterXValue;
    double centerX1 = objTemp.ModelCenterXValue;
    int centerXCmp;
    if (centerX < centerX1) {
      centerXCmp = -1;
    }
    else if (centerX > centerX1) {
      centerXCmp = 1;
    }
    else {
      centerXCmp = centerX == centerX1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, centerX, centerX1);
    }
    if (centerXCmp < 0) {
      return centerXCmp;
    }
    else if (centerXCmp > 0) {
      return centerXCmp;
    }
    else {
      double centerY = @this.ModelCenterYValue;
      double centerY1 = objTemp.ModelCenterYValue;
      int centerYCmp;
      if (centerY < centerY1) {
        centerYCmp = -1;
      }
      else if (centerY > centerY1) {
        centerYCmp = 1;
      }
      else {
        centerYCmp = centerY == centerY1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, centerY, centerY1);
      }
      if (centerYCmp < 0) {
        return centerYCmp;
      }
      else if (centerYCmp > 0) {
        return centerYCmp;
      }
      else {
        double viewHeight = @this.ModelViewHeightMmValue;
        double viewHeight1 = objTemp.ModelViewHeightMmValue;
        if (viewHeight < viewHeight1) {
          return -1;
        }
        else if (viewHeight > viewHeight1) {
          return 1;
        }
        else {
          return viewHeight == viewHeight1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, viewHeight, viewHeight1);
        }
      }
    }
  }

  /// <summary>
  /// Same as CompareViewportsWithOrder, but it uses the supplied comparer throughout, including for
  /// the final CompareViewportsWithComparer call.
  /// </summary>
  internal static int CompareViewportsWithComparerOrder(IComparer comp, DxfViewportSpec @this, DxfViewportSpec objTemp, int n, Unit unitVar)
  {
    if (n > 0) {
      return n;
    }
    else {
      double width = @this.WidthPaperMmValue;
      double width1 = objTemp.WidthPaperMmValue;
      int widthCmp;
      if (width < width1) {
        widthCmp = -1;
      }
      else if (width > width1) {
        widthCmp = 1;
      }
      else {
        widthCmp = width == width1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, width, width1);
      }
      if (widthCmp < 0) {
        return widthCmp;
      }
      else if (widthCmp > 0) {
        return widthCmp;
      }
      else {
        double height = @this.HeightPaperMmValue;
        double height1 = objTemp.HeightPaperMmValue;
        int heightCmp;
        if (height < height1) {
          heightCmp = -1;
        }
        else if (height > height1) {
          heightCmp = 1;
        }
        else {
          heightCmp = height == height1 ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, height, height1);
        }
        if (heightCmp < 0) {
          return heightCmp;
        }
        else if (heightCmp > 0) {
          return heightCmp;
        }
        else {
          return CompareViewportsWithComparer(comp, @this, objTemp, null);
        }
      }
    }
  }

  /// <summary>
  /// Hashes the seven viewport doubles with the same combine step as HashSheetSpec, in this order:
  /// model view height first, paper centre X last.
  /// </summary>
  internal static int HashViewport(IEqualityComparer comp, DxfViewportSpec @this, Unit unitVar)
  {
    var hash = 0;
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.ModelViewHeightMmValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.ModelCenterYValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.ModelCenterXValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.HeightPaperMmValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.WidthPaperMmValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.CenterPaperYValue) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.CenterPaperXValue) + ((hash << 6) + (hash >> 2)));
    return hash;
  }

  /// <summary>
  /// Equality over paper height, model centre X and Y, and model view height.
  /// </summary>
  internal static bool EqualViewports(DxfViewportSpec @this, DxfViewportSpec obj, Unit unitVar)
  {
    double height = @this.HeightPaperMmValue;
    double height1 = obj.HeightPaperMmValue;
    // x != x is true only for NaN, so two NaN values count as equal here, unlike with ==. Paper
    // width and paper centre are not read by this method.
    if (height == height1 || height != height && height1 != height1) {
      var centerX = @this.ModelCenterXValue;
      var centerX1 = obj.ModelCenterXValue;
      if (centerX == centerX1 || centerX != centerX && centerX1 != centerX1) {
        var centerY = @this.ModelCenterYValue;
        var centerY1 = obj.ModelCenterYValue;
        if (centerY == centerY1 || centerY != centerY && centerY1 != centerY1) {
          var viewHeight = @this.ModelViewHeightMmValue;
          var viewHeight1 = obj.ModelViewHeightMmValue;
          if (viewHeight == viewHeight1) {
            return true;
          }
          else {
            return viewHeight != viewHeight && viewHeight1 != viewHeight1;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    else {
      return false;
    }
  }

  /// <summary>
  /// Builds one dimension extension line from (px,py) to (qx,qy). The end is pushed past q by exe
  /// along the direction (nx, ux) times side. The start is pulled away from p by the gap exo only
  /// when |offset| exceeds exo. For example, offset 10, exo 1, exe 2, side 1, nx 0, ux 1 gives (px,
  /// py+1) to (qx, qy+2).
  /// </summary>
  internal static DxfInternal.Entity MakeExtensionLine(double offset, double side, double ux, double nx, double exo, double exe, double px, double py, double qx, double qy)
  {
    var dx = 0.0;
    double dy;
    // When the dimension offset is smaller than the gap, the gap is dropped so the line does not
    // start past its end.
    if (Math.Abs(offset) > exo) {
      dx = nx * exo * side;
      dy = ux * exo * side;
    }
    else {
      dx = 0;
      dy = 0;
    }
    return DxfInternal.Entity.NewELine("0", px + dx, py + dy, qx + nx * exe * side, qy + ux * exe * side);
  }

  /// <summary>
  /// Builds a filled triangle (a SOLID entity) whose tip is at (tx,ty). The base is set back by asz
  /// along (dirX,dirY) and is widened by ±asz/6 along (nx, ux). For asz = 3 the base lies 3 back
  /// from the tip and is 1 wide.
  /// </summary>
  internal static DxfInternal.Entity MakeArrowhead(double ux, double nx, double asz, double tx, double ty, double dirX, double dirY)
  {
    double baseX = tx - dirX * asz;
    double baseY = ty - dirY * asz;
    return DxfInternal.Entity.NewESolid("0", new Tuple<double, double>(tx, ty), new Tuple<double, double>(baseX + nx * asz / 6, baseY + ux * asz / 6), new Tuple<double, double>(baseX - nx * asz / 6, baseY - ux * asz / 6));
  }

  /// <summary>
  /// Scales the local point (lx,ly) by scale, rotates it by rad counter-clockwise, then moves it to
  /// (x,y). Note that y comes before x in the parameter list. Example: lx=1, ly=0, rad=π/2, scale
  /// 2, x=10, y=5 gives (10, 7).
  /// </summary>
  internal static Tuple<double, double> RotatePoint(double y, double x, double scale, double rad, double lx, double ly) => new Tuple<double, double>(x + scale * (lx * Math.Cos(rad) - ly * Math.Sin(rad)), y + scale * (lx * Math.Sin(rad) + ly * Math.Cos(rad)));

  /// <summary>
  /// Adds a closed four-corner polyline starting at (rx,ry) and running counter-clockwise when rw
  /// and rh are positive.
  /// </summary>
  internal static void AddFrameRectangle(List<DxfInternal.Entity> @out, string lay, double rx, double ry, double rw, double rh) => @out.Add(DxfInternal.Entity.NewEPolyline(lay, FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(rx, ry), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(rx + rw, ry), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(rx + rw, ry + rh), FSharpList<Tuple<double, double>>.Cons(new Tuple<double, double>(rx, ry + rh), FSharpList<Tuple<double, double>>.Empty)))), true));

  /// <summary>
  /// Adds a vertical divider that spans exactly one title-block row, at a fraction of the block
  /// width. Example: x0=0, y0=0, tbW=180, fraction 0.5, rH=7, row 2 draws x=90 from y=14 to y=21.
  /// </summary>
  internal static void AddTitleBlockRow(List<DxfInternal.Entity> @out, double rH, double tbW, double x0, double y0, double fraction, int row)
  {
    // x and x1 are computed the same way, so the line is always vertical.
    double x = x0 + tbW * fraction;
    double y = y0 + rH * row;
    double x1 = x0 + tbW * fraction;
    double y1 = y0 + rH * (row + 1);
    @out.Add(DxfInternal.Entity.NewELine("FRAME_ISO7200", x, y, x1, y1));
  }

  /// <summary>
  /// Returns a text height and string that fit availW, using Iso5457Sheet.estimateTextWidthMm. It
  /// tries, in order: the text unchanged, the text shrunk, and the text at the smallest height,
  /// shortened with an ellipsis.
  /// </summary>
  internal static Tuple<double, string> FitTextToWidth(double availW, double reqH, string rawVal)
  {
    var text = DxfInternal.textValue(rawVal);
    // Empty text, or a cell 2 mm wide or less, keeps the requested height with no fitting.
    if (text.Length == 0 || availW <= 2) {
      return new Tuple<double, string>(reqH, text);
    }
    else {
      double width = Iso5457Sheet.estimateTextWidthMm(reqH, text);
      if (width <= availW) {
        return new Tuple<double, string>(reqH, text);
      }
      else {
        // The floor is 62% of the requested height but never under 1.45. Example: reqH 2.5, availW
        // 30 and an estimated width of 40 give a scaled height of 1.875 against a floor of 1.55,
        // so 1.875 is used. An estimated width of 60 would give 1.25, which is below the floor, so
        // the text is cut instead.
        double minHeight = Math.Max(1.45, reqH * 0.62);
        double scaledHeight = reqH * (availW / width);
        if (scaledHeight >= minHeight) {
          return new Tuple<double, string>(scaledHeight, text);
        }
        else {
          string truncated = text;
          // Removes one character at a time until the text plus "…" fits at the minimum height. It
          // stops at one character, so a very narrow cell can still get text wider than availW.
          while (truncated.Length > 1 && Iso5457Sheet.estimateTextWidthMm(minHeight, truncated + "…") > availW) {
            truncated = truncated.Substring(0, truncated.Length - 1);
          }
          return new Tuple<double, string>(minHeight, truncated + "…");
        }
      }
    }
  }

  /// <summary>
  /// Writes one title-block cell on TITLE_TEXT: a small caption near the top of the row and the
  /// value near the bottom. Both are fitted to the same inner width.
  /// </summary>
  internal static void AddTitleBlockCell(List<DxfInternal.Entity> @out, double rH, double hScale, double tbW, double x0, double y0, double fStart, double fEnd, int row, string caption, string value, double valueHeight)
  {
    double textX = x0 + tbW * fStart + 1.5;
    double rowY = y0 + rH * row;
    // 1.5 mm of margin on each side, with at least 4 mm kept. Example: tbW 180, fStart 0.5, fEnd
    // 0.75 gives 45 − 3 = 42.
    double cellWidth = Math.Max(4.0, tbW * (fEnd - fStart) - 3.0);
    var res = FitTextToWidth(cellWidth, 1.6 * hScale, caption);
    double captionHeight = res.Item1;
    string captionText = res.Item2;
    // The caption baseline is 77% of the way up the row and the value baseline 18%, so the two
    // lines sit in one row without overlapping.
    double captionY = rowY + rH * 0.77;
    @out.Add(DxfInternal.Entity.NewEText("TITLE_TEXT", textX, captionY, captionHeight, 0, DxfInternal.textValue(captionText), 0, 0));
    var res1 = FitTextToWidth(cellWidth, valueHeight * hScale, value);
    double fittedValueHeight = res1.Item1;
    string valueText = res1.Item2;
    double valueY = rowY + rH * 0.18;
    @out.Add(DxfInternal.Entity.NewEText("TITLE_TEXT", textX, valueY, fittedValueHeight, 0, DxfInternal.textValue(valueText), 0, 0));
  }

  /// <summary>
  /// A null value becomes an empty string. The text is trimmed, then cut to its first 12
  /// characters.
  /// </summary>
  internal static string TruncateTitle(string value)
  {
    var text = (value == null ? "" : value).Trim();
    return text.Length <= 12 ? text : text.Substring(0, 12);
  }

  /// <summary>
  /// Writes a STYLE table record with a fixed set of values, the given name and the given font
  /// file. When family is Some, it adds ACAD extended data carrying the family name. The return
  /// value is whatever DxfInternal.recordBegin gave back.
  /// </summary>
  internal static string RecordTextStyle(DxfInternal.Writer w, string styleTable, string name, string font, FSharpOption<string> family)
  {
    // Must come first: it opens the record, so every tag that follows belongs to this style.
    string result = DxfInternal.recordBegin(w, "STYLE", 5, styleTable, "AcDbTextStyleTableRecord");
    w.Tag(2, name);
    var code = 0;
    w.Tag(70, code.ToString(DxfInternal.invariant));
    w.Tag(40, DxfInternal.fmt(0));
    w.Tag(41, DxfInternal.fmt(1));
    w.Tag(50, DxfInternal.fmt(0));
    code = 0;
    w.Tag(71, code.ToString(DxfInternal.invariant));
    w.Tag(42, DxfInternal.fmt(2.5));
    w.Tag(3, font);
    w.Tag(4, "");
    // F# represents None as null, so a null family means no extended data is written.
    if (family == null)
    {
      return result;
    }
    else
    {
      var value = family.Value;
      w.Tag(1001, "ACAD");
      w.Tag(1000, value);
      code = 34;
      w.Tag(1071, code.ToString(DxfInternal.invariant));
      return result;
    }
  }

  /// <summary>
  /// Returns the handle (Item2) of the first pair whose name matches exactly, case-sensitive.
  /// List.find throws KeyNotFoundException when no name matches, so every paper-space block looked
  /// up must already be in blockRecords.
  /// </summary>
  internal static string FindBlockRecordHandle(FSharpList<Tuple<string, string>> blockRecords, string name) => ListModule.Find<Tuple<string, string>>(new BlockNameMatcher(name), blockRecords).Item2;

  internal static string PaperSpaceName(int idx)
  {
    // Index 0 maps to "*Paper_Space" and index n to "*Paper_Space" followed by n−1. So 1 gives
    // "*Paper_Space0" and 2 gives "*Paper_Space1". This matches the block names the layout writers
    // search for.
    return idx == 0 ? "*Paper_Space" : PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("*Paper_Space%d")).Invoke(idx - 1);
  }

  /// <summary>
  /// Writes one VIEWPORT entity owned by the given paper-space block record. It takes a new handle
  /// from the writer and writes its tags in a fixed order. Only position, size, id, model-space
  /// centre and view height vary between calls.
  /// </summary>
  internal static void WriteViewport(DxfInternal.Writer w, string ownerPaperBlock, int vpId, double cx, double cy, double pw, double ph, double mcx, double mcy, double mvh)
  {
    w.Tag(0, "VIEWPORT");
    w.Tag(5, w.NextHandle());
    w.Tag(330, ownerPaperBlock);
    w.Tag(100, "AcDbEntity");
    var code = 1;
    // Group 67 = 1 marks the entity as being in paper space.
    w.Tag(67, code.ToString(DxfInternal.invariant));
    w.Tag(8, "0");
    w.Tag(100, "AcDbViewport");
    // (cx,cy) is the centre on paper. pw and ph, written next, are its width and height there.
    w.Point(10, cx, cy);
    w.Tag(40, DxfInternal.fmt(pw));
    w.Tag(41, DxfInternal.fmt(ph));
    code = 1;
    w.Tag(68, code.ToString(DxfInternal.invariant));
    // The viewport id. PaperViewportWriter gives 1 to the viewport covering the whole sheet and 2
    // upward to the others.
    w.Tag(69, vpId.ToString(DxfInternal.invariant));
    w.Tag(12, DxfInternal.fmt(mcx));
    w.Tag(22, DxfInternal.fmt(mcy));
    w.Tag(13, DxfInternal.fmt(0));
    w.Tag(23, DxfInternal.fmt(0));
    w.Tag(14, DxfInternal.fmt(10));
    w.Tag(24, DxfInternal.fmt(10));
    w.Tag(15, DxfInternal.fmt(10));
    w.Tag(25, DxfInternal.fmt(10));
    w.Tag(16, DxfInternal.fmt(0));
    w.Tag(26, DxfInternal.fmt(0));
    w.Tag(36, DxfInternal.fmt(1));
    w.Tag(17, DxfInternal.fmt(0));
    w.Tag(27, DxfInternal.fmt(0));
    w.Tag(37, DxfInternal.fmt(0));
    w.Tag(42, DxfInternal.fmt(50));
    w.Tag(43, DxfInternal.fmt(0));
    w.Tag(44, DxfInternal.fmt(0));
    // Model-space view height. Together with ph this sets the viewport's scale.
    w.Tag(45, DxfInternal.fmt(mvh));
    w.Tag(50, DxfInternal.fmt(0));
    w.Tag(51, DxfInternal.fmt(0));
    code = 1000;
    w.Tag(72, code.ToString(DxfInternal.invariant));
    code = 32864;
    w.Tag(90, code.ToString(DxfInternal.invariant));
    code = 0;
    w.Tag(281, code.ToString(DxfInternal.invariant));
    code = 1;
    w.Tag(71, code.ToString(DxfInternal.invariant));
    code = 0;
    w.Tag(74, code.ToString(DxfInternal.invariant));
    w.Point(110, 0, 0);
    w.Tag(111, DxfInternal.fmt(1));
    w.Tag(121, DxfInternal.fmt(0));
    w.Tag(131, DxfInternal.fmt(0));
    w.Tag(112, DxfInternal.fmt(0));
    w.Tag(122, DxfInternal.fmt(1));
    w.Tag(132, DxfInternal.fmt(0));
    code = 0;
    w.Tag(79, code.ToString(DxfInternal.invariant));
    w.Tag(146, DxfInternal.fmt(0));
  }

  /// <summary>
  /// Writes the ACAD_REACTORS group naming owner, then a 330 owner pointer to the same handle.
  /// These must come before the first subclass marker of the object.
  /// </summary>
  internal static void WriteReactors(DxfInternal.Writer w, string owner)
  {
    w.Tag(102, "{ACAD_REACTORS");
    w.Tag(330, owner);
    w.Tag(102, "}");
    w.Tag(330, owner);
  }

  /// <summary>
  /// Writes one LAYOUT object: its plot settings, then its layout data. It is tied to its layout
  /// dictionary by reactors and to its block record by the final 330 tag.
  /// </summary>
  internal static void WriteLayout(DxfInternal.Writer w, string hLayoutDict, string hLay, string layName, int tabOrder, double pw, double ph, string hBlkRec)
  {
    w.Tag(0, "LAYOUT");
    w.Tag(5, hLay);
    WriteReactors(w, hLayoutDict);
    w.Tag(100, "AcDbPlotSettings");
    w.Tag(1, "");
    w.Tag(2, "none_device");
    // Paper name is chosen by width alone: 700 or more gives A1, 350 or more gives A3, anything
    // else A4. Example: pw 841 gives A1, pw 420 gives A3, pw 297 gives A4.
    w.Tag(4, pw >= 700 ? "ISO_A1_(841.00_x_594.00_MM)" : (pw >= 350 ? "ISO_A3_(420.00_x_297.00_MM)" : "ISO_A4_(297.00_x_210.00_MM)"));
    w.Tag(6, "");
    // 5 mm margins on each of the four sides.
    w.Tag(40, DxfInternal.fmt(5));
    w.Tag(41, DxfInternal.fmt(5));
    w.Tag(42, DxfInternal.fmt(5));
    w.Tag(43, DxfInternal.fmt(5));
    w.Tag(44, DxfInternal.fmt(pw));
    w.Tag(45, DxfInternal.fmt(ph));
    w.Tag(46, DxfInternal.fmt(0));
    w.Tag(47, DxfInternal.fmt(0));
    w.Tag(48, DxfInternal.fmt(0));
    w.Tag(49, DxfInternal.fmt(0));
    w.Tag(140, DxfInternal.fmt(pw));
    w.Tag(141, DxfInternal.fmt(ph));
    w.Tag(142, DxfInternal.fmt(1));
    w.Tag(143, DxfInternal.fmt(1));
    var code = 688;
    w.Tag(70, code.ToString(DxfInternal.invariant));
    code = 1;
    w.Tag(72, code.ToString(DxfInternal.invariant));
    code = 0;
    w.Tag(73, code.ToString(DxfInternal.invariant));
    code = 5;
    w.Tag(74, code.ToString(DxfInternal.invariant));
    w.Tag(7, "");
    code = 16;
    w.Tag(75, code.ToString(DxfInternal.invariant));
    w.Tag(147, DxfInternal.fmt(1));
    w.Tag(148, DxfInternal.fmt(0));
    w.Tag(149, DxfInternal.fmt(0));
    w.Tag(100, "AcDbLayout");
    w.Tag(1, layName);
    code = 1;
    w.Tag(70, code.ToString(DxfInternal.invariant));
    // The tab order comes from the caller, so each layout needs its own value to appear in a set
    // position.
    w.Tag(71, tabOrder.ToString(DxfInternal.invariant));
    w.Tag(10, DxfInternal.fmt(0));
    w.Tag(20, DxfInternal.fmt(0));
    w.Tag(11, DxfInternal.fmt(pw));
    w.Tag(21, DxfInternal.fmt(ph));
    w.Point(12, 0, 0);
    w.Point(14, 0, 0);
    w.Point(15, pw, ph);
    w.Tag(146, DxfInternal.fmt(0));
    w.Point(13, 0, 0);
    w.Tag(16, DxfInternal.fmt(1));
    w.Tag(26, DxfInternal.fmt(0));
    w.Tag(36, DxfInternal.fmt(0));
    w.Tag(17, DxfInternal.fmt(0));
    w.Tag(27, DxfInternal.fmt(1));
    w.Tag(37, DxfInternal.fmt(0));
    code = 0;
    w.Tag(76, code.ToString(DxfInternal.invariant));
    // Links the layout to its paper-space block record. hBlkRec must be that record's handle.
    w.Tag(330, hBlkRec);
  }

  /// <summary>
  /// F# function object that turns a pair (a, b) into the two-item list [a; b]. It holds no state,
  /// so the single Instance can be shared.
  /// </summary>
  [Serializable]
  internal sealed class TuplePairToList : FSharpFunc<Tuple<double, double>, FSharpList<double>>
  {
    internal TuplePairToList()
    {
    }

    public override FSharpList<double> Invoke(Tuple<double, double> tupledArg)
    {
      double item1 = tupledArg.Item1;
      double item2 = tupledArg.Item2;
      return FSharpList<double>.Cons(item1, FSharpList<double>.Cons(item2, FSharpList<double>.Empty));
    }

    internal static readonly TuplePairToList Instance = new TuplePairToList();
  }

  /// <summary>
  /// Two-argument F# closure that builds attribute data for a symbol insert. It holds the insert
  /// point, scale, rotation in both degrees and radians, and the symbol. The radians value places
  /// the text; the degrees value is stored on the attribute.
  /// </summary>
  [Serializable]
  internal sealed class SymbolAttribBuilder : OptimizedClosures.FSharpFunc<int, Tuple<string, string>, DxfInternal.AttribData>
  {
    public double x;

    public double y;

    public double scale;

    public double rotationDeg;

    public DxfInternal.Symbol symbol;

    public double rad;

    internal SymbolAttribBuilder(double x, double y, double scale, double rotationDeg, DxfInternal.Symbol symbol, double rad)
    {
      this.x = x;
      this.y = y;
      this.scale = scale;
      this.rotationDeg = rotationDeg;
      this.symbol = symbol;
      this.rad = rad;
    }

    public override DxfInternal.AttribData Invoke(int index, Tuple<string, string> tupledArg)
    {
      string item1 = tupledArg.Item1;
      string item2 = tupledArg.Item2;
      // The tag is checked first, so an invalid tag fails with the given error code before any
      // geometry is built.
      DxfInternal.validateName("EXPORT-E422_DXF_INVALID_ATTRIBUTE_TAG", "attribute tag", item1);
      var localX = 0.0;
      var localY = 0.0;
      var height = 0.0;
      var flags = 0;
      int anchorIndex;
      // Attributes with a matching anchor take its position, its Angle value as text height, its
      // flags and its index. Any attributes beyond the anchors are stacked below Depth in 2.6
      // steps. For a symbol with two anchors, index 2 goes at Depth and index 3 at Depth − 2.6.
      if (index < symbol.Points.Length)
      {
        DxfInternal.Anchor anchor = symbol.Points[index];
        localX = anchor.PosX;
        localY = anchor.PosY;
        height = anchor.Angle;
        flags = anchor.Flags;
        anchorIndex = anchor.Index;
      }
      else
      {
        localX = 0;
        localY = symbol.Depth - 2.6 * (index - symbol.Points.Length);
        height = 1.6;
        flags = 1;
        anchorIndex = 0;
      }
      // Puts the local anchor point into drawing coordinates, using the same scale and rotation as
      // the symbol itself. The arguments are given y first, to match RotatePoint's parameter
      // order.
      Tuple<double, double> tuple = DxfWriterHelpers.RotatePoint(y, x, scale, rad, localX, localY);
      var py = tuple.Item2;
      var px = tuple.Item1;
      // Text height is multiplied by the insert scale, so attributes grow and shrink with the
      // symbol.
      return new DxfInternal.AttribData(item1, DxfInternal.textValue(item2), px, py, height * scale, rotationDeg, flags, anchorIndex);
    }
  }

  /// <summary>
  /// F# function object that passes each int straight to InnerFunc and returns its result.
  /// </summary>
  [Serializable]
  internal sealed class IndexedStringFunc : FSharpFunc<int, string>
  {
    public FSharpFunc<int, string> InnerFunc;

    internal IndexedStringFunc(FSharpFunc<int, string> innerFunc) => this.InnerFunc = innerFunc;

    public override string Invoke(int arg20) => InnerFunc.Invoke(arg20);
  }

  /// <summary>
  /// F# curried function: it calls OuterFunc with the first int and wraps the returned function in
  /// IndexedStringFunc.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringFactory : FSharpFunc<int, FSharpFunc<int, string>>
  {
    public FSharpFunc<int, FSharpFunc<int, string>> OuterFunc;

    internal CurriedStringFactory(FSharpFunc<int, FSharpFunc<int, string>> outerFunc) => this.OuterFunc = outerFunc;

    public override FSharpFunc<int, string> Invoke(int arg10)
    {
      FSharpFunc<int, string> func = OuterFunc.Invoke(arg10);
      return new IndexedStringFunc(func);
    }
  }

  /// <summary>
  /// F# function object that returns a symbol's Key. It holds no state, so the single Instance can
  /// be shared.
  /// </summary>
  [Serializable]
  internal sealed class SymbolNameSelector : FSharpFunc<DxfInternal.Symbol, string>
  {
    internal SymbolNameSelector(){}
    public override string Invoke(DxfInternal.Symbol symbol) => symbol.Key;

    internal static readonly SymbolNameSelector Instance = new SymbolNameSelector();
  }

  /// <summary>
  /// Predicate for FindBlockRecordHandle: true when a pair's name equals the captured name exactly,
  /// case-sensitive and ordinal.
  /// </summary>
  [Serializable]
  internal sealed class BlockNameMatcher : FSharpFunc<Tuple<string, string>, bool>
  {
    public string name;
    internal BlockNameMatcher(string name)
    {
      this.name = name;
    }

    public override bool Invoke(Tuple<string, string> tupledArg)
    {
      string item1 = tupledArg.Item1;

      return string.Equals(item1, name);
    }
  }

  /// <summary>
  /// Per-layout callback that writes the paper-space block for layout idx. The block holds the
  /// sheet frame and title block, or no entities at all. Its fields must be set before Invoke runs,
  /// and totalPs should be the number of layouts.
  /// </summary>
  [Serializable]
  internal sealed class PaperLayoutEntityWriter : OptimizedClosures.FSharpFunc<int, Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>, Unit>
  {
    public DxfDocument @this;

    public DxfInternal.Writer w;

    public FSharpList<Tuple<string, string>> blockRecords;

    public int totalPs;

    public override Unit Invoke(int idx, Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>> tupledArg)
    {
      DxfPaperLayoutSpec layout = tupledArg.Item1;
      string blockName = DxfWriterHelpers.PaperSpaceName(idx);
      FSharpList<DxfInternal.Entity> frameEntities;
      // A negative title-block height means no frame at all: the block is written with no
      // entities.
      if (layout.TitleBlockHeightMmValue < 0) {
        frameEntities = FSharpList<DxfInternal.Entity>.Empty;
      }
      else {
        DxfDocument document = @this;
        double x0 = 0;
        double y0 = 0;
        int sheetIndex = idx;
        int sheetCount = totalPs;
        DxfSheetSpec sheet = layout.SheetValue;
        // Zero selects the 56 mm default and any positive value is used as given. Example: 0 gives
        // 56 and 40 gives 40.
        double titleBlockHeight = layout.TitleBlockHeightMmValue > 0 ? layout.TitleBlockHeightMmValue : 56;
        frameEntities = document.BuildSheetFrameEntities(x0, y0, sheetIndex, sheetCount, sheet, titleBlockHeight, layout.UnitLabelValue);
      }

      FSharpList<DxfInternal.Entity> items = frameEntities;
      // The block record handle is looked up by the same name PaperSpaceName produced, so the
      // block and its record stay linked.
      DxfInternal.writeBlock(w, DxfWriterHelpers.FindBlockRecordHandle(blockRecords, blockName), blockName, 0, true, items);

      return null;
    }
  }

  /// <summary>
  /// Per-layout callback that writes the VIEWPORT entities of layout idx into the paper-space block
  /// found by name.
  /// </summary>
  [Serializable]
  internal sealed class PaperViewportWriter : OptimizedClosures.FSharpFunc<int, Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>, Unit>
  {
    public DxfInternal.Writer w;

    public FSharpList<Tuple<string, string>> blockRecords;

    internal PaperViewportWriter(DxfInternal.Writer w, FSharpList<Tuple<string, string>> blockRecords)
    {
      this.w = w;
      this.blockRecords = blockRecords;
    }

    public override Unit Invoke(int idx, Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>> tupledArg)
    {
      DxfPaperLayoutSpec layout = tupledArg.Item1;
      string paperBlock = DxfWriterHelpers.FindBlockRecordHandle(blockRecords, DxfWriterHelpers.PaperSpaceName(idx));
      double width = layout.SheetValue.WidthMmValue;
      double height = layout.SheetValue.HeightMmValue;
      // The first viewport (id 1) covers the whole sheet. Its centre is at half the width and
      // height, and its model view height equals the sheet height. Example: a 420 × 297 sheet
      // gives centre (210, 148.5).
      DxfWriterHelpers.WriteViewport(w, paperBlock, 1, width / 2, height / 2, width, height, width / 2, height / 2, height);
      FSharpList<DxfViewportSpec> viewports = layout.ViewportsValue;
      var offset = 0;
      FSharpList<DxfViewportSpec> current = viewports;
      FSharpList<DxfViewportSpec> tail = current.TailOrNull;
      // Walks the F# list by hand. TailOrNull is null only on the empty list, so the body runs
      // once for each real element.
      while (tail != null)
      {
        DxfViewportSpec viewport = current.HeadOrDefault;
        int position = offset;
        // User viewports are numbered from 2 in list order. With two viewports they get ids 2 and
        // 3.
        DxfWriterHelpers.WriteViewport(w, paperBlock, 2 + position, viewport.CenterPaperXValue, viewport.CenterPaperYValue, viewport.WidthPaperMmValue, viewport.HeightPaperMmValue, viewport.ModelCenterXValue, viewport.ModelCenterYValue, viewport.ModelViewHeightMmValue);
        offset = offset + 1;
        current = tail;
        tail = current.TailOrNull;
      }

      return null;
    }
  }

  /// <summary>
  /// Holds a layer so other layers can be matched against it by name.
  /// </summary>
  [Serializable]
  internal sealed class LayerNameMatcher
  {
    public DxfLayer layer;

    public LayerNameMatcher(DxfLayer layer) => this.layer = layer;

    /// <summary>
    /// Names match ordinally and ignore case, so "Dimension" matches "DIMENSION". BlockNameMatcher,
    /// by contrast, is case-sensitive.
    /// </summary>
    internal bool Invoke(DxfLayer existing) => string.Equals(existing.layerName, layer.layerName, StringComparison.OrdinalIgnoreCase);
  }
}
