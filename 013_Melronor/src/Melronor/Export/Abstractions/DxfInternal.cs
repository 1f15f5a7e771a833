/*
 * Checks and formats values for DXF output, and throws ArgumentException with an EXPORT error code
 * in ParamName when a check fails. It covers finite and positive number checks, name and layer
 * rules, invariant-culture number text, single-line and MTEXT text cleaning with 250-character
 * chunking, and mapping a millimetre width to the nearest entry of a code table. The culture,
 * encoding, code table and forbidden-character set come through properties that read
 * DxfWriterHelpers, so fmt, fmtMeasure, validateName and lineWeightCode depend on that shared
 * state. The Compare* and ThenCompare* functions order entity records field by field. Each
 * ThenCompare* returns a positive incoming result unchanged, and otherwise compares its own
 * leading keys before handing off to the matching Compare*.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;


namespace Melronor.Export.Abstractions
{ 
  /// <summary>
  ///Shared low-level helpers for DXF emission: numeric formatting, text
  ///sanitization, name validation, line weights.
  ///</summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  internal static partial class DxfInternal
  {
    /// <summary>
    /// Culture read from DxfWriterHelpers on every access and passed to each ToString call in fmt
    /// and fmtMeasure. Number text therefore depends on this value and not on the thread's current
    /// culture.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Globalization.CultureInfo invariant
    {
      get
      {
        return global::AddressParsing.DxfWriterHelpers.Culture;
      }
    }
    
    /// <summary>
    /// Exposes DxfWriterHelpers.Utf8NoBom under a module-level name and reads it again on each
    /// access.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Text.UTF8Encoding utf8
    {
      get
      {
        return global::AddressParsing.DxfWriterHelpers.Utf8NoBom;
      }
    }
    
    /// <summary>
    /// Candidate codes for lineWeightCode, read from DxfWriterHelpers.ColumnBreaks. Each entry is
    /// measured against a width in hundredths of a millimetre. The array must hold at least one
    /// element, because ArrayModule.MinBy throws on an empty array.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static int[] lineWeightCodes
    {
      get
      {
        return global::AddressParsing.DxfWriterHelpers.ColumnBreaks;
      }
    }
    
    /// <summary>
    /// Characters that validateName forbids anywhere in a name. They are read from
    /// DxfWriterHelpers.InvalidFileNameChars and searched with IndexOfAny.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static char[] invalidNameChars
    {
      get
      {
        return global::AddressParsing.DxfWriterHelpers.InvalidFileNameChars;
      }
    }

    /// <summary>
    ///Coordinates must be finite; NaN/Infinity would emit unreadable pairs.
    ///</summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(
    new int[] {
        1, 
        1})]
    internal static void requireFinite(string what, FSharpList<double> values)
    {
      // Walks the F# list one cons cell at a time: i is the current cell and j is its tail. The
      // empty list is the cell whose tail is null, so an empty list passes with no checks.
      FSharpList<double> i = values;
      FSharpList<double> j = i.TailOrNull;
      while (!(j is null))
      {
        double x = i.HeadOrDefault;
        
        // Stops at the first NaN or infinity in the list. The argument what names the value, so
        // "lineweight" gives the message "lineweight must be finite".
        if (double.IsNaN(x) || double.IsInfinity(x))
        {
          string cd_ = what + " must be finite";
          
          // The fixed code EXPORT-E422_DXF_NON_FINITE travels in ArgumentException.ParamName, the
          // same slot every other check in this file uses for its code.
          throw new global::System.ArgumentException(cd_, "EXPORT-E422_DXF_NON_FINITE");
        }
        
        i = j;
        j = i.TailOrNull;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(
    new int[] {
        1, 
        1, 
        1})]
    internal static void requirePositive(string code, string what, double value)
    {
      // The finite check runs first because NaN <= 0 is false, so NaN would otherwise pass.
      // Positive infinity is rejected here too. Both failures carry the fixed non-finite code, not
      // the caller's code.
      global::Melronor.Export.Abstractions.DxfInternal.requireFinite(what, FSharpList<double>.Cons(value, FSharpList<double>.Empty));
      
      // Zero and negative values fail with the caller's code; for example, 0.0 and -1.5 both
      // throw.
      if (value <= 0.0f)
      {
        string cd_ = what + " must be greater than zero";
        
        throw new global::System.ArgumentException(cd_, code);
      }
    }

    /// <summary>
    ///AutoCAD name rules (table/layer/linetype/block names).
    ///</summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(
    new int[] {
        1, 
        1, 
        1})]
    internal static void validateName(string code, string kind, string name)
    {
      string cd_;

      // Null, empty and all-whitespace names are rejected first. The later checks can then use
      // name.Length and IndexOfAny without a null guard.
      if (string.IsNullOrWhiteSpace(name))
      {
        cd_ = kind + " name must not be empty";
        
        throw new global::System.ArgumentException(cd_, code);
      }
      
      // Length counts UTF-16 code units, not characters. A name of 200 characters that each need a
      // surrogate pair counts as 400 units and fails.
      if (name.Length > 255)
      {
        cd_ = kind + " name exceeds 255 characters";
        
        throw new global::System.ArgumentException(cd_, code);
      }
      
      // Three conditions fail here: any character from invalidNameChars, any character
      // ControlCharPredicate accepts, or a space when kind equals "attribute tag" exactly. Because
      // && binds tighter than ||, spaces stay legal for every other kind. The message repeats the
      // rejected name.
      if (name.IndexOfAny(global::Melronor.Export.Abstractions.DxfInternal.invalidNameChars) >= 0 || global::Microsoft.FSharp.Collections.SeqModule.Exists<char>(global::Melronor.Export.Abstractions.DxfInternal.ControlCharPredicate.Instance, name) || name.Contains(" ") && string.Equals(kind, "attribute tag"))
      {
        cd_ = kind + " name contains characters AutoCAD rejects: " + name;
        
        throw new global::System.ArgumentException(cd_, code);
      }
    }

    /// <summary>
    ///At most 6 decimals, invariant culture.
    ///</summary>
    internal static string fmt(double value)
    {
      // Rounds to 6 places, using Math.Round's default to-even rule at exact midpoints; for
      // example, 1.23456789 becomes 1.234568.
      double cd_ = global::System.Math.Round(value, 6);
      
      double cd_1;
      
      // -0.0 compares equal to 0.0, so this branch also turns negative zero into positive zero.
      // This covers tiny negatives such as -0.0000001 that round to -0.0, and the text is then
      // written as "0.0".
      if (cd_ == 0.0f)
      {
        cd_1 = 0.0f;
      }
      else
      {
        cd_1 = cd_;
      }
      
      double x = cd_1;
      
      // The format keeps at least one decimal and drops trailing zeros after it: 3 gives "3.0",
      // 2.5 gives "2.5", and 1.234568 stays "1.234568".
      return x.ToString("0.0#####", global::Melronor.Export.Abstractions.DxfInternal.invariant);
    }

    /// <summary>
    ///Surveying measurements: 2 decimals, trailing zeros dropped ("454.47").
    ///</summary>
    internal static string fmtMeasure(double value)
    {
      // Rounds to two places before the whole-number test, so 454.467 becomes 454.47 and 12.004
      // becomes 12.0.
      double cd_ = global::System.Math.Round(value, 2);
      
      // After two-place rounding, only exact whole numbers fall inside 0.005 of their nearest
      // integer. They print with no decimal point, so 12.0 gives "12".
      if (global::System.Math.Abs(cd_ - global::System.Math.Round(cd_)) < 0.005)
      {
        double x = global::System.Math.Round(cd_);
        
        return x.ToString("0", global::Melronor.Export.Abstractions.DxfInternal.invariant);
      }
      
      // All other values keep up to two decimals with trailing zeros dropped, so 12.50 gives
      // "12.5".
      return cd_.ToString("0.##", global::Melronor.Export.Abstractions.DxfInternal.invariant);
    }

    /// <summary>
    ///Single-line group-1 text: no raw newlines/tabs, no control chars,
    ///capped at 255 characters.
    ///</summary>
    internal static string textValue(string raw)
    {
      string cd_;

      // Null is treated as empty and yields an empty string.
      if (raw is null)
      {
        cd_ = "";
      }
      else
      {
        cd_ = raw;
      }
      
      string clean = cd_;
      System.Text.StringBuilder cd_1 = new System.Text.StringBuilder(clean.Length);
      int cd_2;
      int i = 0;
      
      // cd_2 is the last index. For an empty string it is -1 and the do-while body is skipped.
      cd_2 = clean.Length - 1;
      
      if (cd_2 >= i)
      {
        do
        {
          char ch = clean[i];
          
          switch (ch)
          {
            // Line breaks and tabs become at most one space, written only after a non-space
            // character. So "a\r\nb" and "a \tb" both give "a b", and a leading newline is
            // dropped. A trailing newline can still leave a final space.
            case '\n':

            case '\r':

            case '\t':
              if (cd_1.Length > 0 && cd_1[cd_1.Length - 1] != ' ')
              {
                cd_1.Append(' ');
              }
              
              break;
            
            default:
              // Any other control character is dropped without leaving a space.
              if (char.IsControl(ch))
              {}
              else
              {
                cd_1.Append(ch);
              }
              
              break;
          }
          
          i = i + 1;
        }
        while (i != cd_2 + 1);
      }
      
      string text = cd_1.ToString();
      
      // Caps the result at 255 UTF-16 code units.
      if (text.Length <= 255)
      {
        return text;
      }
      else if (char.IsHighSurrogate(text[254]))
      {
        return text.Substring(0, 254);
      }
      
      return text.Substring(0, 255);
    }

    /// <summary>
    ///Splits text into chunks of at most 250 characters without breaking a
    ///surrogate pair or leaving an unpaired backslash at a chunk end.
    ///</summary>
    internal static FSharpList<string> SplitTextChunks(string text, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // The unit argument is not read. Chunks are collected in a List and turned into an F# list
      // at the end. Empty text gives an empty list, so mtextChunks returns [""] before calling
      // here.
      System.Collections.Generic.List<string> cd_ = new System.Collections.Generic.List<string>();
      int i = 0;
      
      while (i < text.Length)
      {
        int cd_1 = text.Length - i;
        
        int cd_2;
        
        // Each chunk takes up to 250 characters, and the final chunk takes whatever remains.
        if (250 < cd_1)
        {
          cd_2 = 250;
        }
        else
        {
          cd_2 = cd_1;
        }
        
        int len = cd_2;
        
        // Boundary adjustments apply only when more text follows; the last chunk has no boundary
        // to protect.
        if (i + len < text.Length)
        {
          // A high surrogate at the chunk end has its low half in the next chunk. The chunk
          // shrinks by one so the whole pair starts the next chunk.
          if (char.IsHighSurrogate(text[i + len - 1]))
          {
            len = len - 1;
          }
          else
          {
            cd_1 = 0;
            // Counts the run of backslashes that ends the chunk, reusing cd_1 as the counter.
            int j = i + len - 1;
            
            while (j >= i && text[j] == '\\')
            {
              cd_1 = cd_1 + 1;
              j = j - 1;
            }
            
            // In mtextChunks output every escape is a backslash plus one character, so an odd run
            // means the last backslash's partner is in the next chunk. For example, three trailing
            // backslashes (an escaped backslash, then the first half of \P) make an odd run, and
            // len drops to 249.
            if (cd_1 % 2 == 1)
            {
              len = len - 1;
            }
          }
        }
        
        // len is floored at 1 so each pass consumes at least one character.
        cd_.Add(text.Substring(i, len > 1 ? len : 1));
        int cd_3 = i;
        
        int cd_4;
        
        if (1 < len)
        {
          cd_4 = len;
        }
        else
        {
          cd_4 = 1;
        }
        
        // Advances by the same floored length used for the substring, so the chunks are
        // contiguous, do not overlap, and join back to the input.
        i = cd_3 + cd_4;
      }
      
      return global::Microsoft.FSharp.Collections.SeqModule.ToList<string>(cd_);
    }

    /// <summary>
    ///Fragments for a multi-line MTEXT value: newlines become \P, tabs become
    ///spaces, backslashes and braces escaped, control chars dropped, then the
    ///result is split into chunks of at most 250 characters without breaking
    ///an escape. An empty string yields [""].
    ///</summary>
    internal static FSharpList<string> mtextChunks(string raw)
    {
      string cd_;

      // Null becomes an empty string, and that reaches the [""] result below.
      if (raw is null)
      {
        cd_ = "";
      }
      else
      {
        cd_ = raw;
      }
      
      // CRLF is replaced before a lone CR, so a Windows line break becomes one newline and not
      // two: "a\r\nb" gives a single \P.
      string normalized = cd_.Replace("\r\n", "\n").Replace('\r', '\n');
      // The extra 16 leaves room for the characters that escapes add.
      System.Text.StringBuilder cd_1 = new System.Text.StringBuilder(normalized.Length + 16);
      int cd_2;
      int i = 0;
      
      cd_2 = normalized.Length - 1;
      
      if (cd_2 >= i)
      {
        do
        {
          char ch = normalized[i];
          
          // Offsets from '\t' pick out tab (0) and '\n' (1). The nested switches then test '\\',
          // '{' and '}' in turn.
          switch (ch - '\t')
          {
            case 0:
              // A tab becomes a single space.
              cd_1.Append(' ');
              break;
            
            case 1:
              // A newline becomes the MTEXT paragraph code \P.
              cd_1.Append("\\P");
              break;
            
            default:
              switch (ch - '\\')
              {
                case 0:
                  // A literal backslash is doubled, so every backslash in the output starts a
                  // two-character escape. SplitTextChunks relies on this in its odd-run rule.
                  cd_1.Append("\\\\");
                  break;
                
                default:
                  switch (ch - '{')
                  {
                    case 0:
                      // Braces are escaped with a backslash, so "A{1}" becomes "A\{1\}".
                      cd_1.Append("\\{");
                      break;
                    
                    default:
                      switch (ch - '}')
                      {
                        case 0:
                          cd_1.Append("\\}");
                          break;
                        
                        default:
                          // Other control characters are dropped.
                          if (char.IsControl(ch))
                          {}
                          else
                          {
                            cd_1.Append(ch);
                          }
                          
                          break;
                      }
                      
                      break;
                  }
                  
                  break;
              }
              
              break;
          }
          
          i = i + 1;
        }
        while (i != cd_2 + 1);
      }
      
      string literal = cd_1.ToString();
      
      // An empty result still yields one empty fragment, so callers always receive at least one
      // element.
      if (literal.Length == 0)
      {
        return FSharpList<string>.Cons("", FSharpList<string>.Empty);
      }
      
      // For example, "A{1}\nB" becomes "A\{1\}\PB" and is returned as one chunk because it is
      // shorter than 250 characters.
      return global::Melronor.Export.Abstractions.DxfInternal.SplitTextChunks(literal, null);
    }

    /// <summary>
    ///Map a requested width (mm) to the nearest legal LWPOLYLINE 370 code.
    ///</summary>
    internal static int lineWeightCode(double mm)
    {
      // The finite check runs first because NaN < 0 and NaN > 2.11 are both false, so NaN would
      // slip past the range test.
      global::Melronor.Export.Abstractions.DxfInternal.requireFinite("lineweight", FSharpList<double>.Cons(mm, FSharpList<double>.Empty));
      
      // The range is inclusive: 0.0 and 2.11 pass, while -0.01 and 2.12 throw.
      if (mm < 0.0f || mm > 2.11)
      {
        throw new global::System.ArgumentException("lineweight must be within 0.00..2.11 mm", "EXPORT-E422_DXF_LINEWEIGHT");
      }
      
      // Scales to hundredths with to-even rounding, so 0.25 gives 25 and 0.125 gives 12, since
      // 12.5 rounds to the even neighbour.
      int hundredths = (int)global::System.Math.Round(mm * 100.0);
      // Picks the table entry with the smallest absolute distance to hundredths. F# minBy keeps
      // the earlier element when two entries tie, so table order decides ties.
      int best = global::Microsoft.FSharp.Collections.ArrayModule.MinBy<int, int>(
        global::Microsoft.FSharp.Core.FSharpFunc<int, int>.FromConverter(x => global::System.Math.Abs(x - hundredths)), 
        global::Melronor.Export.Abstractions.DxfInternal.lineWeightCodes);
      
      return best;
    }

    internal static bool ListContains<T>(string value, T e, FSharpList<string> xs1)
    {
      // Linear scan using ordinal string.Equals, so the match is case-sensitive. The empty list
      // returns false at once.
      FSharpList<string> rest = xs1;
      
      while (!(rest.TailOrNull is null))
      {
        if (string.Equals(value, rest.HeadOrDefault))
        {
          return true;
        }
        
        rest = rest.TailOrNull;
      }
      
      return false;
    }

    internal static void validateLayer(DxfLayer layer)
    {
      // Checks run in the order name, colour, linetype, line weight, so only the first failing
      // field is reported.
      global::Melronor.Export.Abstractions.DxfInternal.validateName("EXPORT-E422_DXF_INVALID_NAME", "layer", layer.layerName);
      
      string cd_;
      
      // The colour index must be 1..255 inclusive; 0 and 256 throw with the layer name in the
      // message.
      if (layer.layerColorIndex < 1 || layer.layerColorIndex > 255)
      {
        cd_ = "layer color index must be 1..255: " + layer.layerName;
        
        throw new global::System.ArgumentException(cd_, "EXPORT-E422_DXF_INVALID_COLOR");
      }
      
      string lineType = layer.layerLineType;
      
      // The linetype must appear in DxfR2018Writer.lineTypeNames as an exact, case-sensitive
      // match.
      if (!global::Melronor.Export.Abstractions.DxfInternal.ListContains<string>(lineType, lineType, DxfR2018Writer.lineTypeNames))
      {
        cd_ = "layer linetype is not in the LTYPE table: " + layer.layerLineType;
        
        throw new global::System.ArgumentException(cd_, "EXPORT-E422_DXF_UNKNOWN_LINETYPE");
      }
      
      // Called only for its checks: it throws on a non-finite or out-of-range width, and the
      // returned code is discarded.
      global::Melronor.Export.Abstractions.DxfInternal.lineWeightCode(layer.layerLineWeightMm);
    }

    internal static bool hasWideGlyph(char ch)
    {
      // Tests a single UTF-16 code unit against 4352, so each half of a surrogate pair also
      // returns true.
      return ch >= 4352;
    }

    internal static int CompareLines(global::Melronor.Export.Abstractions.DxfInternal.Entity.ELine thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.ELine objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      // Orders lines by _y1, then _x2, then _y2, returning at the first key that differs. The unit
      // argument is not read.
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      double cd_1 = thisCast._y1;
      
      double item = objCast._y1;
      
      int cd_2;
      
      if (cd_1 < item)
      {
        cd_2 = -1;
      }
      else if (cd_1 > item)
      {
        cd_2 = 1;
      }
      else if (cd_1 == item)
      {
        cd_2 = 0;
      }
      else
      {
        // Reached only when <, > and == are all false, which happens when either value is NaN. The
        // F# generic comparer then decides.
        cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      cd_ = cd_2;
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      cd_1 = thisCast._x2;
      
      item = objCast._x2;
      
      int cd_3;
      
      if (cd_1 < item)
      {
        cd_3 = -1;
      }
      else if (cd_1 > item)
      {
        cd_3 = 1;
      }
      else if (cd_1 == item)
      {
        cd_3 = 0;
      }
      else
      {
        cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      int cd_4 = cd_3;
      
      if (cd_4 < 0)
      {
        return cd_4;
      }
      else if (cd_4 > 0)
      {
        return cd_4;
      }
      else
      {
        System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        cd_1 = thisCast._y2;
        
        item = objCast._y2;
        
        if (cd_1 < item)
        {
          return -1;
        }
        else if (cd_1 > item)
        {
          return 1;
        }
        else if (cd_1 == item)
        {
          return 0;
        }
        
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer_1, cd_1, item);
      }
    }

    internal static int CompareCircles(global::Melronor.Export.Abstractions.DxfInternal.Entity.ECircle thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.ECircle objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      // Orders circles by centre _cx, then _cy, then _radius. Each key uses the same three-way
      // test and NaN fallback as CompareLines.
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      double cd_1 = thisCast._cx;
      
      double item = objCast._cx;
      
      int cd_2;
      
      if (cd_1 < item)
      {
        cd_2 = -1;
      }
      else if (cd_1 > item)
      {
        cd_2 = 1;
      }
      else if (cd_1 == item)
      {
        cd_2 = 0;
      }
      else
      {
        cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      cd_ = cd_2;
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      cd_1 = thisCast._cy;
      
      item = objCast._cy;
      
      int cd_3;
      
      if (cd_1 < item)
      {
        cd_3 = -1;
      }
      else if (cd_1 > item)
      {
        cd_3 = 1;
      }
      else if (cd_1 == item)
      {
        cd_3 = 0;
      }
      else
      {
        cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      int cd_4 = cd_3;
      
      if (cd_4 < 0)
      {
        return cd_4;
      }
      else if (cd_4 > 0)
      {
        return cd_4;
      }
      else
      {
        System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        cd_1 = thisCast._radius;
        
        item = objCast._radius;
        
        if (cd_1 < item)
        {
          return -1;
        }
        else if (cd_1 > item)
        {
          return 1;
        }
        else if (cd_1 == item)
        {
          return 0;
        }
        
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer_1, cd_1, item);
      }
    }

    internal static int CompareArcs(global::Melronor.Export.Abstractions.DxfInternal.Entity.ArcEntity thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.ArcEntity objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      // Orders arcs by _radius, then _startDeg, then _endDeg. ThenCompareArcs puts the centre
      // ahead of these keys.
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      double cd_1 = thisCast._radius;
      
      double item = objCast._radius;
      
      int cd_2;
      
      if (cd_1 < item)
      {
        cd_2 = -1;
      }
      else if (cd_1 > item)
      {
        cd_2 = 1;
      }
      else if (cd_1 == item)
      {
        cd_2 = 0;
      }
      else
      {
        cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      cd_ = cd_2;
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      cd_1 = thisCast._startDeg;
      
      item = objCast._startDeg;
      
      int cd_3;
      
      if (cd_1 < item)
      {
        cd_3 = -1;
      }
      else if (cd_1 > item)
      {
        cd_3 = 1;
      }
      else if (cd_1 == item)
      {
        cd_3 = 0;
      }
      else
      {
        cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      int cd_4 = cd_3;
      
      if (cd_4 < 0)
      {
        return cd_4;
      }
      else if (cd_4 > 0)
      {
        return cd_4;
      }
      else
      {
        System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        cd_1 = thisCast._endDeg;
        
        item = objCast._endDeg;
        
        if (cd_1 < item)
        {
          return -1;
        }
        else if (cd_1 > item)
        {
          return 1;
        }
        else if (cd_1 == item)
        {
          return 0;
        }
        
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer_1, cd_1, item);
      }
    }

    internal static int ThenCompareArcs(global::Melronor.Export.Abstractions.DxfInternal.Entity.ArcEntity thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.ArcEntity objCast, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A positive incoming n is returned unchanged. Zero or negative falls through to _cx, then
      // _cy, then CompareArcs. For n = 0 the full order is centre x, centre y, radius, start
      // angle, end angle.
      if (n > 0)
      {
        return n;
      }
      else
      {
        int cd_;
        System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

        double cd_1 = thisCast._cx;
        
        double item = objCast._cx;
        
        int cd_2;
        
        if (cd_1 < item)
        {
          cd_2 = -1;
        }
        else if (cd_1 > item)
        {
          cd_2 = 1;
        }
        else if (cd_1 == item)
        {
          cd_2 = 0;
        }
        else
        {
          cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
        }
        
        cd_ = cd_2;
        
        if (cd_ < 0)
        {
          return cd_;
        }
        else if (cd_ > 0)
        {
          return cd_;
        }
        
        unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        cd_1 = thisCast._cy;
        
        item = objCast._cy;
        
        int cd_3;
        
        if (cd_1 < item)
        {
          cd_3 = -1;
        }
        else if (cd_1 > item)
        {
          cd_3 = 1;
        }
        else if (cd_1 == item)
        {
          cd_3 = 0;
        }
        else
        {
          cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
        }
        
        int cd_4 = cd_3;
        
        if (cd_4 < 0)
        {
          return cd_4;
        }
        else if (cd_4 > 0)
        {
          return cd_4;
        }
        else
        {
          return global::Melronor.Export.Abstractions.DxfInternal.CompareArcs(thisCast, objCast, null);
        }
      }
    }

    internal static int CompareTexts(global::Melronor.Export.Abstractions.DxfInternal.Entity.EText thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.EText objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      // Orders texts by _rotationDeg, then ordinal _text, then the integer justifications _hJust
      // and _vJust.
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      double cd_1 = thisCast._rotationDeg;
      
      double item = objCast._rotationDeg;
      
      int cd_2;
      
      if (cd_1 < item)
      {
        cd_2 = -1;
      }
      else if (cd_1 > item)
      {
        cd_2 = 1;
      }
      else if (cd_1 == item)
      {
        cd_2 = 0;
      }
      else
      {
        cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      cd_ = cd_2;
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      // Ordinal comparison goes by UTF-16 code units regardless of culture. It can return any
      // negative or positive number, not only -1 or 1.
      int cd_3 = string.CompareOrdinal(thisCast._text, objCast._text);
      
      if (cd_3 < 0)
      {
        return cd_3;
      }
      else if (cd_3 > 0)
      {
        return cd_3;
      }
      else
      {
        unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        int cd_4;
        
        int i = thisCast._hJust;
        
        int item_1 = objCast._hJust;
        
        // The form (a > b) - (a < b) yields exactly -1, 0 or 1, and avoids the overflow that a - b
        // could hit for extreme ints.
        cd_4 = (i > item_1 ? 1 : 0) - (i < item_1 ? 1 : 0);
        
        int cd_5 = cd_4;
        
        if (cd_5 < 0)
        {
          return cd_5;
        }
        else if (cd_5 > 0)
        {
          return cd_5;
        }
        else
        {
          System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          
          i = thisCast._vJust;
          
          item_1 = objCast._vJust;
          
          return (i > item_1 ? 1 : 0) - (i < item_1 ? 1 : 0);
        }
      }
    }

    internal static int ThenCompareTexts(global::Melronor.Export.Abstractions.DxfInternal.Entity.EText thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.EText objCast, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A positive n is returned unchanged. Otherwise _y and _height are compared before
      // CompareTexts, so the full order is y, height, rotation, text, hJust, vJust.
      if (n > 0)
      {
        return n;
      }
      else
      {
        int cd_;
        System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

        double cd_1 = thisCast._y;
        
        double item = objCast._y;
        
        int cd_2;
        
        if (cd_1 < item)
        {
          cd_2 = -1;
        }
        else if (cd_1 > item)
        {
          cd_2 = 1;
        }
        else if (cd_1 == item)
        {
          cd_2 = 0;
        }
        else
        {
          cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
        }
        
        cd_ = cd_2;
        
        if (cd_ < 0)
        {
          return cd_;
        }
        else if (cd_ > 0)
        {
          return cd_;
        }
        else
        {
          System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          
          cd_1 = thisCast._height;
          
          item = objCast._height;
          
          int cd_3;
          
          if (cd_1 < item)
          {
            cd_3 = -1;
          }
          else if (cd_1 > item)
          {
            cd_3 = 1;
          }
          else if (cd_1 == item)
          {
            cd_3 = 0;
          }
          else
          {
            cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer_1, cd_1, item);
          }
          
          int cd_4 = cd_3;
          
          if (cd_4 < 0)
          {
            return cd_4;
          }
          else if (cd_4 > 0)
          {
            return cd_4;
          }
          else
          {
            return global::Melronor.Export.Abstractions.DxfInternal.CompareTexts(thisCast, objCast, null);
          }
        }
      }
    }

    internal static int CompareMTexts(global::Melronor.Export.Abstractions.DxfInternal.Entity.EMText thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.EMText objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      // Orders MTEXT records by _width, then _height, then ordinal _text.
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      double cd_1 = thisCast._width;
      
      double item = objCast._width;
      
      int cd_2;
      
      if (cd_1 < item)
      {
        cd_2 = -1;
      }
      else if (cd_1 > item)
      {
        cd_2 = 1;
      }
      else if (cd_1 == item)
      {
        cd_2 = 0;
      }
      else
      {
        cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      cd_ = cd_2;
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      cd_1 = thisCast._height;
      
      item = objCast._height;
      
      int cd_3;
      
      if (cd_1 < item)
      {
        cd_3 = -1;
      }
      else if (cd_1 > item)
      {
        cd_3 = 1;
      }
      else if (cd_1 == item)
      {
        cd_3 = 0;
      }
      else
      {
        cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
      }
      
      int cd_4 = cd_3;
      
      if (cd_4 < 0)
      {
        return cd_4;
      }
      else if (cd_4 > 0)
      {
        return cd_4;
      }
      else
      {
        System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        return string.CompareOrdinal(thisCast._text, objCast._text);
      }
    }

    internal static int ThenCompareMTexts(global::Melronor.Export.Abstractions.DxfInternal.Entity.EMText thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.EMText objCast, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A positive n is returned unchanged. Otherwise _x and _y are compared before CompareMTexts,
      // giving x, y, width, height, text.
      if (n > 0)
      {
        return n;
      }
      else
      {
        int cd_;
        System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

        double cd_1 = thisCast._x;
        
        double item = objCast._x;
        
        int cd_2;
        
        if (cd_1 < item)
        {
          cd_2 = -1;
        }
        else if (cd_1 > item)
        {
          cd_2 = 1;
        }
        else if (cd_1 == item)
        {
          cd_2 = 0;
        }
        else
        {
          cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
        }
        
        cd_ = cd_2;
        
        if (cd_ < 0)
        {
          return cd_;
        }
        else if (cd_ > 0)
        {
          return cd_;
        }
        else
        {
          System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          
          cd_1 = thisCast._y;
          
          item = objCast._y;
          
          int cd_3;
          
          if (cd_1 < item)
          {
            cd_3 = -1;
          }
          else if (cd_1 > item)
          {
            cd_3 = 1;
          }
          else if (cd_1 == item)
          {
            cd_3 = 0;
          }
          else
          {
            cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer_1, cd_1, item);
          }
          
          int cd_4 = cd_3;
          
          if (cd_4 < 0)
          {
            return cd_4;
          }
          else if (cd_4 > 0)
          {
            return cd_4;
          }
          else
          {
            return global::Melronor.Export.Abstractions.DxfInternal.CompareMTexts(thisCast, objCast, null);
          }
        }
      }
    }

    internal static int CompareSolids(global::Melronor.Export.Abstractions.DxfInternal.Entity.ESolid thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.ESolid objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      // Compares _p2 as an (Item1, Item2) pair and then _p3 the same way. Within each pair, Item2
      // decides only when Item1 ties.
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      System.Tuple<double, double> cd_1 = thisCast._p2;
      
      double cd_2 = cd_1.Item1;
      
      double cd_3 = cd_1.Item2;
      
      cd_1 = objCast._p2;
      
      double item = cd_1.Item1;
      
      double item_1 = cd_1.Item2;
      
      int cd_4;
      
      if (cd_2 < item)
      {
        cd_4 = -1;
      }
      else if (cd_2 > item)
      {
        cd_4 = 1;
      }
      else if (cd_2 == item)
      {
        cd_4 = 0;
      }
      else
      {
        cd_4 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_2, item);
      }
      
      int cd_5 = cd_4;
      
      int cd_6;
      
      // A nonzero Item1 result wins, and only a tie moves on to Item2.
      if (cd_5 != 0)
      {
        cd_6 = cd_5;
      }
      else if (cd_3 < item_1)
      {
        cd_6 = -1;
      }
      else if (cd_3 > item_1)
      {
        cd_6 = 1;
      }
      else if (cd_3 == item_1)
      {
        cd_6 = 0;
      }
      else
      {
        cd_6 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_3, item_1);
      }
      
      cd_ = cd_6;
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      cd_1 = thisCast._p3;
      
      cd_2 = cd_1.Item1;
      
      cd_3 = cd_1.Item2;
      
      cd_1 = objCast._p3;
      
      item = cd_1.Item1;
      
      item_1 = cd_1.Item2;
      
      int cd_7;
      
      if (cd_2 < item)
      {
        cd_7 = -1;
      }
      else if (cd_2 > item)
      {
        cd_7 = 1;
      }
      else if (cd_2 == item)
      {
        cd_7 = 0;
      }
      else
      {
        cd_7 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_2, item);
      }
      
      int cd_8 = cd_7;
      
      if (cd_8 != 0)
      {
        return cd_8;
      }
      else if (cd_3 < item_1)
      {
        return -1;
      }
      else if (cd_3 > item_1)
      {
        return 1;
      }
      else if (cd_3 == item_1)
      {
        return 0;
      }
      
      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_3, item_1);
    }

    internal static int ThenCompareSolids(global::Melronor.Export.Abstractions.DxfInternal.Entity.ESolid thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.ESolid objCast, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A positive n is returned unchanged. Otherwise _p1 is compared as a pair before
      // CompareSolids, so the full order is p1, p2, p3.
      if (n > 0)
      {
        return n;
      }
      else
      {
        int cd_;
        System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

        System.Tuple<double, double> cd_1 = thisCast._p1;
        
        double cd_2 = cd_1.Item1;
        
        double cd_3 = cd_1.Item2;
        
        cd_1 = objCast._p1;
        
        double item = cd_1.Item1;
        
        double item_1 = cd_1.Item2;
        
        int cd_4;
        
        if (cd_2 < item)
        {
          cd_4 = -1;
        }
        else if (cd_2 > item)
        {
          cd_4 = 1;
        }
        else if (cd_2 == item)
        {
          cd_4 = 0;
        }
        else
        {
          cd_4 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_2, item);
        }
        
        int cd_5 = cd_4;
        
        int cd_6;
        
        if (cd_5 != 0)
        {
          cd_6 = cd_5;
        }
        else if (cd_3 < item_1)
        {
          cd_6 = -1;
        }
        else if (cd_3 > item_1)
        {
          cd_6 = 1;
        }
        else if (cd_3 == item_1)
        {
          cd_6 = 0;
        }
        else
        {
          cd_6 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_3, item_1);
        }
        
        cd_ = cd_6;
        
        if (cd_ < 0)
        {
          return cd_;
        }
        else if (cd_ > 0)
        {
          return cd_;
        }
        else
        {
          return global::Melronor.Export.Abstractions.DxfInternal.CompareSolids(thisCast, objCast, null);
        }
      }
    }

    internal static int ThenCompareAttDefs(global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefEntity thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefEntity objCast, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A positive n is returned unchanged. Otherwise it compares _height, then _hJust, then
      // _vJust, and it does not delegate further. CompareAttDefs calls it as its last step.
      if (n > 0)
      {
        return n;
      }
      else
      {
        int cd_;
        System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

        double cd_1 = thisCast._height;
        
        double item = objCast._height;
        
        int cd_2;
        
        if (cd_1 < item)
        {
          cd_2 = -1;
        }
        else if (cd_1 > item)
        {
          cd_2 = 1;
        }
        else if (cd_1 == item)
        {
          cd_2 = 0;
        }
        else
        {
          cd_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_1, item);
        }
        
        cd_ = cd_2;
        
        if (cd_ < 0)
        {
          return cd_;
        }
        else if (cd_ > 0)
        {
          return cd_;
        }
        else
        {
          unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          
          int cd_3;
          
          int i = thisCast._hJust;
          
          int item_1 = objCast._hJust;
          
          cd_3 = (i > item_1 ? 1 : 0) - (i < item_1 ? 1 : 0);
          
          int cd_4 = cd_3;
          
          if (cd_4 < 0)
          {
            return cd_4;
          }
          else if (cd_4 > 0)
          {
            return cd_4;
          }
          else
          {
            System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            
            i = thisCast._vJust;
            
            item_1 = objCast._vJust;
            
            return (i > item_1 ? 1 : 0) - (i < item_1 ? 1 : 0);
          }
        }
      }
    }

    internal static int CompareAttDefs(global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefEntity thisCast, global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefEntity objCast, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int cd_;
      System.Collections.IComparer unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;

      // Orders attribute definitions by ordinal _value, then _x, then _y, then hands off to
      // ThenCompareAttDefs for height and justification.
      cd_ = string.CompareOrdinal(thisCast._value, objCast._value);
      
      if (cd_ < 0)
      {
        return cd_;
      }
      else if (cd_ > 0)
      {
        return cd_;
      }
      
      unboxedGenericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      
      int cd_1;
      
      double cd_2 = thisCast._x;
      
      double item = objCast._x;
      
      int cd_3;
      
      if (cd_2 < item)
      {
        cd_3 = -1;
      }
      else if (cd_2 > item)
      {
        cd_3 = 1;
      }
      else if (cd_2 == item)
      {
        cd_3 = 0;
      }
      else
      {
        cd_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer, cd_2, item);
      }
      
      cd_1 = cd_3;
      
      if (cd_1 < 0)
      {
        return cd_1;
      }
      else if (cd_1 > 0)
      {
        return cd_1;
      }
      else
      {
        System.Collections.IComparer unboxedGenericComparer_1 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        
        cd_2 = thisCast._y;
        
        item = objCast._y;
        
        int cd_4;
        
        if (cd_2 < item)
        {
          cd_4 = -1;
        }
        else if (cd_2 > item)
        {
          cd_4 = 1;
        }
        else if (cd_2 == item)
        {
          cd_4 = 0;
        }
        else
        {
          cd_4 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(unboxedGenericComparer_1, cd_2, item);
        }
        
        int cd_5 = cd_4;
        
        // A negative y result returns here. A result of 0 or 1 is passed on as n:
        // ThenCompareAttDefs returns 1 unchanged and compares its remaining keys only when n is 0.
        if (cd_5 < 0)
        {
          return cd_5;
        }
        else
        {
          return global::Melronor.Export.Abstractions.DxfInternal.ThenCompareAttDefs(thisCast, objCast, cd_5, null);
        }
      }
    }
  }
}
