/*
 * Defines ordering, equality and hashing over the fields of two title-block record types, plus
 * helpers for trimming text, escaping XML, drawing one table row on an SVG sheet, and small F#
 * function wrappers. Each ordering is a lexicographic chain: a method compares a run of fields
 * with ordinal string comparison, returns the first non-zero result, and passes ties to the next
 * method in the chain. The captions chain runs AtoE, BtoF, GtoK, KtoO; the title-spec chain runs
 * Core, Middle, Head, Tail. Each chain has a twin taking a second object or an external comparer
 * and visiting the same fields in the same order. The hash methods fold every field into one
 * accumulator.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AddressParsing{
  /// <summary>
  /// Static, stateless helpers. The chained methods call one another by name, so moving a field
  /// from one method to another changes the sort order and equality. Tie-break order, not field
  /// order in the type, decides which field wins.
  /// </summary>
  internal static class SheetUtilities{
    /// <summary>
    /// Last link of the captions ordering. It runs only after every earlier field has tied. It
    /// returns the raw ordinal difference, not a value clamped to -1, 0 or 1, so callers must test
    /// only the sign. With string.CompareOrdinal a null string sorts before any non-null string,
    /// and two nulls tie.
    /// </summary>
    internal static int CompareCaptionsKtoO(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      // Ordinal comparison orders by UTF-16 code unit, ignoring culture. For example "A" (65)
      // sorts before "a" (97), so the result is negative.
      tmp = string.CompareOrdinal(@this.scaleLabelValue, obj.scaleLabelValue);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.unitLabelValue, obj.unitLabelValue);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.semanticSourceLabelValue, obj.semanticSourceLabelValue);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.normativeCitationValue, obj.normativeCitationValue);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              // The final field decides the outcome outright. Zero here means every compared field
              // was equal.
              return string.CompareOrdinal(@this.defaultDocumentTypeValue, obj.defaultDocumentTypeValue);
            }
          }
        }
      }
    }
    /// <summary>
    /// Middle link of the captions ordering, covering the signatory and date labels before handing
    /// off to KtoO. The n parameter carries the previous comparison result. The only caller shown
    /// passes a value that is already known to be zero, so execution falls through to the field
    /// comparisons.
    /// </summary>
    internal static int CompareCaptionsGtoK(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, int n, Microsoft.FSharp.Core.Unit unitVar){
      // A positive carried result ends the comparison. A negative one would be treated like a tie
      // and compared further, so only pass zero or the sign of an earlier tie.
      if(n > 0){
        return n;
      }else{
        int tmp;
        tmp = string.CompareOrdinal(@this.drawnByLabelValue, obj.drawnByLabelValue);
        if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
          var n_1 = string.CompareOrdinal(@this.checkedByLabelValue, obj.checkedByLabelValue);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.approvedByLabelValue, obj.approvedByLabelValue);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.issueDateLabelValue, obj.issueDateLabelValue);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                // Every label from drawn-by to issue-date tied, so ordering falls to the scale,
                // unit, source, citation and default-type fields.
                return SheetUtilities.CompareCaptionsKtoO(@this,obj,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Second link of the captions ordering, covering the document-type, drawing-number, revision,
    /// sheet and language-field labels, in that order.
    /// </summary>
    internal static int CompareCaptionsBtoF(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      tmp = string.CompareOrdinal(@this.documentTypeLabelValue, obj.documentTypeLabelValue);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.drawingNoLabelValue, obj.drawingNoLabelValue);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.revisionLabelValue, obj.revisionLabelValue);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.sheetLabelValue, obj.sheetLabelValue);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.languageFieldLabelValue, obj.languageFieldLabelValue);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                // n_3 is zero on this path, because the non-zero cases returned above, so GtoK
                // always evaluates its fields when reached from here.
                return SheetUtilities.CompareCaptionsGtoK(@this,obj,n_3,null);
              }
            }
          }
        }
      }
    }
    internal static int CompareCaptionsAtoE(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, Microsoft.FSharp.Core.Unit unitVar){
      // Null handling lives only here. The later links read obj's fields directly and assume this
      // check has already passed.
      if(obj != null){
        int tmp;
        tmp = string.CompareOrdinal(@this.languageCodeValue, obj.languageCodeValue);
        if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
          var n = string.CompareOrdinal(@this.ownerLabelValue, obj.ownerLabelValue);
          if(n < 0){return n;}else if(n > 0){return n;}else{
            var n_1 = string.CompareOrdinal(@this.projectLabelValue, obj.projectLabelValue);
            if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
              var n_2 = string.CompareOrdinal(@this.titleLabelValue, obj.titleLabelValue);
              if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
                // The first four fields tied, so the document-type group decides next.
                return SheetUtilities.CompareCaptionsBtoF(@this,obj,null);
              }
            }
          }
        }
      }return 1;
    }
    /// <summary>
    /// Same field order and result as KtoO, for the overload path that works on the already-cast
    /// objTemp. Keep the two in step, or the two entry points would order the same pair
    /// differently.
    /// </summary>
    internal static int CompareCaptionsKtoODirect(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions objTemp, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      tmp = string.CompareOrdinal(@this.scaleLabelValue, objTemp.scaleLabelValue);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.unitLabelValue, objTemp.unitLabelValue);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.semanticSourceLabelValue, objTemp.semanticSourceLabelValue);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.normativeCitationValue, objTemp.normativeCitationValue);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              return string.CompareOrdinal(@this.defaultDocumentTypeValue, objTemp.defaultDocumentTypeValue);
            }
          }
        }
      }
    }
    /// <summary>
    /// Twin of GtoK for the object-typed entry path. Its name differs but it covers the same
    /// drawn-by to issue-date labels and then defers to KtoODirect.
    /// </summary>
    internal static int CompareCaptionsGtoJDirect(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions objTemp, int n, Microsoft.FSharp.Core.Unit unitVar){
      if(n > 0){
        return n;
      }else{
        int tmp;
        tmp = string.CompareOrdinal(@this.drawnByLabelValue, objTemp.drawnByLabelValue);
        if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
          var n_1 = string.CompareOrdinal(@this.checkedByLabelValue, objTemp.checkedByLabelValue);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.approvedByLabelValue, objTemp.approvedByLabelValue);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.issueDateLabelValue, objTemp.issueDateLabelValue);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                return SheetUtilities.CompareCaptionsKtoODirect(@this,objTemp,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Twin of BtoF on objTemp, passing its tie (zero) into GtoJDirect.
    /// </summary>
    internal static int CompareCaptionsBtoFDirect(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions objTemp, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      tmp = string.CompareOrdinal(@this.documentTypeLabelValue, objTemp.documentTypeLabelValue);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.drawingNoLabelValue, objTemp.drawingNoLabelValue);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.revisionLabelValue, objTemp.revisionLabelValue);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.sheetLabelValue, objTemp.sheetLabelValue);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.languageFieldLabelValue, objTemp.languageFieldLabelValue);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                return SheetUtilities.CompareCaptionsGtoJDirect(@this,objTemp,n_3,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Entry point for comparing against an untyped object. The null test uses obj, while all field
    /// reads use objTemp, so the caller must pass the same instance as both. Casting obj to the
    /// captions type throws InvalidCastException when obj is some other non-null type. A null obj
    /// returns 1.
    /// </summary>
    internal static int CompareCaptionsAtoEDirect(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, object obj, Melronor.Export.Abstractions.Iso7200LocalizedCaptions objTemp, Microsoft.FSharp.Core.Unit unitVar){
      // The cast of a null reference succeeds and yields null, so this branch alone separates null
      // from a real instance.
      if((Melronor.Export.Abstractions.Iso7200LocalizedCaptions)obj != null){
        int tmp;
        tmp = string.CompareOrdinal(@this.languageCodeValue, objTemp.languageCodeValue);
        if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
          var n = string.CompareOrdinal(@this.ownerLabelValue, objTemp.ownerLabelValue);
          if(n < 0){return n;}else if(n > 0){return n;}else{
            var n_1 = string.CompareOrdinal(@this.projectLabelValue, objTemp.projectLabelValue);
            if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
              var n_2 = string.CompareOrdinal(@this.titleLabelValue, objTemp.titleLabelValue);
              if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
                // Ties on language code, owner, project and title pass on to the second group,
                // exactly as in the non-Direct chain.
                return SheetUtilities.CompareCaptionsBtoFDirect(@this,objTemp,null);
              }
            }
          }
        }
      }return 1;
    }
    /// <summary>
    /// Folds all nineteen caption strings into one int. The fields go in reverse of the comparison
    /// order, ending with languageCodeValue. A null field contributes 0, so null and a string whose
    /// hash is 0 mix in the same way. The accumulator relies on int wraparound when sums overflow.
    /// Hashes come from string.GetHashCode, so the result should not be stored or compared across
    /// processes.
    /// </summary>
    internal static int GetCaptionsHashCode(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Microsoft.FSharp.Core.Unit unitVar){
      int tmp = 0;
      // Fixed constant added at every step so that each field shifts the accumulator even when its
      // own hash is 0.
      var arg00 = -1640531527;
      var arg10 = @this.defaultDocumentTypeValue;
      int arg10_1;
      // Null-safe hash: a missing label hashes to 0 instead of throwing.
      if(arg10 == null){arg10_1 = 0;}else{arg10_1 = arg10.GetHashCode();}
      // Mixing step: tmp = C + h + (tmp << 6) + (tmp >> 2). Starting from tmp = 0, the first field
      // gives tmp = C + h. Each later step spreads the earlier bits left by 6 and right by 2
      // before adding. The right shift on int is arithmetic, so a negative tmp keeps its sign bit.
      tmp = (arg00 + (arg10_1 + ((tmp << 6) + (tmp >> 2))));
      var arg00_1 = -1640531527;
      var arg10_2 = @this.normativeCitationValue;
      int arg10_3;
      if(arg10_2 == null){arg10_3 = 0;}else{arg10_3 = arg10_2.GetHashCode();}
      tmp = (arg00_1 + (arg10_3 + ((tmp << 6) + (tmp >> 2))));
      var arg00_2 = -1640531527;
      var arg10_4 = @this.semanticSourceLabelValue;
      int arg10_5;
      if(arg10_4 == null){arg10_5 = 0;}else{arg10_5 = arg10_4.GetHashCode();}
      tmp = (arg00_2 + (arg10_5 + ((tmp << 6) + (tmp >> 2))));
      var arg00_3 = -1640531527;
      var arg10_6 = @this.unitLabelValue;
      int arg10_7;
      if(arg10_6 == null){arg10_7 = 0;}else{arg10_7 = arg10_6.GetHashCode();}
      tmp = (arg00_3 + (arg10_7 + ((tmp << 6) + (tmp >> 2))));
      var arg00_4 = -1640531527;
      var arg10_8 = @this.scaleLabelValue;
      int arg10_9;
      if(arg10_8 == null){arg10_9 = 0;}else{arg10_9 = arg10_8.GetHashCode();}
      tmp = (arg00_4 + (arg10_9 + ((tmp << 6) + (tmp >> 2))));
      var arg00_5 = -1640531527;
      var arg10_10 = @this.issueDateLabelValue;
      int arg10_11;
      if(arg10_10 == null){arg10_11 = 0;}else{arg10_11 = arg10_10.GetHashCode();}
      tmp = (arg00_5 + (arg10_11 + ((tmp << 6) + (tmp >> 2))));
      var arg00_6 = -1640531527;
      var arg10_12 = @this.approvedByLabelValue;
      int arg10_13;
      if(arg10_12 == null){arg10_13 = 0;}else{arg10_13 = arg10_12.GetHashCode();}
      tmp = (arg00_6 + (arg10_13 + ((tmp << 6) + (tmp >> 2))));
      var arg00_7 = -1640531527;
      var arg10_14 = @this.checkedByLabelValue;
      int arg10_15;
      if(arg10_14 == null){arg10_15 = 0;}else{arg10_15 = arg10_14.GetHashCode();}
      tmp = (arg00_7 + (arg10_15 + ((tmp << 6) + (tmp >> 2))));
      var arg00_8 = -1640531527;
      var arg10_16 = @this.drawnByLabelValue;
      int arg10_17;
      if(arg10_16 == null){arg10_17 = 0;}else{arg10_17 = arg10_16.GetHashCode();}
      tmp = (arg00_8 + (arg10_17 + ((tmp << 6) + (tmp >> 2))));
      var arg00_9 = -1640531527;
      var arg10_18 = @this.languageFieldLabelValue;
      int arg10_19;
      if(arg10_18 == null){arg10_19 = 0;}else{arg10_19 = arg10_18.GetHashCode();}
      tmp = (arg00_9 + (arg10_19 + ((tmp << 6) + (tmp >> 2))));
      var arg00_10 = -1640531527;
      var arg10_20 = @this.sheetLabelValue;
      int arg10_21;
      if(arg10_20 == null){arg10_21 = 0;}else{arg10_21 = arg10_20.GetHashCode();}
      tmp = (arg00_10 + (arg10_21 + ((tmp << 6) + (tmp >> 2))));
      var arg00_11 = -1640531527;
      var arg10_22 = @this.revisionLabelValue;
      int arg10_23;
      if(arg10_22 == null){arg10_23 = 0;}else{arg10_23 = arg10_22.GetHashCode();}
      tmp = (arg00_11 + (arg10_23 + ((tmp << 6) + (tmp >> 2))));
      var arg00_12 = -1640531527;
      var arg10_24 = @this.drawingNoLabelValue;
      int arg10_25;
      if(arg10_24 == null){arg10_25 = 0;}else{arg10_25 = arg10_24.GetHashCode();}
      tmp = (arg00_12 + (arg10_25 + ((tmp << 6) + (tmp >> 2))));
      var arg00_13 = -1640531527;
      var arg10_26 = @this.documentTypeLabelValue;
      int arg10_27;
      if(arg10_26 == null){arg10_27 = 0;}else{arg10_27 = arg10_26.GetHashCode();}
      tmp = (arg00_13 + (arg10_27 + ((tmp << 6) + (tmp >> 2))));
      var arg00_14 = -1640531527;
      var arg10_28 = @this.titleLabelValue;
      int arg10_29;
      if(arg10_28 == null){arg10_29 = 0;}else{arg10_29 = arg10_28.GetHashCode();}
      tmp = (arg00_14 + (arg10_29 + ((tmp << 6) + (tmp >> 2))));
      var arg00_15 = -1640531527;
      var arg10_30 = @this.projectLabelValue;
      int arg10_31;
      if(arg10_30 == null){arg10_31 = 0;}else{arg10_31 = arg10_30.GetHashCode();}
      tmp = (arg00_15 + (arg10_31 + ((tmp << 6) + (tmp >> 2))));
      var arg00_16 = -1640531527;
      var arg10_32 = @this.ownerLabelValue;
      int arg10_33;
      if(arg10_32 == null){arg10_33 = 0;}else{arg10_33 = arg10_32.GetHashCode();}
      tmp = (arg00_16 + (arg10_33 + ((tmp << 6) + (tmp >> 2))));
      var arg00_17 = -1640531527;
      var arg10_34 = @this.languageCodeValue;
      int arg10_35;
      if(arg10_34 == null){arg10_35 = 0;}else{arg10_35 = arg10_34.GetHashCode();}
      // languageCodeValue is mixed in last, so it has the least time to be shifted left out of the
      // high bits.
      tmp = (arg00_17 + (arg10_35 + ((tmp << 6) + (tmp >> 2))));
      return tmp;
    }
    /// <summary>
    /// Second half of caption equality: drawn-by through default document type, with ordinal
    /// string.Equals, under which two nulls are equal. It returns false at the first mismatch
    /// without reading later fields.
    /// </summary>
    internal static bool CaptionsEqualGtoO(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, Microsoft.FSharp.Core.Unit unitVar){
      if(string.Equals(@this.drawnByLabelValue, obj.drawnByLabelValue)){
        if(string.Equals(@this.checkedByLabelValue, obj.checkedByLabelValue)){
          if(string.Equals(@this.approvedByLabelValue, obj.approvedByLabelValue)){
            if(string.Equals(@this.issueDateLabelValue, obj.issueDateLabelValue)){
              if(string.Equals(@this.scaleLabelValue, obj.scaleLabelValue)){
                if(string.Equals(@this.unitLabelValue, obj.unitLabelValue)){
                  if(string.Equals(@this.semanticSourceLabelValue, obj.semanticSourceLabelValue)){
                    if(string.Equals(@this.normativeCitationValue, obj.normativeCitationValue)){
                      // All nine trailing fields matched, and the last one decides the result.
                      return string.Equals(@this.defaultDocumentTypeValue, obj.defaultDocumentTypeValue);}else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Full caption equality over all nineteen fields. The first nine are checked here and the rest
    /// in GtoO. Both arguments are dereferenced unchecked, so neither may be null.
    /// </summary>
    internal static bool CaptionsEqualAtoE(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, Microsoft.FSharp.Core.Unit unitVar){
      if(string.Equals(@this.languageCodeValue, obj.languageCodeValue)){
        if(string.Equals(@this.ownerLabelValue, obj.ownerLabelValue)){
          if(string.Equals(@this.projectLabelValue, obj.projectLabelValue)){
            if(string.Equals(@this.titleLabelValue, obj.titleLabelValue)){
              if(string.Equals(@this.documentTypeLabelValue, obj.documentTypeLabelValue)){
                if(string.Equals(@this.drawingNoLabelValue, obj.drawingNoLabelValue)){
                  if(string.Equals(@this.revisionLabelValue, obj.revisionLabelValue)){
                    if(string.Equals(@this.sheetLabelValue, obj.sheetLabelValue)){
                      if(string.Equals(@this.languageFieldLabelValue, obj.languageFieldLabelValue)){
                        // The leading nine fields matched, so the result depends on the trailing
                        // group.
                        return SheetUtilities.CaptionsEqualGtoO(@this,obj,null);}else{return false;}
                    }else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Checks languageFieldLabelValue and then the same nine fields as GtoO. Language code, owner,
    /// project, title, document type, drawing number, revision and sheet labels are not tested
    /// here.
    /// </summary>
    internal static bool CaptionsEqualInOrder(Melronor.Export.Abstractions.Iso7200LocalizedCaptions @this, Melronor.Export.Abstractions.Iso7200LocalizedCaptions obj, Microsoft.FSharp.Core.Unit unitVar){
      if(string.Equals(@this.languageFieldLabelValue, obj.languageFieldLabelValue)){
        if(string.Equals(@this.drawnByLabelValue, obj.drawnByLabelValue)){
          if(string.Equals(@this.checkedByLabelValue, obj.checkedByLabelValue)){
            if(string.Equals(@this.approvedByLabelValue, obj.approvedByLabelValue)){
              if(string.Equals(@this.issueDateLabelValue, obj.issueDateLabelValue)){
                if(string.Equals(@this.scaleLabelValue, obj.scaleLabelValue)){
                  if(string.Equals(@this.unitLabelValue, obj.unitLabelValue)){
                    if(string.Equals(@this.semanticSourceLabelValue, obj.semanticSourceLabelValue)){
                      if(string.Equals(@this.normativeCitationValue, obj.normativeCitationValue)){
                        return string.Equals(@this.defaultDocumentTypeValue, obj.defaultDocumentTypeValue);}else{return false;}
                    }else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Last link of the title-spec ordering: source, citation and the two short hash strings, then
    /// the footnote lists. It builds its own F# generic comparer, unlike the With variant, which
    /// takes the caller's.
    /// </summary>
    internal static int CompareTitleSpecTail(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      // LanguagePrimitives.GenericComparer is the F# structural comparer, passed to the list so
      // each footnote string is compared through it.
      var compare = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      tmp = string.CompareOrdinal(@this.semanticSource, obj.semanticSource);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.normativeCitation, obj.normativeCitation);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.sourceHashShort, obj.sourceHashShort);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.sealDigestShort, obj.sealDigestShort);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var this_21 = @this.footnotes;
              var that = obj.footnotes;
              // F# list comparison is lexicographic over elements, and a list that is a prefix of
              // the other sorts first; for example ["a"] sorts before ["a"; "b"].
              return this_21.CompareTo(that, compare);
            }
          }
        }
      }
    }
    /// <summary>
    /// Head link of the title-spec ordering: checked-by, approved-by, issue date and scale, then
    /// Tail. As with the captions chain, a positive carried n returns immediately, and the only
    /// caller shown passes zero.
    /// </summary>
    internal static int CompareTitleSpecHead(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, int n, Microsoft.FSharp.Core.Unit unitVar){
      if(n > 0){
        return n;
      }else{
        int tmp;
        tmp = string.CompareOrdinal(@this.checkedBy, obj.checkedBy);
        if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
          var n_1 = string.CompareOrdinal(@this.approvedBy, obj.approvedBy);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.issueDate, obj.issueDate);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.scale, obj.scale);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                return SheetUtilities.CompareTitleSpecTail(@this,obj,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Middle link: document type, drawing number, revision, language and drawn-by, in that order.
    /// </summary>
    internal static int CompareTitleSpecMiddle(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      tmp = string.CompareOrdinal(@this.documentType, obj.documentType);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.drawingNo, obj.drawingNo);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.revision, obj.revision);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.language, obj.language);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.drawnBy, obj.drawnBy);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                // drawnBy has tied, so n_3 is zero and Head goes on to compare the fields after
                // it.
                return SheetUtilities.CompareTitleSpecHead(@this,obj,n_3,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Entry of the title-spec ordering. Height in millimetres comes first, so two specs always
    /// order by height before any text field. Then owner, project and title, then Middle.
    /// </summary>
    internal static int CompareTitleSpecCore(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      var compare = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      var x = @this.heightMm;
      var y = obj.heightMm;
      int n;
      // The three direct tests cover every ordered pair of doubles. Only when one side is NaN do
      // all of them fail, and that case is handed to the F# comparer. For example 297.0 against
      // 210.0 gives 1 without reaching it.
      if(x < y){n = -1;}else if(x > y){n = 1;}else if(x == y){n = 0;}else{n = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(compare,x,y);}
      tmp = n;
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n_1 = string.CompareOrdinal(@this.owner, obj.owner);
        if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
          var n_2 = string.CompareOrdinal(@this.project, obj.project);
          if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
            var n_3 = string.CompareOrdinal(@this.title, obj.title);
            if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
              return SheetUtilities.CompareTitleSpecMiddle(@this,obj,null);
            }
          }
        }
      }
    }
    /// <summary>
    /// Same as Tail but uses the supplied comparer for the footnote lists, so a custom comparer
    /// only affects the list elements; every other field stays ordinal.
    /// </summary>
    internal static int CompareTitleSpecTailWith(System.Collections.IComparer comp, Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec objTemp, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      tmp = string.CompareOrdinal(@this.semanticSource, objTemp.semanticSource);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.normativeCitation, objTemp.normativeCitation);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.sourceHashShort, objTemp.sourceHashShort);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.sealDigestShort, objTemp.sealDigestShort);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var this_21 = @this.footnotes;
              var that = objTemp.footnotes;
              // comp governs how individual footnote strings compare inside the list walk.
              return this_21.CompareTo(that, comp);
            }
          }
        }
      }
    }
    /// <summary>
    /// Twin of Head threading comp through to TailWith. The carried n follows the same rule, where
    /// positive returns at once.
    /// </summary>
    internal static int CompareTitleSpecHeadWith(System.Collections.IComparer comp, Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec objTemp, int n, Microsoft.FSharp.Core.Unit unitVar){
      if(n > 0){
        return n;
      }else{
        int tmp;
        tmp = string.CompareOrdinal(@this.checkedBy, objTemp.checkedBy);
        if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
          var n_1 = string.CompareOrdinal(@this.approvedBy, objTemp.approvedBy);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.issueDate, objTemp.issueDate);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.scale, objTemp.scale);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                return SheetUtilities.CompareTitleSpecTailWith(comp,@this,objTemp,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Twin of Middle that forwards comp. Its five string fields ignore comp and use ordinal
    /// comparison.
    /// </summary>
    internal static int CompareTitleSpecMiddleWith(System.Collections.IComparer comp, Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec objTemp, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      tmp = string.CompareOrdinal(@this.documentType, objTemp.documentType);
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        var n = string.CompareOrdinal(@this.drawingNo, objTemp.drawingNo);
        if(n < 0){return n;}else if(n > 0){return n;}else{
          var n_1 = string.CompareOrdinal(@this.revision, objTemp.revision);
          if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
            var n_2 = string.CompareOrdinal(@this.language, objTemp.language);
            if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
              var n_3 = string.CompareOrdinal(@this.drawnBy, objTemp.drawnBy);
              if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
                return SheetUtilities.CompareTitleSpecHeadWith(comp,@this,objTemp,n_3,null);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Entry of the comparer-taking title-spec ordering. comp is consulted only for a NaN height
    /// and for the footnote lists.
    /// </summary>
    internal static int CompareTitleSpecCoreWith(System.Collections.IComparer comp, Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec objTemp, Microsoft.FSharp.Core.Unit unitVar){
      int tmp;
      var x = @this.heightMm;
      var y = objTemp.heightMm;
      int n;
      // NaN heights fall through the three direct tests and are resolved by comp, so the caller's
      // comparer decides where NaN sorts.
      if(x < y){n = -1;}else if(x > y){n = 1;}else if(x == y){n = 0;}else{n = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp,x,y);}
      tmp = n;
      if(tmp < 0){return tmp;}else if(tmp > 0){return tmp;}else{
        int n_1;
        n_1 = string.CompareOrdinal(@this.owner, objTemp.owner);
        if(n_1 < 0){return n_1;}else if(n_1 > 0){return n_1;}else{
          var n_2 = string.CompareOrdinal(@this.project, objTemp.project);
          if(n_2 < 0){return n_2;}else if(n_2 > 0){return n_2;}else{
            var n_3 = string.CompareOrdinal(@this.title, objTemp.title);
            if(n_3 < 0){return n_3;}else if(n_3 > 0){return n_3;}else{
              return SheetUtilities.CompareTitleSpecMiddleWith(comp,@this,objTemp,null);
            }
          }
        }
      }
    }
    /// <summary>
    /// Hashes a title spec with the caller's equality comparer, used for the footnote list and both
    /// doubles. Strings use their own GetHashCode, with 0 for null. Mixing matches the captions
    /// hash, with the same constant and shift formula. Fields go from footnotes back to paperCode,
    /// so paperCode is mixed in last. widthMm and paperCode feed the hash as well.
    /// </summary>
    internal static int GetTitleSpecHashCode(System.Collections.IEqualityComparer comp, Melronor.Export.Abstractions.Iso7200TitleSpec @this, Microsoft.FSharp.Core.Unit unitVar){
      int tmp = 0;
      var arg00 = -1640531527;
      var arg10 = @this.footnotes;
      // The F# list hashes its elements through comp, so footnotes with equal contents hash alike
      // regardless of list identity.
      var arg10_1 = arg10.GetHashCode(comp);
      tmp = (arg00 + (arg10_1 + ((tmp << 6) + (tmp >> 2))));
      var arg00_1 = -1640531527;
      var arg10_2 = @this.sealDigestShort;
      int arg10_3;
      if(arg10_2 == null){arg10_3 = 0;}else{arg10_3 = arg10_2.GetHashCode();}
      tmp = (arg00_1 + (arg10_3 + ((tmp << 6) + (tmp >> 2))));
      var arg00_2 = -1640531527;
      var arg10_4 = @this.sourceHashShort;
      int arg10_5;
      if(arg10_4 == null){arg10_5 = 0;}else{arg10_5 = arg10_4.GetHashCode();}
      tmp = (arg00_2 + (arg10_5 + ((tmp << 6) + (tmp >> 2))));
      var arg00_3 = -1640531527;
      var arg10_6 = @this.normativeCitation;
      int arg10_7;
      if(arg10_6 == null){arg10_7 = 0;}else{arg10_7 = arg10_6.GetHashCode();}
      tmp = (arg00_3 + (arg10_7 + ((tmp << 6) + (tmp >> 2))));
      var arg00_4 = -1640531527;
      var arg10_8 = @this.semanticSource;
      int arg10_9;
      if(arg10_8 == null){arg10_9 = 0;}else{arg10_9 = arg10_8.GetHashCode();}
      tmp = (arg00_4 + (arg10_9 + ((tmp << 6) + (tmp >> 2))));
      var arg00_5 = -1640531527;
      var arg10_10 = @this.scale;
      int arg10_11;
      if(arg10_10 == null){arg10_11 = 0;}else{arg10_11 = arg10_10.GetHashCode();}
      tmp = (arg00_5 + (arg10_11 + ((tmp << 6) + (tmp >> 2))));
      var arg00_6 = -1640531527;
      var arg10_12 = @this.issueDate;
      int arg10_13;
      if(arg10_12 == null){arg10_13 = 0;}else{arg10_13 = arg10_12.GetHashCode();}
      tmp = (arg00_6 + (arg10_13 + ((tmp << 6) + (tmp >> 2))));
      var arg00_7 = -1640531527;
      var arg10_14 = @this.approvedBy;
      int arg10_15;
      if(arg10_14 == null){arg10_15 = 0;}else{arg10_15 = arg10_14.GetHashCode();}
      tmp = (arg00_7 + (arg10_15 + ((tmp << 6) + (tmp >> 2))));
      var arg00_8 = -1640531527;
      var arg10_16 = @this.checkedBy;
      int arg10_17;
      if(arg10_16 == null){arg10_17 = 0;}else{arg10_17 = arg10_16.GetHashCode();}
      tmp = (arg00_8 + (arg10_17 + ((tmp << 6) + (tmp >> 2))));
      var arg00_9 = -1640531527;
      var arg10_18 = @this.drawnBy;
      int arg10_19;
      if(arg10_18 == null){arg10_19 = 0;}else{arg10_19 = arg10_18.GetHashCode();}
      tmp = (arg00_9 + (arg10_19 + ((tmp << 6) + (tmp >> 2))));
      var arg00_10 = -1640531527;
      var arg10_20 = @this.language;
      int arg10_21;
      if(arg10_20 == null){arg10_21 = 0;}else{arg10_21 = arg10_20.GetHashCode();}
      tmp = (arg00_10 + (arg10_21 + ((tmp << 6) + (tmp >> 2))));
      var arg00_11 = -1640531527;
      var arg10_22 = @this.revision;
      int arg10_23;
      if(arg10_22 == null){arg10_23 = 0;}else{arg10_23 = arg10_22.GetHashCode();}
      tmp = (arg00_11 + (arg10_23 + ((tmp << 6) + (tmp >> 2))));
      var arg00_12 = -1640531527;
      var arg10_24 = @this.drawingNo;
      int arg10_25;
      if(arg10_24 == null){arg10_25 = 0;}else{arg10_25 = arg10_24.GetHashCode();}
      tmp = (arg00_12 + (arg10_25 + ((tmp << 6) + (tmp >> 2))));
      var arg00_13 = -1640531527;
      var arg10_26 = @this.documentType;
      int arg10_27;
      if(arg10_26 == null){arg10_27 = 0;}else{arg10_27 = arg10_26.GetHashCode();}
      tmp = (arg00_13 + (arg10_27 + ((tmp << 6) + (tmp >> 2))));
      var arg00_14 = -1640531527;
      var arg10_28 = @this.title;
      int arg10_29;
      if(arg10_28 == null){arg10_29 = 0;}else{arg10_29 = arg10_28.GetHashCode();}
      tmp = (arg00_14 + (arg10_29 + ((tmp << 6) + (tmp >> 2))));
      var arg00_15 = -1640531527;
      var arg10_30 = @this.project;
      int arg10_31;
      if(arg10_30 == null){arg10_31 = 0;}else{arg10_31 = arg10_30.GetHashCode();}
      tmp = (arg00_15 + (arg10_31 + ((tmp << 6) + (tmp >> 2))));
      var arg00_16 = -1640531527;
      var arg10_32 = @this.owner;
      int arg10_33;
      if(arg10_32 == null){arg10_33 = 0;}else{arg10_33 = arg10_32.GetHashCode();}
      tmp = (arg00_16 + (arg10_33 + ((tmp << 6) + (tmp >> 2))));
      var arg00_17 = -1640531527;
      var arg10_34 = @this.heightMm;
      // Doubles are hashed through comp, so the comparer's rules for values such as NaN or
      // negative zero carry into the hash.
      var arg10_35 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp,arg10_34);
      tmp = (arg00_17 + (arg10_35 + ((tmp << 6) + (tmp >> 2))));
      var arg00_18 = -1640531527;
      var arg10_36 = @this.widthMm;
      var arg10_37 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp,arg10_36);
      tmp = (arg00_18 + (arg10_37 + ((tmp << 6) + (tmp >> 2))));
      var arg00_19 = -1640531527;
      // paperCode is the final input, so it is shifted the least of all the fields.
      var arg10_38 = @this.paperCode;
      int arg10_39;
      if(arg10_38 == null){arg10_39 = 0;}else{arg10_39 = arg10_38.GetHashCode();}
      tmp = (arg00_19 + (arg10_39 + ((tmp << 6) + (tmp >> 2))));
      return tmp;
    }
    /// <summary>
    /// Second half of comparer-based equality: checked-by through seal digest, then footnote lists
    /// compared element-wise through comp. Ordinal string.Equals treats two nulls as equal.
    /// </summary>
    internal static bool TitleSpecEqualTail(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar){
      if(string.Equals(@this.checkedBy, obj.checkedBy)){
        if(string.Equals(@this.approvedBy, obj.approvedBy)){
          if(string.Equals(@this.issueDate, obj.issueDate)){
            if(string.Equals(@this.scale, obj.scale)){
              if(string.Equals(@this.semanticSource, obj.semanticSource)){
                if(string.Equals(@this.normativeCitation, obj.normativeCitation)){
                  if(string.Equals(@this.sourceHashShort, obj.sourceHashShort)){
                    if(string.Equals(@this.sealDigestShort, obj.sealDigestShort)){
                      var this_21 = @this.footnotes;
                      var that = obj.footnotes;
                      // F# list equality requires equal length and pairwise-equal elements under
                      // comp; for example ["a"] and ["a"; "b"] are unequal.
                      return this_21.Equals(that, comp);}else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Comparer-based equality entry. It requires equal heights, then the text fields through
    /// drawnBy, then delegates to Tail.
    /// </summary>
    internal static bool TitleSpecEqualCore(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar){
      // Plain == on doubles, so a NaN height on either side makes the specs unequal, even when
      // both are NaN.
      if(@this.heightMm == obj.heightMm){
        if(string.Equals(@this.owner, obj.owner)){
          if(string.Equals(@this.project, obj.project)){
            if(string.Equals(@this.title, obj.title)){
              if(string.Equals(@this.documentType, obj.documentType)){
                if(string.Equals(@this.drawingNo, obj.drawingNo)){
                  if(string.Equals(@this.revision, obj.revision)){
                    if(string.Equals(@this.language, obj.language)){
                      if(string.Equals(@this.drawnBy, obj.drawnBy)){
                        return SheetUtilities.TitleSpecEqualTail(@this,obj,comp,null);
                      }else{return false;}
                    }else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Trailing half of TitleSpecEqual: drawn-by through seal digest, then F# generic equality on
    /// the footnote lists.
    /// </summary>
    internal static bool TitleSpecEqualSecondary(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, Microsoft.FSharp.Core.Unit unitVar){
      if(string.Equals(@this.drawnBy, obj.drawnBy)){
        if(string.Equals(@this.checkedBy, obj.checkedBy)){
          if(string.Equals(@this.approvedBy, obj.approvedBy)){
            if(string.Equals(@this.issueDate, obj.issueDate)){
              if(string.Equals(@this.scale, obj.scale)){
                if(string.Equals(@this.semanticSource, obj.semanticSource)){
                  if(string.Equals(@this.normativeCitation, obj.normativeCitation)){
                    if(string.Equals(@this.sourceHashShort, obj.sourceHashShort)){
                      if(string.Equals(@this.sealDigestShort, obj.sealDigestShort)){
                        // The equality mode used here compares the lists element by element, with
                        // each string compared by value.
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(@this.footnotes,obj.footnotes);}else{return false;}
                    }else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Equality without an external comparer. Unlike TitleSpecEqualCore it treats two NaN heights
    /// as equal, and it checks language before handing drawn-by onwards to Secondary.
    /// </summary>
    internal static bool TitleSpecEqual(Melronor.Export.Abstractions.Iso7200TitleSpec @this, Melronor.Export.Abstractions.Iso7200TitleSpec obj, Microsoft.FSharp.Core.Unit unitVar){
      var x = @this.heightMm;
      var y = obj.heightMm;
      bool tmp;
      // x != x holds only for NaN. So if x is NaN, the heights match exactly when y is NaN too.
      // Example: NaN vs NaN gives true; NaN vs 210.0 gives false.
      if(x == y){tmp = true;}else if(x != x){tmp = y != y;}else{tmp = false;}
      if(tmp){
        if(string.Equals(@this.owner, obj.owner)){
          if(string.Equals(@this.project, obj.project)){
            if(string.Equals(@this.title, obj.title)){
              if(string.Equals(@this.documentType, obj.documentType)){
                if(string.Equals(@this.drawingNo, obj.drawingNo)){
                  if(string.Equals(@this.revision, obj.revision)){
                    if(string.Equals(@this.language, obj.language)){
                      return SheetUtilities.TitleSpecEqualSecondary(@this,obj,null);}else{return false;}
                  }else{return false;}
                }else{return false;}
              }else{return false;}
            }else{return false;}
          }else{return false;}
        }else{return false;}
      }else{return false;}
    }
    /// <summary>
    /// Returns d when s is null, empty or only whitespace; otherwise s with leading and trailing
    /// whitespace removed. Example: "  A3 " gives "A3", and "   " gives d.
    /// </summary>
    internal static string TrimOrDefault(string s, string d){
      // IsNullOrWhiteSpace also guards the Trim call below against a null s.
      if(string.IsNullOrWhiteSpace(s)){
        return d;
      }
      return s.Trim();
    }
    /// <summary>
    /// Draws one row of a table on the given sheet. For each cell it draws a separator, a small
    /// grey caption near the top edge, and a bolder value near the bottom edge. Each tuple holds a
    /// width fraction, caption text, value text and a preferred value size. Cells are laid left to
    /// right from x0, and each cell's width is tbW times its fraction.
    /// </summary>
    internal static void DrawTableRow(Melronor.Export.Abstractions.SvgSheetDocument @this, int sheetIndex, double tbW, double x0, double y0, double rowH, int rIdx, FSharpList<Tuple<double,string,string,double>> cells){
      // Rows are evenly spaced, so row rIdx starts rIdx row-heights below y0. Example: y0 = 10,
      // rowH = 8, rIdx = 2 gives yLine = 26.
      var yLine = (y0 + (rowH * rIdx));
      var accX = x0;
      var ci = 0;
      var cs = cells;
      // An empty F# list has a null tail, so the loop draws nothing for an empty cell list. A
      // non-empty list ends when cs reaches the empty list.
      var t = cs.TailOrNull;
      // Manual list walk: HeadOrDefault is the current cell, and t is checked before each step so
      // the empty list's head is never read.
      while(t != null){
        var h = cs.HeadOrDefault;
        var ci_1 = ci;
        var wFrac = h.Item1;
        var span = h.Item2;
        var text = h.Item3;
        var gsz = h.Item4;
        // Cell width in sheet units. Example: tbW = 180 and wFrac = 0.25 give cw = 45.
        var cw = (tbW * wFrac);
        // No separator before the first cell, so the row's own outer edge is not drawn twice.
        if(ci_1 > 0){
          @this.AddLine(sheetIndex, accX, yLine, accX, yLine + rowH, "#0f172a", 0.35, null);
        }
        // Caption is fitted to the cell width less 2.4, given 1.6 and 1.25 as its size arguments.
        // The returned pair supplies the size used (Item1) and the text drawn (Item2).
        var label = Melronor.Export.Abstractions.Iso5457Sheet.fitTextByWidthMm((cw - 2.4), 1.6, 1.25, span);
        var labelSize = label.Item1;
        var labelText = label.Item2;
        @this.AddText(sheetIndex, accX + 1.4, yLine + 2.6, labelSize, labelText, "#475569", "start", "normal");
        // The value's lower size argument is 68% of gsz but never below 1.55. Example: gsz = 3.5
        // gives 2.38, and gsz = 2 gives 1.36, raised to 1.55.
        var value = Melronor.Export.Abstractions.Iso5457Sheet.fitTextByWidthMm((cw - 2.8), gsz, System.Math.Max(1.55, (gsz * 0.68)), text);
        var valueText = value.Item2;
        var valueSize = value.Item1;
        // The value baseline sits 1.6 above the row's bottom edge. Example: yLine = 26 and rowH =
        // 8 give 32.4.
        @this.AddText(sheetIndex, accX + 1.4, yLine + rowH - 1.6, valueSize, valueText, "#0f172a", "start", "600");
        // Advancing by the cell's width places the next cell, and its separator line, at this
        // cell's right edge.
        accX = accX + cw;
        ci = ci + 1;
        cs = t;
        t = cs.TailOrNull;
      }
    }
    /// <summary>
    /// Escapes text for XML content or attribute values. The five markup characters become
    /// entities, and control characters below space are dropped except newline and tab, so a
    /// carriage return disappears. Example: "a&lt;b &amp; c\r" gives "a&amp;lt;b &amp;amp; c". A
    /// null raw throws when its Length is read.
    /// </summary>
    internal static string EscapeXml(string raw, Microsoft.FSharp.Core.Unit unitVar){
      // Capacity is the input length plus 8, which leaves some room for entity growth before the
      // builder resizes.
      var sb = new System.Text.StringBuilder(raw.Length + 8);
      // For an empty string hi is -1, the loop is skipped and an empty string is returned.
      var hi = raw.Length - 1;
      var s = 0;
      if(hi >= s){
        do{
          var c = raw[s];
          switch(c){
            case '"':
              sb.Append("&quot;");
              break;
            case '&':
              sb.Append("&amp;");
              break;
            case '\'':
              sb.Append("&apos;");
              break;
            case '<':
              sb.Append("&lt;");
              break;
            case '>':
              sb.Append("&gt;");
              break;
            default:
              // Keeps printable characters, newline and tab. Other characters below space are
              // silently removed rather than encoded.
              if(!(c < ' ' && c != '\n' && c != '\t')){
                sb.Append(c);
              }
              break;
          }
          s = s + 1;
        } while(s != hi + 1);
      }
      return sb.ToString();
    }
    /// <summary>
    /// F# function value that turns an (x, y) pair into "x,y" text, shifting y by a fixed offset
    /// and formatting both coordinates through the document's FormatNumber. It can be passed
    /// wherever an F# function from a pair of doubles to string is expected, for example when
    /// mapping a list of points.
    /// </summary>
    internal sealed class PointFormatter : FSharpFunc<Tuple<double, double>, string>{
      public Melronor.Export.Abstractions.SvgSheetDocument Document;
      public double YOffset;
      internal PointFormatter(Melronor.Export.Abstractions.SvgSheetDocument document, double yOffset){
        this.Document = document;
        this.YOffset = yOffset;
      }
      /// <summary>
      /// Example: with YOffset = 20, the point (10, 5) becomes FormatNumber(10) + "," +
      /// FormatNumber(25).
      /// </summary>
      public override string Invoke(Tuple<double, double> tupledArg){
        var x = tupledArg.Item1;
        var y = tupledArg.Item2;
        // Only y is offset; x is used as given.
        return string.Concat(Document.FormatNumber(x), ",", Document.FormatNumber(YOffset + y));
      }
    }
    /// <summary>
    /// Forwards each call to the wrapped int-to-string function unchanged. IntCurriedWrapper
    /// returns one of these as its second stage.
    /// </summary>
    internal sealed class IntFuncAdapter : FSharpFunc<int, string>{
      public FSharpFunc<int, string> Inner;
      internal IntFuncAdapter(FSharpFunc<int, string> inner){
        this.Inner = inner;
      }
      public override string Invoke(int arg20){
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Wraps a curried two-int function. Applying the first int calls the inner function once, and
    /// the resulting partial function is wrapped in IntFuncAdapter for the second int.
    /// </summary>
    internal sealed class IntCurriedWrapper : FSharpFunc<int, FSharpFunc<int, string>>{
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;
      internal IntCurriedWrapper(FSharpFunc<int, FSharpFunc<int, string>> inner){
        this.Inner = inner;
      }
      /// <summary>
      /// The inner function's first stage runs here, at partial application, not when the final
      /// result is requested.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int arg10){
        var partial = Inner.Invoke(arg10);
        return new SheetUtilities.IntFuncAdapter(partial);
      }
    }
    /// <summary>
    /// String counterpart of IntFuncAdapter, passing each call straight to Inner.
    /// </summary>
    internal sealed class StringFuncAdapter : FSharpFunc<string, string>{
      public FSharpFunc<string, string> Inner;
      internal StringFuncAdapter(FSharpFunc<string, string> inner){
        this.Inner = inner;
      }
      public override string Invoke(string arg20){
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// String counterpart of IntCurriedWrapper: the first argument is applied to Inner immediately,
    /// and the second stage goes through StringFuncAdapter.
    /// </summary>
    internal sealed class StringCurriedWrapper : FSharpFunc<string, FSharpFunc<string, string>>{
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal StringCurriedWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner){
        this.Inner = inner;
      }
      /// <summary>
      /// A null Inner causes a failure at this first application, before any second argument is
      /// supplied.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10){
        var partial = Inner.Invoke(arg10);
        return new SheetUtilities.StringFuncAdapter(partial);
      }
    }
  }
}
