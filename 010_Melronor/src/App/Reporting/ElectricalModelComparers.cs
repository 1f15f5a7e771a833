/*
 * Gives ordering, equality and hashing helpers for the electrical-model records
 * AddressLayoutDiagnostic, ChannelPosition, ModuleAllocation, KindSizing, DoChannelPair,
 * RackAllocation, PowerBudgetLine and PowerBudget, alongside shared regexes, a metadata key list
 * and a counter. Each comparison walks the record's fields in a fixed order and returns the first
 * nonzero result; long chains are split into segments that hand off to the next only on a tie, and
 * some segments take an n argument carrying an earlier result. Paired variants differ in using
 * LanguagePrimitives.GenericComparer or a caller-supplied IComparer. Hashes fold fields through
 * one shift-and-add step, generally in reverse of compare order, and equality comes in
 * null-checked, unchecked, NaN-aware and plain == forms.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using static Melronor.Export.Abstractions.IoChannelPlan;
using Melronor.Export.Electrical;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Reporting
{
  internal static class ElectricalModelComparers
  {
    /// <summary>
    /// Invariant culture for formatting and parsing that must not change with the user's locale.
    /// DebuggerBrowsable(Never) on this and the statics below only hides them from debugger
    /// variable windows and has no effect on behaviour at run time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Matches the whole string: "%", one of I, Q or M captured as group 1, a literal X, then three
    /// dot-separated digit runs as groups 2 to 4; "%IX0.1.2" yields I, 0, 1 and 2. Without
    /// IgnoreCase the match is case-sensitive, so "%ix0.1.2" fails; CultureInvariant only matters
    /// when case is ignored.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex BitAddressPattern = new Regex("^%([IQM])X(\\d+)\\.(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Same three-number layout with a size letter B, W, D or L captured as group 2 and the numbers
    /// as groups 3 to 5; "%QW1.2.3" yields Q, W, 1, 2, 3. X is not in the size class, so a bit
    /// address can only match BitAddressPattern.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex SizedAddressPattern = new Regex("^%([IQM])([BWDL])(\\d+)\\.(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Two-number form where the X is optional, so both "%I1.2" and "%IX1.2" match with groups I, 1
    /// and 2. A size letter cannot stand in for the X here: "%IB1.2" fails because a digit must
    /// follow the area letter or the X.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ShortBitAddressPattern = new Regex("^%([IQM])X?(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Two-number sized form: "%MD4.0" yields M, D, 4 and 0 as groups 1 to 4. A string with three
    /// numbers fails here and must go through SizedAddressPattern.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ShortSizedAddressPattern = new Regex("^%([IQM])([BWDL])(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex SingleBitAddressPattern = new Regex("^%([IQM])X(\\d+)$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Single-number sized form: "%QB3" yields Q, B and 3; a trailing ".0" makes it fail, since the
    /// pattern is anchored at both ends.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex SingleSizedAddressPattern = new Regex("^%([IQM])([BWDL])(\\d+)$", RegexOptions.CultureInvariant);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex LocalDataTagPattern = new Regex("^LOCAL:(\\d+):([IO])\\.DATA(?:\\.|\\[)(\\d+)\\]?$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches "LOCAL:2:O.CH5DATA" with groups 2, O and 5; there is no separator between the
    /// channel digits and "DATA", and lowercase text fails because matching is case-sensitive.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex LocalChannelDataPattern = new Regex("^LOCAL:(\\d+):([IO])\\.CH(\\d+)DATA$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches X or Y followed by one or more uppercase hexadecimal digits, capturing both parts:
    /// "X1F" yields X and "1F". Lowercase letters fail in either part, so "x1f" and "X1f" do not
    /// match.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex HexNodePattern = new Regex("^([XY])([0-9A-F]+)$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Immutable F# list of 13 key names built by nesting Cons, so the head is "sparePercent" and
    /// enumeration follows the written order down to "issue_date". The keys mix camelCase and
    /// snake_case spellings and are plain strings, so any lookup against them must match each
    /// exactly, case included.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> DrawingMetadataKeys = FSharpList<string>.Cons("sparePercent", FSharpList<string>.Cons("vendor", FSharpList<string>.Cons("partsOverrides", FSharpList<string>.Cons("useInterposingRelay", FSharpList<string>.Cons("language", FSharpList<string>.Cons("drawing_no", FSharpList<string>.Cons("revision", FSharpList<string>.Cons("owner", FSharpList<string>.Cons("title", FSharpList<string>.Cons("drawn_by", FSharpList<string>.Cons("checked_by", FSharpList<string>.Cons("approved_by", FSharpList<string>.Cons("issue_date", FSharpList<string>.Empty)))))))))))));

    /// <summary>
    /// Static and mutable, so a single value is shared by every caller in the process; as a static
    /// int it starts at 0 without an initialiser.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SequenceCounter;

    /// <summary>
    /// Second segment of the AddressLayoutDiagnostic ordering, reached from CompareAddressLayouts
    /// only after code, subcode, severity and channel id tie. It compares logical path, symbol,
    /// kind, address and message with string.CompareOrdinal and returns the first nonzero result
    /// unchanged, so callers must test the sign, not equality with -1 or 1. Both arguments are
    /// dereferenced directly and must be non-null.
    /// </summary>
    internal static int CompareAddressLayoutSecondaryKeys(AddressLayoutDiagnostic @this, AddressLayoutDiagnostic obj, Unit unitVar)
    {
      // string.CompareOrdinal compares UTF-16 code units and orders null before any string,
      // including the empty one. For example "B" against "a" is negative because 66 is below 97,
      // so uppercase text sorts before lowercase.
      int logicalPathOrder = string.CompareOrdinal(@this.logicalPathValue, obj.logicalPathValue);
      int result;
      // The negative and positive branches both return the value as it is; only an exact zero lets
      // the next key be read.
      if (logicalPathOrder < 0)
      {
        result = logicalPathOrder;
      }
      else
      {
        if (logicalPathOrder > 0)
        {
          result = logicalPathOrder;
        }
        else
        {
          int symbolOrder = string.CompareOrdinal(@this.symbolValue, obj.symbolValue);
          if (symbolOrder < 0)
          {
            result = symbolOrder;
          }
          else
          {
            if (symbolOrder > 0)
            {
              result = symbolOrder;
            }
            else
            {
              int kindOrder = string.CompareOrdinal(@this.kindValue, obj.kindValue);
              if (kindOrder < 0)
              {
                result = kindOrder;
              }
              else
              {
                if (kindOrder > 0)
                {
                  result = kindOrder;
                }
                else
                {
                  // The address is compared as text, so "%IX10.0" sorts before "%IX2.0" because
                  // '1' is below '2'; numeric order of the parts plays no role here.
                  int addressOrder = string.CompareOrdinal(@this.addressValue, obj.addressValue);
                  if (addressOrder < 0)
                  {
                    result = addressOrder;
                  }
                  else
                  {
                    if (addressOrder > 0)
                    {
                      result = addressOrder;
                    }
                    else
                    {
                      // Message is the last tie-breaker; when it also ties, the result is 0,
                      // matching AddressLayoutEquals, which tests the same nine strings.
                      result = string.CompareOrdinal(@this.messageValue, obj.messageValue);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    internal static int CompareAddressLayouts(AddressLayoutDiagnostic @this, AddressLayoutDiagnostic obj, Unit unitVar)
    {
      int result;
      if (obj != null)
      {
        // Code is the most significant key and is compared as text: codes "E10" and "E2" order by
        // character, so "E10" comes first.
        int codeOrder = string.CompareOrdinal(@this.codeValue, obj.codeValue);
        if (codeOrder < 0)
        {
          result = codeOrder;
        }
        else
        {
          if (codeOrder > 0)
          {
            result = codeOrder;
          }
          else
          {
            int subcodeOrder = string.CompareOrdinal(@this.subcodeValue, obj.subcodeValue);
            if (subcodeOrder < 0)
            {
              result = subcodeOrder;
            }
            else
            {
              if (subcodeOrder > 0)
              {
                result = subcodeOrder;
              }
              else
              {
                // Severity is compared as plain text, so its order is by code unit rather than by
                // any rank the strings may name.
                int severityOrder = string.CompareOrdinal(@this.severityValue, obj.severityValue);
                if (severityOrder < 0)
                {
                  result = severityOrder;
                }
                else
                {
                  if (severityOrder > 0)
                  {
                    result = severityOrder;
                  }
                  else
                  {
                    int channelIdOrder = string.CompareOrdinal(@this.channelIdValue, obj.channelIdValue);
                    if (channelIdOrder < 0)
                    {
                      result = channelIdOrder;
                    }
                    else
                    {
                      if (channelIdOrder > 0)
                      {
                        result = channelIdOrder;
                      }
                      else
                      {
                        // All four primary keys tie at this point, so the five remaining string
                        // fields decide.
                        result = CompareAddressLayoutSecondaryKeys(@this, obj, null);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        // Positive for null, placing null first in ascending order; this is the only case where
        // obj's fields are not read.
        result = 1;
      }
      return result;
    }

    /// <summary>
    /// Same five-key tail as CompareAddressLayoutSecondaryKeys, used from
    /// CompareAddressLayoutsFromObject. A change to the key order has to be made in both methods,
    /// or ordering through the typed entry and through the object entry will disagree.
    /// </summary>
    internal static int CompareAddressLayoutSecondaryKeysDirect(AddressLayoutDiagnostic @this, AddressLayoutDiagnostic objTemp, Unit unitVar)
    {
      int logicalPathOrder = string.CompareOrdinal(@this.logicalPathValue, objTemp.logicalPathValue);
      int result;
      if (logicalPathOrder < 0)
      {
        result = logicalPathOrder;
      }
      else
      {
        if (logicalPathOrder > 0)
        {
          result = logicalPathOrder;
        }
        else
        {
          int symbolOrder = string.CompareOrdinal(@this.symbolValue, objTemp.symbolValue);
          if (symbolOrder < 0)
          {
            result = symbolOrder;
          }
          else
          {
            if (symbolOrder > 0)
            {
              result = symbolOrder;
            }
            else
            {
              int kindOrder = string.CompareOrdinal(@this.kindValue, objTemp.kindValue);
              if (kindOrder < 0)
              {
                result = kindOrder;
              }
              else
              {
                if (kindOrder > 0)
                {
                  result = kindOrder;
                }
                else
                {
                  int addressOrder = string.CompareOrdinal(@this.addressValue, objTemp.addressValue);
                  if (addressOrder < 0)
                  {
                    result = addressOrder;
                  }
                  else
                  {
                    if (addressOrder > 0)
                    {
                      result = addressOrder;
                    }
                    else
                    {
                      result = string.CompareOrdinal(@this.messageValue, objTemp.messageValue);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Object-typed entry: obj is only type-tested, while every field is read from objTemp, so the
    /// caller must pass the same instance again as objTemp. Key order otherwise matches
    /// CompareAddressLayouts.
    /// </summary>
    internal static int CompareAddressLayoutsFromObject(AddressLayoutDiagnostic @this, object obj, AddressLayoutDiagnostic objTemp, Unit unitVar)
    {
      int result;
      // The is test is false both for null and for any other type, so both reach the else branch
      // and give 1, placing @this after them.
      if (obj is AddressLayoutDiagnostic)
      {
        int codeOrder = string.CompareOrdinal(@this.codeValue, objTemp.codeValue);
        if (codeOrder < 0)
        {
          result = codeOrder;
        }
        else
        {
          if (codeOrder > 0)
          {
            result = codeOrder;
          }
          else
          {
            int subcodeOrder = string.CompareOrdinal(@this.subcodeValue, objTemp.subcodeValue);
            if (subcodeOrder < 0)
            {
              result = subcodeOrder;
            }
            else
            {
              if (subcodeOrder > 0)
              {
                result = subcodeOrder;
              }
              else
              {
                int severityOrder = string.CompareOrdinal(@this.severityValue, objTemp.severityValue);
                if (severityOrder < 0)
                {
                  result = severityOrder;
                }
                else
                {
                  if (severityOrder > 0)
                  {
                    result = severityOrder;
                  }
                  else
                  {
                    int channelIdOrder = string.CompareOrdinal(@this.channelIdValue, objTemp.channelIdValue);
                    if (channelIdOrder < 0)
                    {
                      result = channelIdOrder;
                    }
                    else
                    {
                      if (channelIdOrder > 0)
                      {
                        result = channelIdOrder;
                      }
                      else
                      {
                        // With the four primary keys tied, the direct tail decides using objTemp.
                        result = CompareAddressLayoutSecondaryKeysDirect(@this, objTemp, null);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        result = 1;
      }
      return result;
    }

    /// <summary>
    /// Hashes the nine fields AddressLayoutEquals compares, so equal diagnostics hash alike. Fields
    /// are folded from message back to code, the reverse of the compare order, and a null string
    /// contributes 0.
    /// </summary>
    internal static int HashAddressLayout(AddressLayoutDiagnostic @this, Unit unitVar)
    {
      // Starting at 0 makes the first step reduce to the constant plus the message hash; with a
      // null message the result after one step is -1640531527 + 0 = -1640531527.
      int hash = 0;
      int textHash;
      string text = @this.messageValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        // string.GetHashCode can differ between processes, so these hashes suit in-memory tables
        // and should not be stored or compared across runs.
        textHash = text.GetHashCode();
      }
      // Each step adds the field hash, hash shifted left by 6 and hash shifted right by 2 to a
      // fixed constant; the shifts move earlier contributions into other bits, so swapping two
      // field values usually changes the result. C# int arithmetic is unchecked by default, so
      // sums wrap rather than throw, and >> on an int keeps the sign bit.
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.addressValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.kindValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.symbolValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.logicalPathValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.channelIdValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.severityValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.subcodeValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.codeValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      // Code is folded last, so of the nine fields its hash is shifted least before the value is
      // returned.
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Ordinal field-by-field equality over the nine strings the comparers use, stopping at the
    /// first mismatch; static string.Equals counts two nulls as equal. There is no null test on
    /// obj, so a null obj throws NullReferenceException when its code field is read.
    /// </summary>
    internal static bool AddressLayoutEquals(AddressLayoutDiagnostic @this, AddressLayoutDiagnostic obj, Unit unitVar)
    {
      return string.Equals(@this.codeValue, obj.codeValue) && string.Equals(@this.subcodeValue, obj.subcodeValue) && string.Equals(@this.severityValue, obj.severityValue) && string.Equals(@this.channelIdValue, obj.channelIdValue) && string.Equals(@this.logicalPathValue, obj.logicalPathValue) && string.Equals(@this.symbolValue, obj.symbolValue) && string.Equals(@this.kindValue, obj.kindValue) && string.Equals(@this.addressValue, obj.addressValue) && string.Equals(@this.messageValue, obj.messageValue);
    }

    /// <summary>
    /// Null-tolerant form of AddressLayoutEquals with the same field list, so any change to that
    /// list must be made in both.
    /// </summary>
    internal static bool AddressLayoutEqualsChecked(AddressLayoutDiagnostic @this, AddressLayoutDiagnostic obj, Unit unitVar)
    {
      bool result;
      // A null obj gives false instead of throwing; @this is still dereferenced.
      if (obj != null)
      {
        result = (string.Equals(@this.codeValue, obj.codeValue) && string.Equals(@this.subcodeValue, obj.subcodeValue) && string.Equals(@this.severityValue, obj.severityValue) && string.Equals(@this.channelIdValue, obj.channelIdValue) && string.Equals(@this.logicalPathValue, obj.logicalPathValue) && string.Equals(@this.symbolValue, obj.symbolValue) && string.Equals(@this.kindValue, obj.kindValue) && string.Equals(@this.addressValue, obj.addressValue) && string.Equals(@this.messageValue, obj.messageValue));
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Last segment of the ChannelPosition ordering, reached from CompareChannelPositionFlags after
    /// every earlier key ties. Terminal strip, terminal, wire number and wire spec are compared
    /// ordinally, then the optional relay tag decides through F# generic comparison.
    /// </summary>
    internal static int CompareChannelPositionLabels(ChannelPosition @this, ChannelPosition obj, Unit unitVar)
    {
      int terminalStripOrder = string.CompareOrdinal(@this.terminalStripValue, obj.terminalStripValue);
      int result;
      if (terminalStripOrder < 0)
      {
        result = terminalStripOrder;
      }
      else
      {
        if (terminalStripOrder > 0)
        {
          result = terminalStripOrder;
        }
        else
        {
          int terminalOrder = string.CompareOrdinal(@this.terminalValue, obj.terminalValue);
          if (terminalOrder < 0)
          {
            result = terminalOrder;
          }
          else
          {
            if (terminalOrder > 0)
            {
              result = terminalOrder;
            }
            else
            {
              int wireNumberOrder = string.CompareOrdinal(@this.wireNumberValue, obj.wireNumberValue);
              if (wireNumberOrder < 0)
              {
                result = wireNumberOrder;
              }
              else
              {
                if (wireNumberOrder > 0)
                {
                  result = wireNumberOrder;
                }
                else
                {
                  int wireSpecOrder = string.CompareOrdinal(@this.wireSpecValue, obj.wireSpecValue);
                  if (wireSpecOrder < 0)
                  {
                    result = wireSpecOrder;
                  }
                  else
                  {
                    if (wireSpecOrder > 0)
                    {
                      result = wireSpecOrder;
                    }
                    else
                    {
                      // relayTagValue is an FSharpOption<string>; F# generic comparison puts None
                      // before Some and orders two Some values by their strings, so a position
                      // without a relay tag sorts before one with any tag.
                      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.relayTagValue, obj.relayTagValue);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Third segment of the ChannelPosition ordering, covering address basis, the layout-confirmed
    /// flag, the optional diagnostic code and the optional pair id before
    /// CompareChannelPositionLabels. The n argument carries the previous segment's result.
    /// </summary>
    internal static int CompareChannelPositionFlags(ChannelPosition @this, ChannelPosition obj, int n, Unit unitVar)
    {
      int result;
      // Only n > 0 returns early; zero or a negative n falls through to the field comparisons, so
      // a caller must settle negative results itself before calling.
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int addressBasisOrder = string.CompareOrdinal(@this.addressBasisValue, obj.addressBasisValue);
        if (addressBasisOrder < 0)
        {
          result = addressBasisOrder;
        }
        else
        {
          if (addressBasisOrder > 0)
          {
            result = addressBasisOrder;
          }
          else
          {
            // Booleans map to 1 and 0 and are subtracted, so false sorts before true: @this false
            // against obj true gives 0 - 1 = -1.
            int confirmedOrder = (@this.layoutConfirmedValue ? 1 : 0) - (obj.layoutConfirmedValue ? 1 : 0);
            if (confirmedOrder < 0)
            {
              result = confirmedOrder;
            }
            else
            {
              if (confirmedOrder > 0)
              {
                result = confirmedOrder;
              }
              else
              {
                // Optional diagnostic codes: a position with None sorts before one carrying any
                // code, and two codes compare as strings.
                int diagnosticCodeOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.diagnosticCodeOptValue, obj.diagnosticCodeOptValue);
                if (diagnosticCodeOrder < 0)
                {
                  result = diagnosticCodeOrder;
                }
                else
                {
                  if (diagnosticCodeOrder > 0)
                  {
                    result = diagnosticCodeOrder;
                  }
                  else
                  {
                    // Pair id follows the same option rule, None first.
                    int pairIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.pairIdValue, obj.pairIdValue);
                    if (pairIdOrder < 0)
                    {
                      result = pairIdOrder;
                    }
                    else
                    {
                      if (pairIdOrder > 0)
                      {
                        result = pairIdOrder;
                      }
                      else
                      {
                        // All flag fields tie, so the terminal and wire labels decide.
                        result = CompareChannelPositionLabels(@this, obj, null);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Second segment of the ChannelPosition ordering: after the n test it orders by channel
    /// number, designation, status and the optional row, then passes the row result on to
    /// CompareChannelPositionFlags. CompareChannelPositionOrder calls it with pinOrder only once
    /// that is 0, so on that path the comparison always proceeds.
    /// </summary>
    internal static int CompareChannelPositionIndexes(ChannelPosition @this, ChannelPosition obj, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        // (a > b) - (a < b) yields exactly -1, 0 or 1 and cannot overflow, unlike a - b: channel
        // int.MinValue against 1 gives 0 - 1 = -1, whereas subtraction would wrap to int.MaxValue
        // and flip the order.
        int channelOrder = (@this.channelValue > obj.channelValue ? 1 : 0) - (@this.channelValue < obj.channelValue ? 1 : 0);
        if (channelOrder < 0)
        {
          result = channelOrder;
        }
        else
        {
          if (channelOrder > 0)
          {
            result = channelOrder;
          }
          else
          {
            int designationOrder = string.CompareOrdinal(@this.designationValue, obj.designationValue);
            if (designationOrder < 0)
            {
              result = designationOrder;
            }
            else
            {
              if (designationOrder > 0)
              {
                result = designationOrder;
              }
              else
              {
                int statusOrder = string.CompareOrdinal(@this.statusValue, obj.statusValue);
                if (statusOrder < 0)
                {
                  result = statusOrder;
                }
                else
                {
                  if (statusOrder > 0)
                  {
                    result = statusOrder;
                  }
                  else
                  {
                    // rowValue is an FSharpOption<IoChannelRow> compared with F# generic
                    // comparison, so None sorts before Some and two present rows are compared by
                    // generic comparison of the row values.
                    int rowOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<IoChannelRow>>(LanguagePrimitives.GenericComparer, @this.rowValue, obj.rowValue);
                    if (rowOrder < 0)
                    {
                      result = rowOrder;
                    }
                    else
                    {
                      // rowOrder is 0 or positive here; a positive value makes
                      // CompareChannelPositionFlags return it unchanged, so the row still outranks
                      // the flag fields.
                      result = CompareChannelPositionFlags(@this, obj, rowOrder, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Top of the ChannelPosition ordering: kind text, then rack, slot and pin ascending, then the
    /// Indexes, Flags and Labels segments in turn. For two positions of the same kind in rack 1,
    /// slot 2 against slot 3 gives -1 at the slot step and no later field is read.
    /// </summary>
    internal static int CompareChannelPositionOrder(ChannelPosition @this, ChannelPosition obj, Unit unitVar)
    {
      int kindOrder = string.CompareOrdinal(@this.kindValue, obj.kindValue);
      int result;
      if (kindOrder < 0)
      {
        result = kindOrder;
      }
      else
      {
        if (kindOrder > 0)
        {
          result = kindOrder;
        }
        else
        {
          // Rack, slot and pin use the overflow-free sign form, so extreme values such as negative
          // numbers still order correctly.
          int rackOrder = (@this.rackValue > obj.rackValue ? 1 : 0) - (@this.rackValue < obj.rackValue ? 1 : 0);
          if (rackOrder < 0)
          {
            result = rackOrder;
          }
          else
          {
            if (rackOrder > 0)
            {
              result = rackOrder;
            }
            else
            {
              int slotOrder = (@this.slotValue > obj.slotValue ? 1 : 0) - (@this.slotValue < obj.slotValue ? 1 : 0);
              if (slotOrder < 0)
              {
                result = slotOrder;
              }
              else
              {
                if (slotOrder > 0)
                {
                  result = slotOrder;
                }
                else
                {
                  int pinOrder = (@this.pinValue > obj.pinValue ? 1 : 0) - (@this.pinValue < obj.pinValue ? 1 : 0);
                  if (pinOrder < 0)
                  {
                    result = pinOrder;
                  }
                  else
                  {
                    if (pinOrder > 0)
                    {
                      result = pinOrder;
                    }
                    else
                    {
                      // pinOrder is 0 in this branch, so passing it as n never short-circuits the
                      // next segment.
                      result = CompareChannelPositionIndexes(@this, obj, pinOrder, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Same keys and order as CompareChannelPositionLabels, but the relay tag option is compared
    /// with the caller's comp instead of LanguagePrimitives.GenericComparer. Strings still go
    /// through string.CompareOrdinal whatever comp is, so in this chain comp affects only option
    /// and row values.
    /// </summary>
    internal static int CompareChannelPositionLabelsWith(IComparer comp, ChannelPosition @this, ChannelPosition objTemp, Unit unitVar)
    {
      int terminalStripOrder = string.CompareOrdinal(@this.terminalStripValue, objTemp.terminalStripValue);
      int result;
      if (terminalStripOrder < 0)
      {
        result = terminalStripOrder;
      }
      else
      {
        if (terminalStripOrder > 0)
        {
          result = terminalStripOrder;
        }
        else
        {
          int terminalOrder = string.CompareOrdinal(@this.terminalValue, objTemp.terminalValue);
          if (terminalOrder < 0)
          {
            result = terminalOrder;
          }
          else
          {
            if (terminalOrder > 0)
            {
              result = terminalOrder;
            }
            else
            {
              int wireNumberOrder = string.CompareOrdinal(@this.wireNumberValue, objTemp.wireNumberValue);
              if (wireNumberOrder < 0)
              {
                result = wireNumberOrder;
              }
              else
              {
                if (wireNumberOrder > 0)
                {
                  result = wireNumberOrder;
                }
                else
                {
                  int wireSpecOrder = string.CompareOrdinal(@this.wireSpecValue, objTemp.wireSpecValue);
                  if (wireSpecOrder < 0)
                  {
                    result = wireSpecOrder;
                  }
                  else
                  {
                    if (wireSpecOrder > 0)
                    {
                      result = wireSpecOrder;
                    }
                    else
                    {
                      // Option comparison here follows comp, so a comparer with different rules
                      // for None or for strings changes only this last key.
                      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.relayTagValue, objTemp.relayTagValue);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareChannelPositionFlags that uses comp for the diagnostic code and pair id
    /// options; the n rule is the same, with only a positive n returned directly.
    /// </summary>
    internal static int CompareChannelPositionFlagsWith(IComparer comp, ChannelPosition @this, ChannelPosition objTemp, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int addressBasisOrder = string.CompareOrdinal(@this.addressBasisValue, objTemp.addressBasisValue);
        if (addressBasisOrder < 0)
        {
          result = addressBasisOrder;
        }
        else
        {
          if (addressBasisOrder > 0)
          {
            result = addressBasisOrder;
          }
          else
          {
            // False still sorts before true, independent of comp.
            int confirmedOrder = (@this.layoutConfirmedValue ? 1 : 0) - (objTemp.layoutConfirmedValue ? 1 : 0);
            if (confirmedOrder < 0)
            {
              result = confirmedOrder;
            }
            else
            {
              if (confirmedOrder > 0)
              {
                result = confirmedOrder;
              }
              else
              {
                int diagnosticCodeOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.diagnosticCodeOptValue, objTemp.diagnosticCodeOptValue);
                if (diagnosticCodeOrder < 0)
                {
                  result = diagnosticCodeOrder;
                }
                else
                {
                  if (diagnosticCodeOrder > 0)
                  {
                    result = diagnosticCodeOrder;
                  }
                  else
                  {
                    int pairIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.pairIdValue, objTemp.pairIdValue);
                    if (pairIdOrder < 0)
                    {
                      result = pairIdOrder;
                    }
                    else
                    {
                      if (pairIdOrder > 0)
                      {
                        result = pairIdOrder;
                      }
                      else
                      {
                        result = CompareChannelPositionLabelsWith(comp, @this, objTemp, null);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareChannelPositionIndexes that compares the row option with comp. Keys and
    /// their order must stay in step with the typed variant, or sorting through different entry
    /// points will disagree.
    /// </summary>
    internal static int CompareChannelPositionIndexesWith(IComparer comp, ChannelPosition @this, ChannelPosition objTemp, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int channelOrder = (@this.channelValue > objTemp.channelValue ? 1 : 0) - (@this.channelValue < objTemp.channelValue ? 1 : 0);
        if (channelOrder < 0)
        {
          result = channelOrder;
        }
        else
        {
          if (channelOrder > 0)
          {
            result = channelOrder;
          }
          else
          {
            int designationOrder = string.CompareOrdinal(@this.designationValue, objTemp.designationValue);
            if (designationOrder < 0)
            {
              result = designationOrder;
            }
            else
            {
              if (designationOrder > 0)
              {
                result = designationOrder;
              }
              else
              {
                int statusOrder = string.CompareOrdinal(@this.statusValue, objTemp.statusValue);
                if (statusOrder < 0)
                {
                  result = statusOrder;
                }
                else
                {
                  if (statusOrder > 0)
                  {
                    result = statusOrder;
                  }
                  else
                  {
                    // A negative row result returns at once; zero or positive goes on to the flags
                    // segment exactly as in the typed variant.
                    int rowOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<IoChannelRow>>(comp, @this.rowValue, objTemp.rowValue);
                    if (rowOrder < 0)
                    {
                      result = rowOrder;
                    }
                    else
                    {
                      result = CompareChannelPositionFlagsWith(comp, @this, objTemp, rowOrder, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Comparer-taking entry point for ChannelPosition with the same kind, rack, slot, pin sequence
    /// as CompareChannelPositionOrder and the same hand-off into the With segments.
    /// </summary>
    internal static int CompareChannelPositionOrderWith(IComparer comp, ChannelPosition @this, ChannelPosition objTemp, Unit unitVar)
    {
      int kindOrder = string.CompareOrdinal(@this.kindValue, objTemp.kindValue);
      int result;
      if (kindOrder < 0)
      {
        result = kindOrder;
      }
      else
      {
        if (kindOrder > 0)
        {
          result = kindOrder;
        }
        else
        {
          int rackOrder = (@this.rackValue > objTemp.rackValue ? 1 : 0) - (@this.rackValue < objTemp.rackValue ? 1 : 0);
          if (rackOrder < 0)
          {
            result = rackOrder;
          }
          else
          {
            if (rackOrder > 0)
            {
              result = rackOrder;
            }
            else
            {
              int slotOrder = (@this.slotValue > objTemp.slotValue ? 1 : 0) - (@this.slotValue < objTemp.slotValue ? 1 : 0);
              if (slotOrder < 0)
              {
                result = slotOrder;
              }
              else
              {
                if (slotOrder > 0)
                {
                  result = slotOrder;
                }
                else
                {
                  int pinOrder = (@this.pinValue > objTemp.pinValue ? 1 : 0) - (@this.pinValue < objTemp.pinValue ? 1 : 0);
                  if (pinOrder < 0)
                  {
                    result = pinOrder;
                  }
                  else
                  {
                    if (pinOrder > 0)
                    {
                      result = pinOrder;
                    }
                    else
                    {
                      // pinOrder is 0 here, so the indexes segment always runs its own keys.
                      result = CompareChannelPositionIndexesWith(comp, @this, objTemp, pinOrder, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Folds seventeen fields in reverse of compare order, from the relay tag down to kind; these
    /// are the same seventeen that ChannelPositionEqualsWith tests, so positions it calls equal
    /// hash alike when comp hashes equal options alike. Options and the row go through comp,
    /// strings through string.GetHashCode with 0 for null, and ints and booleans are added
    /// directly.
    /// </summary>
    internal static int HashChannelPosition(IEqualityComparer comp, ChannelPosition @this, Unit unitVar)
    {
      int hash = 0;
      // Optional values are hashed with comp through GenericHashWithComparerIntrinsic, so their
      // hash follows the same comparer that equality uses for them.
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.relayTagValue) + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.wireSpecValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.wireNumberValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.terminalValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.terminalStripValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.pairIdValue) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.diagnosticCodeOptValue) + ((hash << 6) + (hash >> 2)));
      // The confirmed flag contributes 1 for true and 0 for false, so two positions differing only
      // in this flag differ by one at this step before later shifts spread it.
      hash = -1640531527 + ((@this.layoutConfirmedValue ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      text = @this.addressBasisValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<IoChannelRow>>(comp, @this.rowValue) + ((hash << 6) + (hash >> 2)));
      text = @this.statusValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.designationValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      // Integers are added as their own value: channel 3 against channel 4 differs by one at this
      // step, and the following pin, slot, rack and kind steps spread that difference across the
      // bits.
      hash = -1640531527 + (@this.channelValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.pinValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.slotValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.rackValue + ((hash << 6) + (hash >> 2)));
      text = @this.kindValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Tail of ChannelPosition equality covering address basis, layout flag, the two optional codes
    /// and the four label strings plus relay tag; options use comp, so its equality rules apply to
    /// them. obj is read without a null test, relying on ChannelPositionEqualsWith to check first.
    /// </summary>
    internal static bool ChannelPositionLabelsEqual(ChannelPosition @this, ChannelPosition obj, IEqualityComparer comp, Unit unitVar)
    {
      return string.Equals(@this.addressBasisValue, obj.addressBasisValue) && @this.layoutConfirmedValue == obj.layoutConfirmedValue && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.diagnosticCodeOptValue, obj.diagnosticCodeOptValue) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.pairIdValue, obj.pairIdValue) && string.Equals(@this.terminalStripValue, obj.terminalStripValue) && string.Equals(@this.terminalValue, obj.terminalValue) && string.Equals(@this.wireNumberValue, obj.wireNumberValue) && string.Equals(@this.wireSpecValue, obj.wireSpecValue) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.relayTagValue, obj.relayTagValue);
    }

    /// <summary>
    /// Returns false for a null obj, then checks kind and the integer fields before designation,
    /// status, the row and ChannelPositionLabelsEqual, stopping at the first difference, so most
    /// unequal positions are rejected cheaply.
    /// </summary>
    internal static bool ChannelPositionEqualsWith(ChannelPosition @this, ChannelPosition obj, IEqualityComparer comp, Unit unitVar)
    {
      return obj != null && string.Equals(@this.kindValue, obj.kindValue) && @this.rackValue == obj.rackValue && @this.slotValue == obj.slotValue && @this.pinValue == obj.pinValue && @this.channelValue == obj.channelValue && string.Equals(@this.designationValue, obj.designationValue) && string.Equals(@this.statusValue, obj.statusValue) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<IoChannelRow>>(comp, @this.rowValue, obj.rowValue) && ChannelPositionLabelsEqual(@this, obj, comp, null);
    }

    /// <summary>
    /// Checks the row and the nine label and flag fields with F# ER equality, which counts NaN as
    /// equal to NaN wherever generic equality meets a float inside these values. Kind, rack, slot,
    /// pin, channel, designation and status are not tested here, and obj must be non-null.
    /// </summary>
    internal static bool ChannelPositionStructuralEquals(ChannelPosition @this, ChannelPosition obj, Unit unitVar)
    {
      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<IoChannelRow>>(@this.rowValue, obj.rowValue) && string.Equals(@this.addressBasisValue, obj.addressBasisValue) && @this.layoutConfirmedValue == obj.layoutConfirmedValue && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.diagnosticCodeOptValue, obj.diagnosticCodeOptValue) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.pairIdValue, obj.pairIdValue) && string.Equals(@this.terminalStripValue, obj.terminalStripValue) && string.Equals(@this.terminalValue, obj.terminalValue) && string.Equals(@this.wireNumberValue, obj.wireNumberValue) && string.Equals(@this.wireSpecValue, obj.wireSpecValue) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.relayTagValue, obj.relayTagValue);
    }

    /// <summary>
    /// Orders ModuleAllocation values: a positive n is returned, otherwise module index,
    /// designation, selected module and the channel list decide. Kind, rack and slot, which
    /// HashModuleAllocation includes, are not compared here, so any ordering on them can only
    /// arrive through n; zero or negative n falls through.
    /// </summary>
    internal static int CompareModuleAllocations(ModuleAllocation @this, ModuleAllocation obj, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        // Fetched once and reused for both the module and the channel list comparisons below.
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        int moduleIndexOrder = (@this.moduleIndexValue > obj.moduleIndexValue ? 1 : 0) - (@this.moduleIndexValue < obj.moduleIndexValue ? 1 : 0);
        if (moduleIndexOrder < 0)
        {
          result = moduleIndexOrder;
        }
        else
        {
          if (moduleIndexOrder > 0)
          {
            result = moduleIndexOrder;
          }
          else
          {
            int designationOrder = string.CompareOrdinal(@this.designationValue, obj.designationValue);
            if (designationOrder < 0)
            {
              result = designationOrder;
            }
            else
            {
              if (designationOrder > 0)
              {
                result = designationOrder;
              }
              else
              {
                SelectedIoModule selectedIoModule = @this.moduleValue;
                SelectedIoModule otherModule = obj.moduleValue;
                // moduleValue must be non-null because CompareTo is called on it directly; the
                // selected module's own comparer-taking comparison decides this key.
                int moduleOrder = selectedIoModule.CompareTo(otherModule, genericComparer);
                if (moduleOrder < 0)
                {
                  result = moduleOrder;
                }
                else
                {
                  if (moduleOrder > 0)
                  {
                    result = moduleOrder;
                  }
                  else
                  {
                    FSharpList<ChannelPosition> channels = @this.channelsValue;
                    FSharpList<ChannelPosition> otherChannels = obj.channelsValue;
                    // F# lists compare element by element with the given comparer, and when one
                    // list is a prefix of the other the shorter sorts first, so [a] comes before
                    // [a; b] and an empty list before any non-empty one.
                    result = channels.CompareTo(otherChannels, genericComparer);
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareModuleAllocations with comp passed into the module and list comparisons;
    /// the n rule and key order are the same.
    /// </summary>
    internal static int CompareModuleAllocationsWith(IComparer comp, ModuleAllocation @this, ModuleAllocation objTemp, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int moduleIndexOrder = (@this.moduleIndexValue > objTemp.moduleIndexValue ? 1 : 0) - (@this.moduleIndexValue < objTemp.moduleIndexValue ? 1 : 0);
        if (moduleIndexOrder < 0)
        {
          result = moduleIndexOrder;
        }
        else
        {
          if (moduleIndexOrder > 0)
          {
            result = moduleIndexOrder;
          }
          else
          {
            int designationOrder = string.CompareOrdinal(@this.designationValue, objTemp.designationValue);
            if (designationOrder < 0)
            {
              result = designationOrder;
            }
            else
            {
              if (designationOrder > 0)
              {
                result = designationOrder;
              }
              else
              {
                SelectedIoModule selectedIoModule = @this.moduleValue;
                SelectedIoModule otherModule = objTemp.moduleValue;
                // comp is handed to the module's CompareTo, so any change in comparer rules
                // reaches the nested fields as well.
                int moduleOrder = selectedIoModule.CompareTo(otherModule, comp);
                if (moduleOrder < 0)
                {
                  result = moduleOrder;
                }
                else
                {
                  if (moduleOrder > 0)
                  {
                    result = moduleOrder;
                  }
                  else
                  {
                    FSharpList<ChannelPosition> channels = @this.channelsValue;
                    FSharpList<ChannelPosition> otherChannels = objTemp.channelsValue;
                    result = channels.CompareTo(otherChannels, comp);
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Folds channels and module through comp, then designation, module index, slot, rack and kind;
    /// strings use string.GetHashCode with 0 for null.
    /// </summary>
    internal static int HashModuleAllocation(IEqualityComparer comp, ModuleAllocation @this, Unit unitVar)
    {
      int hash = 0;
      // channelsValue must be non-null because GetHashCode is called on it; an F# empty list is a
      // non-null object, so an empty channel list is fine.
      hash = -1640531527 + (@this.channelsValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.moduleValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.designationValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.moduleIndexValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.slotValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.rackValue + ((hash << 6) + (hash >> 2)));
      text = @this.kindValue;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Second segment of KindSizing ordering, reached after used, target, width and count tie:
    /// capacity, spare and pairing gap ascending, then the module selection through its CompareTo
    /// with LanguagePrimitives.GenericComparer.
    /// </summary>
    internal static int CompareKindSizingPrimary(KindSizing @this, KindSizing obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int capacityOrder = (@this.capacityValue > obj.capacityValue ? 1 : 0) - (@this.capacityValue < obj.capacityValue ? 1 : 0);
      int result;
      if (capacityOrder < 0)
      {
        result = capacityOrder;
      }
      else
      {
        if (capacityOrder > 0)
        {
          result = capacityOrder;
        }
        else
        {
          int spareOrder = (@this.spareValue > obj.spareValue ? 1 : 0) - (@this.spareValue < obj.spareValue ? 1 : 0);
          if (spareOrder < 0)
          {
            result = spareOrder;
          }
          else
          {
            if (spareOrder > 0)
            {
              result = spareOrder;
            }
            else
            {
              int pairingGapOrder = (@this.pairingGapValue > obj.pairingGapValue ? 1 : 0) - (@this.pairingGapValue < obj.pairingGapValue ? 1 : 0);
              if (pairingGapOrder < 0)
              {
                result = pairingGapOrder;
              }
              else
              {
                if (pairingGapOrder > 0)
                {
                  result = pairingGapOrder;
                }
                else
                {
                  SelectedIoModule selectedIoModule = @this.moduleSelection;
                  SelectedIoModule otherModule = obj.moduleSelection;
                  // The module selection is the last key; moduleSelection must be non-null since
                  // CompareTo is called on it.
                  result = selectedIoModule.CompareTo(otherModule, genericComparer);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Entry point ordering KindSizing by used count, target count, width and count, then
    /// CompareKindSizingPrimary. kindText, which both equality methods and the hash include, is not
    /// a key in this chain, so two sizings that differ only in kind text compare as 0.
    /// </summary>
    internal static int CompareKindSizings(KindSizing @this, KindSizing obj, Unit unitVar)
    {
      // usedCount 4 against 6 gives 0 - 1 = -1, so the sizing with the smaller used count sorts
      // first and target count is never read.
      int usedOrder = (@this.usedCount > obj.usedCount ? 1 : 0) - (@this.usedCount < obj.usedCount ? 1 : 0);
      int result;
      if (usedOrder < 0)
      {
        result = usedOrder;
      }
      else
      {
        if (usedOrder > 0)
        {
          result = usedOrder;
        }
        else
        {
          int targetOrder = (@this.targetCount > obj.targetCount ? 1 : 0) - (@this.targetCount < obj.targetCount ? 1 : 0);
          if (targetOrder < 0)
          {
            result = targetOrder;
          }
          else
          {
            if (targetOrder > 0)
            {
              result = targetOrder;
            }
            else
            {
              int widthOrder = (@this.widthValue > obj.widthValue ? 1 : 0) - (@this.widthValue < obj.widthValue ? 1 : 0);
              if (widthOrder < 0)
              {
                result = widthOrder;
              }
              else
              {
                if (widthOrder > 0)
                {
                  result = widthOrder;
                }
                else
                {
                  int countOrder = (@this.countValue > obj.countValue ? 1 : 0) - (@this.countValue < obj.countValue ? 1 : 0);
                  if (countOrder < 0)
                  {
                    result = countOrder;
                  }
                  else
                  {
                    if (countOrder > 0)
                    {
                      result = countOrder;
                    }
                    else
                    {
                      // All four counts tie, so capacity, spare, pairing gap and module selection
                      // decide.
                      result = CompareKindSizingPrimary(@this, obj, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareKindSizingPrimary with comp handed to the module selection's CompareTo; the
    /// integer keys are unaffected by comp.
    /// </summary>
    internal static int CompareKindSizingPrimaryWith(IComparer comp, KindSizing @this, KindSizing objTemp, Unit unitVar)
    {
      int capacityOrder = (@this.capacityValue > objTemp.capacityValue ? 1 : 0) - (@this.capacityValue < objTemp.capacityValue ? 1 : 0);
      int result;
      if (capacityOrder < 0)
      {
        result = capacityOrder;
      }
      else
      {
        if (capacityOrder > 0)
        {
          result = capacityOrder;
        }
        else
        {
          int spareOrder = (@this.spareValue > objTemp.spareValue ? 1 : 0) - (@this.spareValue < objTemp.spareValue ? 1 : 0);
          if (spareOrder < 0)
          {
            result = spareOrder;
          }
          else
          {
            if (spareOrder > 0)
            {
              result = spareOrder;
            }
            else
            {
              int pairingGapOrder = (@this.pairingGapValue > objTemp.pairingGapValue ? 1 : 0) - (@this.pairingGapValue < objTemp.pairingGapValue ? 1 : 0);
              if (pairingGapOrder < 0)
              {
                result = pairingGapOrder;
              }
              else
              {
                if (pairingGapOrder > 0)
                {
                  result = pairingGapOrder;
                }
                else
                {
                  SelectedIoModule selectedIoModule = @this.moduleSelection;
                  SelectedIoModule otherModule = objTemp.moduleSelection;
                  result = selectedIoModule.CompareTo(otherModule, comp);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Comparer-taking entry point with the same four leading keys as CompareKindSizings and the
    /// same absence of kindText from the ordering.
    /// </summary>
    internal static int CompareKindSizingsWith(IComparer comp, KindSizing @this, KindSizing objTemp, Unit unitVar)
    {
      int usedOrder = (@this.usedCount > objTemp.usedCount ? 1 : 0) - (@this.usedCount < objTemp.usedCount ? 1 : 0);
      int result;
      if (usedOrder < 0)
      {
        result = usedOrder;
      }
      else
      {
        if (usedOrder > 0)
        {
          result = usedOrder;
        }
        else
        {
          int targetOrder = (@this.targetCount > objTemp.targetCount ? 1 : 0) - (@this.targetCount < objTemp.targetCount ? 1 : 0);
          if (targetOrder < 0)
          {
            result = targetOrder;
          }
          else
          {
            if (targetOrder > 0)
            {
              result = targetOrder;
            }
            else
            {
              int widthOrder = (@this.widthValue > objTemp.widthValue ? 1 : 0) - (@this.widthValue < objTemp.widthValue ? 1 : 0);
              if (widthOrder < 0)
              {
                result = widthOrder;
              }
              else
              {
                if (widthOrder > 0)
                {
                  result = widthOrder;
                }
                else
                {
                  int countOrder = (@this.countValue > objTemp.countValue ? 1 : 0) - (@this.countValue < objTemp.countValue ? 1 : 0);
                  if (countOrder < 0)
                  {
                    result = countOrder;
                  }
                  else
                  {
                    if (countOrder > 0)
                    {
                      result = countOrder;
                    }
                    else
                    {
                      result = CompareKindSizingPrimaryWith(comp, @this, objTemp, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mixes the module selection through comp, the seven int fields, then kindText, exactly the
    /// reverse of the field order used by the equality methods, so sizings those methods call equal
    /// hash alike.
    /// </summary>
    internal static int HashKindSizing(IEqualityComparer comp, KindSizing @this, Unit unitVar)
    {
      int hash = 0;
      hash = -1640531527 + (@this.moduleSelection.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.pairingGapValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.spareValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.capacityValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.countValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.widthValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.targetCount + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.usedCount + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.kindText;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Equality over kind text, seven counts and the module selection, with comp passed into the
    /// module's Equals. There is no null test on obj, so callers must ensure it is non-null.
    /// </summary>
    internal static bool KindSizingEqualsWith(KindSizing @this, KindSizing obj, IEqualityComparer comp, Unit unitVar)
    {
      return string.Equals(@this.kindText, obj.kindText) && @this.usedCount == obj.usedCount && @this.targetCount == obj.targetCount && @this.widthValue == obj.widthValue && @this.countValue == obj.countValue && @this.capacityValue == obj.capacityValue && @this.spareValue == obj.spareValue && @this.pairingGapValue == obj.pairingGapValue && @this.moduleSelection.Equals(obj.moduleSelection, comp);
    }

    /// <summary>
    /// Null-safe form: a null obj gives false. The module selection is compared with its
    /// parameterless Equals, so no supplied comparer takes part in that field.
    /// </summary>
    internal static bool KindSizingEquals(KindSizing @this, KindSizing obj, Unit unitVar)
    {
      return obj != null && string.Equals(@this.kindText, obj.kindText) && @this.usedCount == obj.usedCount && @this.targetCount == obj.targetCount && @this.widthValue == obj.widthValue && @this.countValue == obj.countValue && @this.capacityValue == obj.capacityValue && @this.spareValue == obj.spareValue && @this.pairingGapValue == obj.pairingGapValue && @this.moduleSelection.Equals(obj.moduleSelection);
    }

    /// <summary>
    /// Orders DoChannelPair values after a caller-supplied n: a positive n is returned, otherwise
    /// right channel text, slot index, left pin index and right pin index decide. pairKey,
    /// leftWork, rightWork and leftChannel are hashed by HashDoChannelPair but not compared here,
    /// so any ordering on them can only arrive through n.
    /// </summary>
    internal static int CompareDoChannelPairs(DoChannelPair @this, DoChannelPair obj, int n, Unit unitVar)
    {
      int result;
      // Zero or negative n continues to the field keys; only a positive n ends the comparison
      // here.
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int rightChannelOrder = string.CompareOrdinal(@this.rightChannel, obj.rightChannel);
        if (rightChannelOrder < 0)
        {
          result = rightChannelOrder;
        }
        else
        {
          if (rightChannelOrder > 0)
          {
            result = rightChannelOrder;
          }
          else
          {
            int slotOrder = (@this.slotIndex > obj.slotIndex ? 1 : 0) - (@this.slotIndex < obj.slotIndex ? 1 : 0);
            if (slotOrder < 0)
            {
              result = slotOrder;
            }
            else
            {
              if (slotOrder > 0)
              {
                result = slotOrder;
              }
              else
              {
                int leftPinOrder = (@this.leftPinIndex > obj.leftPinIndex ? 1 : 0) - (@this.leftPinIndex < obj.leftPinIndex ? 1 : 0);
                if (leftPinOrder < 0)
                {
                  result = leftPinOrder;
                }
                else
                {
                  if (leftPinOrder > 0)
                  {
                    result = leftPinOrder;
                  }
                  else
                  {
                    // The final key yields -1, 0 or 1 directly; two pairs matching in all four
                    // keys compare as 0.
                    result = (@this.rightPinIndex > obj.rightPinIndex ? 1 : 0) - (@this.rightPinIndex < obj.rightPinIndex ? 1 : 0);
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Same keys and order as CompareDoChannelPairs, with the second record named objTemp; the two
    /// must stay identical so sorts through either path agree.
    /// </summary>
    internal static int CompareDoChannelPairsDirect(DoChannelPair @this, DoChannelPair objTemp, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int rightChannelOrder = string.CompareOrdinal(@this.rightChannel, objTemp.rightChannel);
        if (rightChannelOrder < 0)
        {
          result = rightChannelOrder;
        }
        else
        {
          if (rightChannelOrder > 0)
          {
            result = rightChannelOrder;
          }
          else
          {
            int slotOrder = (@this.slotIndex > objTemp.slotIndex ? 1 : 0) - (@this.slotIndex < objTemp.slotIndex ? 1 : 0);
            if (slotOrder < 0)
            {
              result = slotOrder;
            }
            else
            {
              if (slotOrder > 0)
              {
                result = slotOrder;
              }
              else
              {
                int leftPinOrder = (@this.leftPinIndex > objTemp.leftPinIndex ? 1 : 0) - (@this.leftPinIndex < objTemp.leftPinIndex ? 1 : 0);
                if (leftPinOrder < 0)
                {
                  result = leftPinOrder;
                }
                else
                {
                  if (leftPinOrder > 0)
                  {
                    result = leftPinOrder;
                  }
                  else
                  {
                    result = (@this.rightPinIndex > objTemp.rightPinIndex ? 1 : 0) - (@this.rightPinIndex < objTemp.rightPinIndex ? 1 : 0);
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Takes no comparer: the three indexes are added as ints and the five strings use
    /// string.GetHashCode with 0 for null, so the result depends only on these eight fields and on
    /// the process's string hashing.
    /// </summary>
    internal static int HashDoChannelPair(DoChannelPair @this, Unit unitVar)
    {
      int hash = 0;
      hash = -1640531527 + (@this.rightPinIndex + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.leftPinIndex + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.slotIndex + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.rightChannel;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.leftChannel;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.rightWork;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.leftWork;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.pairKey;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Last segment of RackAllocation ordering: unplaced conflict rows, layout status text,
    /// procurement status text, logical unbound rows and unsupported text rows, in that order.
    /// </summary>
    internal static int CompareRackAllocationTail(RackAllocation @this, RackAllocation obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      FSharpList<IoChannelRow> rows = @this.unplacedConflictRows;
      FSharpList<IoChannelRow> otherRows = obj.unplacedConflictRows;
      // Row lists compare element by element with LanguagePrimitives.GenericComparer, shorter
      // prefix first; the lists must be non-null since CompareTo is called on them.
      int conflictOrder = rows.CompareTo(otherRows, genericComparer);
      int result;
      if (conflictOrder < 0)
      {
        result = conflictOrder;
      }
      else
      {
        if (conflictOrder > 0)
        {
          result = conflictOrder;
        }
        else
        {
          int layoutStatusOrder = string.CompareOrdinal(@this.layoutStatusText, obj.layoutStatusText);
          if (layoutStatusOrder < 0)
          {
            result = layoutStatusOrder;
          }
          else
          {
            if (layoutStatusOrder > 0)
            {
              result = layoutStatusOrder;
            }
            else
            {
              int procurementStatusOrder = string.CompareOrdinal(@this.procurementStatusText, obj.procurementStatusText);
              if (procurementStatusOrder < 0)
              {
                result = procurementStatusOrder;
              }
              else
              {
                if (procurementStatusOrder > 0)
                {
                  result = procurementStatusOrder;
                }
                else
                {
                  // rows and otherRows are reused for the next pair of lists, since the conflict
                  // rows are not needed once the status texts tie.
                  rows = @this.logicalUnboundRows;
                  otherRows = obj.logicalUnboundRows;
                  int unboundOrder = rows.CompareTo(otherRows, genericComparer);
                  if (unboundOrder < 0)
                  {
                    result = unboundOrder;
                  }
                  else
                  {
                    if (unboundOrder > 0)
                    {
                      result = unboundOrder;
                    }
                    else
                    {
                      rows = @this.unsupportedTextRows;
                      otherRows = obj.unsupportedTextRows;
                      result = rows.CompareTo(otherRows, genericComparer);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Third segment of RackAllocation ordering: module allocations, DoChannelPair list, unpaired
    /// mutex triples and address layout diagnostics, each an F# list compared element by element,
    /// then CompareRackAllocationTail.
    /// </summary>
    internal static int CompareRackAllocationLists(RackAllocation @this, RackAllocation obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      FSharpList<ModuleAllocation> modules = @this.moduleAllocationList;
      FSharpList<ModuleAllocation> otherModules = obj.moduleAllocationList;
      int moduleOrder = modules.CompareTo(otherModules, genericComparer);
      int result;
      if (moduleOrder < 0)
      {
        result = moduleOrder;
      }
      else
      {
        if (moduleOrder > 0)
        {
          result = moduleOrder;
        }
        else
        {
          FSharpList<DoChannelPair> pairs = @this.doChannelPairList;
          FSharpList<DoChannelPair> otherPairs = obj.doChannelPairList;
          int pairOrder = pairs.CompareTo(otherPairs, genericComparer);
          if (pairOrder < 0)
          {
            result = pairOrder;
          }
          else
          {
            if (pairOrder > 0)
            {
              result = pairOrder;
            }
            else
            {
              FSharpList<Tuple<string, string, string>> mutexes = @this.unpairedMutexList;
              FSharpList<Tuple<string, string, string>> otherMutexes = obj.unpairedMutexList;
              // Tuples of three strings compare item by item, so ("a", "x", "") sorts before ("b",
              // "", "") on the first item alone.
              int mutexOrder = mutexes.CompareTo(otherMutexes, genericComparer);
              if (mutexOrder < 0)
              {
                result = mutexOrder;
              }
              else
              {
                if (mutexOrder > 0)
                {
                  result = mutexOrder;
                }
                else
                {
                  FSharpList<AddressLayoutDiagnostic> diagnostics = @this.diagnosticList;
                  FSharpList<AddressLayoutDiagnostic> otherDiagnostics = obj.diagnosticList;
                  int diagnosticOrder = diagnostics.CompareTo(otherDiagnostics, genericComparer);
                  if (diagnosticOrder < 0)
                  {
                    result = diagnosticOrder;
                  }
                  else
                  {
                    if (diagnosticOrder > 0)
                    {
                      result = diagnosticOrder;
                    }
                    else
                    {
                      // All four lists tie, so the tail segment's row lists and status texts
                      // decide.
                      result = CompareRackAllocationTail(@this, obj, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Second segment: channel rows, the binding map, the address-basis map and kind sizings, then
    /// CompareRackAllocationLists. Each list and map must be non-null for the calls below.
    /// </summary>
    internal static int CompareRackAllocationBindings(RackAllocation @this, RackAllocation obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      FSharpList<IoChannelRow> rows = @this.channelRows;
      FSharpList<IoChannelRow> otherRows = obj.channelRows;
      int rowOrder = rows.CompareTo(otherRows, genericComparer);
      int result;
      if (rowOrder < 0)
      {
        result = rowOrder;
      }
      else
      {
        if (rowOrder > 0)
        {
          result = rowOrder;
        }
        else
        {
          // The name-to-binding map is compared through F# generic comparison rather than a typed
          // method, so its order follows FSharpMap's own comparison.
          int bindingOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, IoChannelBindingV2>>(LanguagePrimitives.GenericComparer, @this.bindingsByName, obj.bindingsByName);
          if (bindingOrder < 0)
          {
            result = bindingOrder;
          }
          else
          {
            if (bindingOrder > 0)
            {
              result = bindingOrder;
            }
            else
            {
              int addressBasisOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, @this.addressBasisByKey, obj.addressBasisByKey);
              if (addressBasisOrder < 0)
              {
                result = addressBasisOrder;
              }
              else
              {
                if (addressBasisOrder > 0)
                {
                  result = addressBasisOrder;
                }
                else
                {
                  FSharpList<KindSizing> sizings = @this.kindSizingList;
                  FSharpList<KindSizing> otherSizings = obj.kindSizingList;
                  int sizingOrder = sizings.CompareTo(otherSizings, genericComparer);
                  if (sizingOrder < 0)
                  {
                    result = sizingOrder;
                  }
                  else
                  {
                    if (sizingOrder > 0)
                    {
                      result = sizingOrder;
                    }
                    else
                    {
                      result = CompareRackAllocationLists(@this, obj, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Entry point of RackAllocation ordering: spare percent, interposing relay flag and rack
    /// number, then CompareRackAllocationBindings. vendorName, which HashRackAllocation and
    /// RackAllocationEquals include, is not a key in this chain, so allocations differing only in
    /// vendor compare as 0.
    /// </summary>
    internal static int CompareRackAllocations(RackAllocation @this, RackAllocation obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int spareOrder;
      double thisSpare = @this.sparePercentValue;
      double otherSpare = obj.sparePercentValue;
      // Doubles are tried with <, > and == first; for 10.0 against 15.0 the first test gives -1
      // without reaching the comparer.
      if (thisSpare < otherSpare)
      {
        spareOrder = -1;
      }
      else
      {
        if (thisSpare > otherSpare)
        {
          spareOrder = 1;
        }
        else
        {
          if (thisSpare == otherSpare)
          {
            spareOrder = 0;
          }
          else
          {
            // All three tests fail only when at least one value is NaN, and only then does the
            // generic comparer decide.
            spareOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisSpare, otherSpare);
          }
        }
      }
      int result;
      if (spareOrder < 0)
      {
        result = spareOrder;
      }
      else
      {
        if (spareOrder > 0)
        {
          result = spareOrder;
        }
        else
        {
          // The relay flag orders false before true, as with every boolean key in this class.
          int relayOrder = (@this.interposingRelayEnabled ? 1 : 0) - (obj.interposingRelayEnabled ? 1 : 0);
          if (relayOrder < 0)
          {
            result = relayOrder;
          }
          else
          {
            if (relayOrder > 0)
            {
              result = relayOrder;
            }
            else
            {
              int rackOrder = (@this.rackNumber > obj.rackNumber ? 1 : 0) - (@this.rackNumber < obj.rackNumber ? 1 : 0);
              if (rackOrder < 0)
              {
                result = rackOrder;
              }
              else
              {
                if (rackOrder > 0)
                {
                  result = rackOrder;
                }
                else
                {
                  result = CompareRackAllocationBindings(@this, obj, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareRackAllocationTail with comp passed to each list CompareTo; status texts
    /// stay ordinal whatever comp is.
    /// </summary>
    internal static int CompareRackAllocationTailWith(IComparer comp, RackAllocation @this, RackAllocation objTemp, Unit unitVar)
    {
      FSharpList<IoChannelRow> rows = @this.unplacedConflictRows;
      FSharpList<IoChannelRow> otherRows = objTemp.unplacedConflictRows;
      int conflictOrder = rows.CompareTo(otherRows, comp);
      int result;
      if (conflictOrder < 0)
      {
        result = conflictOrder;
      }
      else
      {
        if (conflictOrder > 0)
        {
          result = conflictOrder;
        }
        else
        {
          int layoutStatusOrder = string.CompareOrdinal(@this.layoutStatusText, objTemp.layoutStatusText);
          if (layoutStatusOrder < 0)
          {
            result = layoutStatusOrder;
          }
          else
          {
            if (layoutStatusOrder > 0)
            {
              result = layoutStatusOrder;
            }
            else
            {
              int procurementStatusOrder = string.CompareOrdinal(@this.procurementStatusText, objTemp.procurementStatusText);
              if (procurementStatusOrder < 0)
              {
                result = procurementStatusOrder;
              }
              else
              {
                if (procurementStatusOrder > 0)
                {
                  result = procurementStatusOrder;
                }
                else
                {
                  rows = @this.logicalUnboundRows;
                  otherRows = objTemp.logicalUnboundRows;
                  int unboundOrder = rows.CompareTo(otherRows, comp);
                  if (unboundOrder < 0)
                  {
                    result = unboundOrder;
                  }
                  else
                  {
                    if (unboundOrder > 0)
                    {
                      result = unboundOrder;
                    }
                    else
                    {
                      rows = @this.unsupportedTextRows;
                      otherRows = objTemp.unsupportedTextRows;
                      result = rows.CompareTo(otherRows, comp);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareRackAllocationLists using comp for all four list comparisons before handing
    /// off to the comparer-taking tail.
    /// </summary>
    internal static int CompareRackAllocationListsWith(IComparer comp, RackAllocation @this, RackAllocation objTemp, Unit unitVar)
    {
      FSharpList<ModuleAllocation> modules = @this.moduleAllocationList;
      FSharpList<ModuleAllocation> otherModules = objTemp.moduleAllocationList;
      int moduleOrder = modules.CompareTo(otherModules, comp);
      int result;
      if (moduleOrder < 0)
      {
        result = moduleOrder;
      }
      else
      {
        if (moduleOrder > 0)
        {
          result = moduleOrder;
        }
        else
        {
          FSharpList<DoChannelPair> pairs = @this.doChannelPairList;
          FSharpList<DoChannelPair> otherPairs = objTemp.doChannelPairList;
          int pairOrder = pairs.CompareTo(otherPairs, comp);
          if (pairOrder < 0)
          {
            result = pairOrder;
          }
          else
          {
            if (pairOrder > 0)
            {
              result = pairOrder;
            }
            else
            {
              FSharpList<Tuple<string, string, string>> mutexes = @this.unpairedMutexList;
              FSharpList<Tuple<string, string, string>> otherMutexes = objTemp.unpairedMutexList;
              int mutexOrder = mutexes.CompareTo(otherMutexes, comp);
              if (mutexOrder < 0)
              {
                result = mutexOrder;
              }
              else
              {
                if (mutexOrder > 0)
                {
                  result = mutexOrder;
                }
                else
                {
                  FSharpList<AddressLayoutDiagnostic> diagnostics = @this.diagnosticList;
                  FSharpList<AddressLayoutDiagnostic> otherDiagnostics = objTemp.diagnosticList;
                  int diagnosticOrder = diagnostics.CompareTo(otherDiagnostics, comp);
                  if (diagnosticOrder < 0)
                  {
                    result = diagnosticOrder;
                  }
                  else
                  {
                    if (diagnosticOrder > 0)
                    {
                      result = diagnosticOrder;
                    }
                    else
                    {
                      result = CompareRackAllocationTailWith(comp, @this, objTemp, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of CompareRackAllocationBindings using comp for the row list, both maps and the kind
    /// sizing list.
    /// </summary>
    internal static int CompareRackAllocationBindingsWith(IComparer comp, RackAllocation @this, RackAllocation objTemp, Unit unitVar)
    {
      FSharpList<IoChannelRow> rows = @this.channelRows;
      FSharpList<IoChannelRow> otherRows = objTemp.channelRows;
      int rowOrder = rows.CompareTo(otherRows, comp);
      int result;
      if (rowOrder < 0)
      {
        result = rowOrder;
      }
      else
      {
        if (rowOrder > 0)
        {
          result = rowOrder;
        }
        else
        {
          int bindingOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, IoChannelBindingV2>>(comp, @this.bindingsByName, objTemp.bindingsByName);
          if (bindingOrder < 0)
          {
            result = bindingOrder;
          }
          else
          {
            if (bindingOrder > 0)
            {
              result = bindingOrder;
            }
            else
            {
              int addressBasisOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.addressBasisByKey, objTemp.addressBasisByKey);
              if (addressBasisOrder < 0)
              {
                result = addressBasisOrder;
              }
              else
              {
                if (addressBasisOrder > 0)
                {
                  result = addressBasisOrder;
                }
                else
                {
                  FSharpList<KindSizing> sizings = @this.kindSizingList;
                  FSharpList<KindSizing> otherSizings = objTemp.kindSizingList;
                  int sizingOrder = sizings.CompareTo(otherSizings, comp);
                  if (sizingOrder < 0)
                  {
                    result = sizingOrder;
                  }
                  else
                  {
                    if (sizingOrder > 0)
                    {
                      result = sizingOrder;
                    }
                    else
                    {
                      result = CompareRackAllocationListsWith(comp, @this, objTemp, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Comparer-taking entry point with the same spare, relay, rack order as
    /// CompareRackAllocations.
    /// </summary>
    internal static int CompareRackAllocationsWith(IComparer comp, RackAllocation @this, RackAllocation objTemp, Unit unitVar)
    {
      int spareOrder;
      double thisSpare = @this.sparePercentValue;
      double otherSpare = objTemp.sparePercentValue;
      if (thisSpare < otherSpare)
      {
        spareOrder = -1;
      }
      else
      {
        if (thisSpare > otherSpare)
        {
          spareOrder = 1;
        }
        else
        {
          if (thisSpare == otherSpare)
          {
            spareOrder = 0;
          }
          else
          {
            // comp decides only this NaN case, so a comparer with its own NaN rule changes the
            // result only when a spare percent is NaN.
            spareOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisSpare, otherSpare);
          }
        }
      }
      int result;
      if (spareOrder < 0)
      {
        result = spareOrder;
      }
      else
      {
        if (spareOrder > 0)
        {
          result = spareOrder;
        }
        else
        {
          int relayOrder = (@this.interposingRelayEnabled ? 1 : 0) - (objTemp.interposingRelayEnabled ? 1 : 0);
          if (relayOrder < 0)
          {
            result = relayOrder;
          }
          else
          {
            if (relayOrder > 0)
            {
              result = relayOrder;
            }
            else
            {
              int rackOrder = (@this.rackNumber > objTemp.rackNumber ? 1 : 0) - (@this.rackNumber < objTemp.rackNumber ? 1 : 0);
              if (rackOrder < 0)
              {
                result = rackOrder;
              }
              else
              {
                if (rackOrder > 0)
                {
                  result = rackOrder;
                }
                else
                {
                  result = CompareRackAllocationBindingsWith(comp, @this, objTemp, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Folds seventeen fields from unsupported text rows back to vendor name: lists through
    /// GetHashCode(comp), maps and the double through GenericHashWithComparerIntrinsic with comp,
    /// ints and the flag directly, and strings through string.GetHashCode with 0 for null. These
    /// are the same seventeen fields RackAllocationEquals tests.
    /// </summary>
    internal static int HashRackAllocation(IEqualityComparer comp, RackAllocation @this, Unit unitVar)
    {
      int hash = 0;
      // Each list must be non-null since GetHashCode is called on it directly; an F# empty list is
      // a non-null object, so empty lists hash without error.
      hash = -1640531527 + (@this.unsupportedTextRows.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.logicalUnboundRows.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.procurementStatusText;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      text = @this.layoutStatusText;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.unplacedConflictRows.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.diagnosticList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.unpairedMutexList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.doChannelPairList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.moduleAllocationList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.kindSizingList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.addressBasisByKey) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, IoChannelBindingV2>>(comp, @this.bindingsByName) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.channelRows.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.rackNumber + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.interposingRelayEnabled ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.sparePercentValue) + ((hash << 6) + (hash >> 2)));
      text = @this.vendorName;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Compares mutexes, diagnostics, unplaced conflict rows, the two status texts, logical unbound
    /// rows and unsupported text rows, returning false at the first mismatch. List equality goes
    /// through comp; reached from RackAllocationEqualsWith after the earlier fields match.
    /// </summary>
    internal static bool RackAllocationTailEquals(RackAllocation @this, RackAllocation obj, IEqualityComparer comp, Unit unitVar)
    {
      FSharpList<Tuple<string, string, string>> mutexes = @this.unpairedMutexList;
      FSharpList<Tuple<string, string, string>> otherMutexes = obj.unpairedMutexList;
      bool result;
      if (mutexes.Equals(otherMutexes, comp))
      {
        FSharpList<AddressLayoutDiagnostic> diagnostics = @this.diagnosticList;
        FSharpList<AddressLayoutDiagnostic> otherDiagnostics = obj.diagnosticList;
        if (diagnostics.Equals(otherDiagnostics, comp))
        {
          FSharpList<IoChannelRow> rows = @this.unplacedConflictRows;
          FSharpList<IoChannelRow> otherRows = obj.unplacedConflictRows;
          if (rows.Equals(otherRows, comp))
          {
            // Status texts use ordinal string.Equals, so a text mismatch skips the two remaining
            // list walks.
            if (string.Equals(@this.layoutStatusText, obj.layoutStatusText) && string.Equals(@this.procurementStatusText, obj.procurementStatusText))
            {
              rows = @this.logicalUnboundRows;
              otherRows = obj.logicalUnboundRows;
              if (rows.Equals(otherRows, comp))
              {
                rows = @this.unsupportedTextRows;
                otherRows = obj.unsupportedTextRows;
                result = rows.Equals(otherRows, comp);
              }
              else
              {
                result = false;
              }
            }
            else
            {
              result = false;
            }
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Comparer-based equality starting with rackNumber as the cheapest test, then channel rows,
    /// both maps, kind sizings, modules and pairs, then RackAllocationTailEquals. Vendor name,
    /// spare percent and the relay flag are not checked here, and obj must be non-null since its
    /// rack number is read first.
    /// </summary>
    internal static bool RackAllocationEqualsWith(RackAllocation @this, RackAllocation obj, IEqualityComparer comp, Unit unitVar)
    {
      bool result;
      if (@this.rackNumber == obj.rackNumber)
      {
        FSharpList<IoChannelRow> rows = @this.channelRows;
        FSharpList<IoChannelRow> otherRows = obj.channelRows;
        if (rows.Equals(otherRows, comp))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, IoChannelBindingV2>>(comp, @this.bindingsByName, obj.bindingsByName))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.addressBasisByKey, obj.addressBasisByKey))
            {
              FSharpList<KindSizing> sizings = @this.kindSizingList;
              FSharpList<KindSizing> otherSizings = obj.kindSizingList;
              if (sizings.Equals(otherSizings, comp))
              {
                FSharpList<ModuleAllocation> modules = @this.moduleAllocationList;
                FSharpList<ModuleAllocation> otherModules = obj.moduleAllocationList;
                if (modules.Equals(otherModules, comp))
                {
                  FSharpList<DoChannelPair> pairs = @this.doChannelPairList;
                  FSharpList<DoChannelPair> otherPairs = obj.doChannelPairList;
                  if (pairs.Equals(otherPairs, comp))
                  {
                    // Every field up to the pair list has matched, so the seven tail fields
                    // decide.
                    result = RackAllocationTailEquals(@this, obj, comp, null);
                  }
                  else
                  {
                    result = false;
                  }
                }
                else
                {
                  result = false;
                }
              }
              else
              {
                result = false;
              }
            }
            else
            {
              result = false;
            }
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// ER-equality pass over the ten fields that follow the maps, from kind sizings to unsupported
    /// text rows; ER semantics count NaN as equal to itself wherever generic equality meets a float
    /// inside these lists. obj must be non-null.
    /// </summary>
    internal static bool RackAllocationStructuralEquals(RackAllocation @this, RackAllocation obj, Unit unitVar)
    {
      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<KindSizing>>(@this.kindSizingList, obj.kindSizingList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ModuleAllocation>>(@this.moduleAllocationList, obj.moduleAllocationList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<DoChannelPair>>(@this.doChannelPairList, obj.doChannelPairList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, string>>>(@this.unpairedMutexList, obj.unpairedMutexList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AddressLayoutDiagnostic>>(@this.diagnosticList, obj.diagnosticList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<IoChannelRow>>(@this.unplacedConflictRows, obj.unplacedConflictRows) && string.Equals(@this.layoutStatusText, obj.layoutStatusText) && string.Equals(@this.procurementStatusText, obj.procurementStatusText) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<IoChannelRow>>(@this.logicalUnboundRows, obj.logicalUnboundRows) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<IoChannelRow>>(@this.unsupportedTextRows, obj.unsupportedTextRows);
    }

    /// <summary>
    /// Null-safe equality over the seventeen fields HashRackAllocation mixes, so allocations it
    /// calls equal hash alike. Vendor and the scalar fields are tested first, then channel rows and
    /// both maps, then RackAllocationStructuralEquals for the lists and status texts.
    /// </summary>
    internal static bool RackAllocationEquals(RackAllocation @this, RackAllocation obj, Unit unitVar)
    {
      if (obj != null && string.Equals(@this.vendorName, obj.vendorName))
      {
        double thisSpare = @this.sparePercentValue;
        double otherSpare = obj.sparePercentValue;
        // Spare percent counts as equal when the values are == or both NaN: NaN against NaN
        // passes, NaN against 5.0 fails, and 0.0 against -0.0 passes because == treats them as
        // equal.
        if ((thisSpare == otherSpare ? true : (double.IsNaN(thisSpare) ? double.IsNaN(otherSpare) : false)) && @this.interposingRelayEnabled == obj.interposingRelayEnabled && @this.rackNumber == obj.rackNumber && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<IoChannelRow>>(@this.channelRows, obj.channelRows) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, IoChannelBindingV2>>(@this.bindingsByName, obj.bindingsByName))
        {
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(@this.addressBasisByKey, obj.addressBasisByKey) && RackAllocationStructuralEquals(@this, obj, null);
        }
      }
      return false;
    }

    /// <summary>
    /// Second segment of PowerBudgetLine ordering: scale factor and total milliamps, each by &lt;,
    /// &gt; and == with the generic comparer only for NaN, then basis text ordinally, then the
    /// editable flag with false first.
    /// </summary>
    internal static int ComparePowerBudgetLineValues(PowerBudgetLine @this, PowerBudgetLine obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int scaleOrder;
      double thisScale = @this.scaleFactor;
      double otherScale = obj.scaleFactor;
      if (thisScale < otherScale)
      {
        scaleOrder = -1;
      }
      else
      {
        if (thisScale > otherScale)
        {
          scaleOrder = 1;
        }
        else
        {
          if (thisScale == otherScale)
          {
            scaleOrder = 0;
          }
          else
          {
            scaleOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisScale, otherScale);
          }
        }
      }
      int result;
      if (scaleOrder < 0)
      {
        result = scaleOrder;
      }
      else
      {
        if (scaleOrder > 0)
        {
          result = scaleOrder;
        }
        else
        {
          double thisTotal = @this.totalMilliamps;
          double otherTotal = obj.totalMilliamps;
          int totalOrder;
          if (thisTotal < otherTotal)
          {
            totalOrder = -1;
          }
          else
          {
            if (thisTotal > otherTotal)
            {
              totalOrder = 1;
            }
            else
            {
              if (thisTotal == otherTotal)
              {
                totalOrder = 0;
              }
              else
              {
                totalOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisTotal, otherTotal);
              }
            }
          }
          if (totalOrder < 0)
          {
            result = totalOrder;
          }
          else
          {
            if (totalOrder > 0)
            {
              result = totalOrder;
            }
            else
            {
              int basisOrder = string.CompareOrdinal(@this.basisText, obj.basisText);
              if (basisOrder < 0)
              {
                result = basisOrder;
              }
              else
              {
                if (basisOrder > 0)
                {
                  result = basisOrder;
                }
                else
                {
                  // The editable flag is the last key and returns -1, 0 or 1 directly from the
                  // boolean subtraction.
                  result = (@this.isEditable ? 1 : 0) - (obj.isEditable ? 1 : 0);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Entry point of PowerBudgetLine ordering: item name, quantity, per-unit value, then
    /// ComparePowerBudgetLineValues. For two lines with the same item and quantity 2, a per-unit
    /// value of 1.5 against 2.0 gives -1 at the per-unit step.
    /// </summary>
    internal static int ComparePowerBudgetLines(PowerBudgetLine @this, PowerBudgetLine obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int itemOrder = string.CompareOrdinal(@this.itemName, obj.itemName);
      int result;
      if (itemOrder < 0)
      {
        result = itemOrder;
      }
      else
      {
        if (itemOrder > 0)
        {
          result = itemOrder;
        }
        else
        {
          // Quantity uses the overflow-free sign form, so a quantity of 3 against 10 gives -1
          // regardless of magnitude.
          int quantityOrder = (@this.quantityCount > obj.quantityCount ? 1 : 0) - (@this.quantityCount < obj.quantityCount ? 1 : 0);
          if (quantityOrder < 0)
          {
            result = quantityOrder;
          }
          else
          {
            if (quantityOrder > 0)
            {
              result = quantityOrder;
            }
            else
            {
              double thisPerUnit = @this.maPerUnit;
              double otherPerUnit = obj.maPerUnit;
              int perUnitOrder;
              if (thisPerUnit < otherPerUnit)
              {
                perUnitOrder = -1;
              }
              else
              {
                if (thisPerUnit > otherPerUnit)
                {
                  perUnitOrder = 1;
                }
                else
                {
                  if (thisPerUnit == otherPerUnit)
                  {
                    perUnitOrder = 0;
                  }
                  else
                  {
                    perUnitOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisPerUnit, otherPerUnit);
                  }
                }
              }
              if (perUnitOrder < 0)
              {
                result = perUnitOrder;
              }
              else
              {
                if (perUnitOrder > 0)
                {
                  result = perUnitOrder;
                }
                else
                {
                  result = ComparePowerBudgetLineValues(@this, obj, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of ComparePowerBudgetLineValues that reuses left and right for both doubles; comp
    /// only takes part when a value is NaN.
    /// </summary>
    internal static int ComparePowerBudgetLineValuesWith(IComparer comp, PowerBudgetLine @this, PowerBudgetLine objTemp, Unit unitVar)
    {
      int scaleOrder;
      double left = @this.scaleFactor;
      double right = objTemp.scaleFactor;
      if (left < right)
      {
        scaleOrder = -1;
      }
      else
      {
        if (left > right)
        {
          scaleOrder = 1;
        }
        else
        {
          if (left == right)
          {
            scaleOrder = 0;
          }
          else
          {
            scaleOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
          }
        }
      }
      int result;
      if (scaleOrder < 0)
      {
        result = scaleOrder;
      }
      else
      {
        if (scaleOrder > 0)
        {
          result = scaleOrder;
        }
        else
        {
          left = @this.totalMilliamps;
          right = objTemp.totalMilliamps;
          int totalOrder;
          if (left < right)
          {
            totalOrder = -1;
          }
          else
          {
            if (left > right)
            {
              totalOrder = 1;
            }
            else
            {
              if (left == right)
              {
                totalOrder = 0;
              }
              else
              {
                totalOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
              }
            }
          }
          if (totalOrder < 0)
          {
            result = totalOrder;
          }
          else
          {
            if (totalOrder > 0)
            {
              result = totalOrder;
            }
            else
            {
              int basisOrder = string.CompareOrdinal(@this.basisText, objTemp.basisText);
              if (basisOrder < 0)
              {
                result = basisOrder;
              }
              else
              {
                if (basisOrder > 0)
                {
                  result = basisOrder;
                }
                else
                {
                  result = (@this.isEditable ? 1 : 0) - (objTemp.isEditable ? 1 : 0);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Comparer-taking entry point with the same item, quantity, per-unit order as
    /// ComparePowerBudgetLines.
    /// </summary>
    internal static int ComparePowerBudgetLinesWith(IComparer comp, PowerBudgetLine @this, PowerBudgetLine objTemp, Unit unitVar)
    {
      int itemOrder = string.CompareOrdinal(@this.itemName, objTemp.itemName);
      int result;
      if (itemOrder < 0)
      {
        result = itemOrder;
      }
      else
      {
        if (itemOrder > 0)
        {
          result = itemOrder;
        }
        else
        {
          int quantityOrder = (@this.quantityCount > objTemp.quantityCount ? 1 : 0) - (@this.quantityCount < objTemp.quantityCount ? 1 : 0);
          if (quantityOrder < 0)
          {
            result = quantityOrder;
          }
          else
          {
            if (quantityOrder > 0)
            {
              result = quantityOrder;
            }
            else
            {
              double thisPerUnit = @this.maPerUnit;
              double otherPerUnit = objTemp.maPerUnit;
              int perUnitOrder;
              if (thisPerUnit < otherPerUnit)
              {
                perUnitOrder = -1;
              }
              else
              {
                if (thisPerUnit > otherPerUnit)
                {
                  perUnitOrder = 1;
                }
                else
                {
                  if (thisPerUnit == otherPerUnit)
                  {
                    perUnitOrder = 0;
                  }
                  else
                  {
                    perUnitOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisPerUnit, otherPerUnit);
                  }
                }
              }
              if (perUnitOrder < 0)
              {
                result = perUnitOrder;
              }
              else
              {
                if (perUnitOrder > 0)
                {
                  result = perUnitOrder;
                }
                else
                {
                  result = ComparePowerBudgetLineValuesWith(comp, @this, objTemp, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Folds seven fields from the editable flag back to item name: doubles hash through comp, the
    /// quantity and flag are added directly, and strings use string.GetHashCode with 0 for null.
    /// </summary>
    internal static int HashPowerBudgetLine(IEqualityComparer comp, PowerBudgetLine @this, Unit unitVar)
    {
      int hash = 0;
      hash = -1640531527 + ((@this.isEditable ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.basisText;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.totalMilliamps) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.scaleFactor) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.maPerUnit) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.quantityCount + ((hash << 6) + (hash >> 2)));
      text = @this.itemName;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// NaN-aware equality over per-unit value, scale factor, total milliamps, basis text and the
    /// editable flag. Item name and quantity are not checked here, and obj must be non-null.
    /// </summary>
    internal static bool PowerBudgetLineEquals(PowerBudgetLine @this, PowerBudgetLine obj, Unit unitVar)
    {
      double left = @this.maPerUnit;
      double right = obj.maPerUnit;
      bool result;
      // Equal by ==, or @this is NaN and obj is NaN too: NaN and NaN give true, 1.0 and NaN give
      // false, 0.0 and -0.0 give true.
      if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
      {
        left = @this.scaleFactor;
        right = obj.scaleFactor;
        if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
        {
          left = @this.totalMilliamps;
          right = obj.totalMilliamps;
          if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
          {
            // All three doubles match, so the basis text and the editable flag settle the result.
            result = string.Equals(@this.basisText, obj.basisText) && @this.isEditable == obj.isEditable;
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Final segment of PowerBudget ordering: coil, relay coil and simultaneity values, each tried
    /// with &lt;, &gt; and == before the generic comparer is asked about NaN.
    /// </summary>
    internal static int ComparePowerBudgetRates(PowerBudget @this, PowerBudget obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int coilOrder;
      double thisCoil = @this.CoilMaEach;
      double otherCoil = obj.CoilMaEach;
      if (thisCoil < otherCoil)
      {
        coilOrder = -1;
      }
      else
      {
        if (thisCoil > otherCoil)
        {
          coilOrder = 1;
        }
        else
        {
          if (thisCoil == otherCoil)
          {
            coilOrder = 0;
          }
          else
          {
            coilOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisCoil, otherCoil);
          }
        }
      }
      int result;
      if (coilOrder < 0)
      {
        result = coilOrder;
      }
      else
      {
        if (coilOrder > 0)
        {
          result = coilOrder;
        }
        else
        {
          double thisRelayCoil = @this.RelayCoilMaEach;
          double otherRelayCoil = obj.RelayCoilMaEach;
          int relayCoilOrder;
          if (thisRelayCoil < otherRelayCoil)
          {
            relayCoilOrder = -1;
          }
          else
          {
            if (thisRelayCoil > otherRelayCoil)
            {
              relayCoilOrder = 1;
            }
            else
            {
              if (thisRelayCoil == otherRelayCoil)
              {
                relayCoilOrder = 0;
              }
              else
              {
                relayCoilOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisRelayCoil, otherRelayCoil);
              }
            }
          }
          if (relayCoilOrder < 0)
          {
            result = relayCoilOrder;
          }
          else
          {
            if (relayCoilOrder > 0)
            {
              result = relayCoilOrder;
            }
            else
            {
              double thisSimultaneity = @this.SimultaneityFactor;
              double otherSimultaneity = obj.SimultaneityFactor;
              if (thisSimultaneity < otherSimultaneity)
              {
                result = -1;
              }
              else
              {
                if (thisSimultaneity > otherSimultaneity)
                {
                  result = 1;
                }
                else
                {
                  if (thisSimultaneity == otherSimultaneity)
                  {
                    result = 0;
                  }
                  else
                  {
                    // The simultaneity result is returned directly, so any value the comparer
                    // returns for NaN becomes the overall result.
                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisSimultaneity, otherSimultaneity);
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Middle segment: RecommendedSmps text ordinally, BackplaneMa as an int, sensor current as a
    /// double, then ComparePowerBudgetRates.
    /// </summary>
    internal static int ComparePowerBudgets(PowerBudget @this, PowerBudget obj, Unit unitVar)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int modelOrder = string.CompareOrdinal(@this.RecommendedSmps, obj.RecommendedSmps);
      int result;
      if (modelOrder < 0)
      {
        result = modelOrder;
      }
      else
      {
        if (modelOrder > 0)
        {
          result = modelOrder;
        }
        else
        {
          // BackplaneMa uses the overflow-free sign form, so 800 against 1200 gives -1.
          int backplaneOrder = (@this.BackplaneMa > obj.BackplaneMa ? 1 : 0) - (@this.BackplaneMa < obj.BackplaneMa ? 1 : 0);
          if (backplaneOrder < 0)
          {
            result = backplaneOrder;
          }
          else
          {
            if (backplaneOrder > 0)
            {
              result = backplaneOrder;
            }
            else
            {
              double thisSensor = @this.SensorMaEach;
              double otherSensor = obj.SensorMaEach;
              int sensorOrder;
              if (thisSensor < otherSensor)
              {
                sensorOrder = -1;
              }
              else
              {
                if (thisSensor > otherSensor)
                {
                  sensorOrder = 1;
                }
                else
                {
                  if (thisSensor == otherSensor)
                  {
                    sensorOrder = 0;
                  }
                  else
                  {
                    sensorOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisSensor, otherSensor);
                  }
                }
              }
              if (sensorOrder < 0)
              {
                result = sensorOrder;
              }
              else
              {
                if (sensorOrder > 0)
                {
                  result = sensorOrder;
                }
                else
                {
                  result = ComparePowerBudgetRates(@this, obj, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Entry segment of PowerBudget ordering: a positive n is returned, otherwise safety factor and
    /// design current decide before ComparePowerBudgets. TotalMa and Lines, which HashPowerBudget
    /// includes, are not keys in this chain, so ordering on them can only arrive through n.
    /// </summary>
    internal static int ComparePowerBudgetTotals(PowerBudget @this, PowerBudget obj, int n, Unit unitVar)
    {
      int result;
      // Zero or negative n goes on to the field keys; only positive n ends the comparison.
      if (n > 0)
      {
        result = n;
      }
      else
      {
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        int safetyOrder;
        double left = @this.SafetyFactor;
        double right = obj.SafetyFactor;
        if (left < right)
        {
          safetyOrder = -1;
        }
        else
        {
          if (left > right)
          {
            safetyOrder = 1;
          }
          else
          {
            if (left == right)
            {
              safetyOrder = 0;
            }
            else
            {
              safetyOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, left, right);
            }
          }
        }
        if (safetyOrder < 0)
        {
          result = safetyOrder;
        }
        else
        {
          if (safetyOrder > 0)
          {
            result = safetyOrder;
          }
          else
          {
            left = @this.DesignMa;
            right = obj.DesignMa;
            int designOrder;
            if (left < right)
            {
              designOrder = -1;
            }
            else
            {
              if (left > right)
              {
                designOrder = 1;
              }
              else
              {
                if (left == right)
                {
                  designOrder = 0;
                }
                else
                {
                  designOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, left, right);
                }
              }
            }
            if (designOrder < 0)
            {
              result = designOrder;
            }
            else
            {
              if (designOrder > 0)
              {
                result = designOrder;
              }
              else
              {
                result = ComparePowerBudgets(@this, obj, null);
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirror of ComparePowerBudgetRates with comp used only for NaN cases; left and right are
    /// reused for all three doubles.
    /// </summary>
    internal static int ComparePowerBudgetRatesWith(IComparer comp, PowerBudget @this, PowerBudget objTemp, Unit unitVar)
    {
      int coilOrder;
      double left = @this.CoilMaEach;
      double right = objTemp.CoilMaEach;
      if (left < right)
      {
        coilOrder = -1;
      }
      else
      {
        if (left > right)
        {
          coilOrder = 1;
        }
        else
        {
          if (left == right)
          {
            coilOrder = 0;
          }
          else
          {
            coilOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
          }
        }
      }
      int result;
      if (coilOrder < 0)
      {
        result = coilOrder;
      }
      else
      {
        if (coilOrder > 0)
        {
          result = coilOrder;
        }
        else
        {
          left = @this.RelayCoilMaEach;
          right = objTemp.RelayCoilMaEach;
          int relayCoilOrder;
          if (left < right)
          {
            relayCoilOrder = -1;
          }
          else
          {
            if (left > right)
            {
              relayCoilOrder = 1;
            }
            else
            {
              if (left == right)
              {
                relayCoilOrder = 0;
              }
              else
              {
                relayCoilOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
              }
            }
          }
          if (relayCoilOrder < 0)
          {
            result = relayCoilOrder;
          }
          else
          {
            if (relayCoilOrder > 0)
            {
              result = relayCoilOrder;
            }
            else
            {
              left = @this.SimultaneityFactor;
              right = objTemp.SimultaneityFactor;
              if (left < right)
              {
                result = -1;
              }
              else
              {
                if (left > right)
                {
                  result = 1;
                }
                else
                {
                  if (left == right)
                  {
                    result = 0;
                  }
                  else
                  {
                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Comparer-taking mirror of ComparePowerBudgets with the same RecommendedSmps, backplane,
    /// sensor order.
    /// </summary>
    internal static int ComparePowerBudgetsWith(IComparer comp, PowerBudget @this, PowerBudget objTemp, Unit unitVar)
    {
      int modelOrder = string.CompareOrdinal(@this.RecommendedSmps, objTemp.RecommendedSmps);
      int result;
      if (modelOrder < 0)
      {
        result = modelOrder;
      }
      else
      {
        if (modelOrder > 0)
        {
          result = modelOrder;
        }
        else
        {
          int backplaneOrder = (@this.BackplaneMa > objTemp.BackplaneMa ? 1 : 0) - (@this.BackplaneMa < objTemp.BackplaneMa ? 1 : 0);
          if (backplaneOrder < 0)
          {
            result = backplaneOrder;
          }
          else
          {
            if (backplaneOrder > 0)
            {
              result = backplaneOrder;
            }
            else
            {
              double thisSensor = @this.SensorMaEach;
              double otherSensor = objTemp.SensorMaEach;
              int sensorOrder;
              if (thisSensor < otherSensor)
              {
                sensorOrder = -1;
              }
              else
              {
                if (thisSensor > otherSensor)
                {
                  sensorOrder = 1;
                }
                else
                {
                  if (thisSensor == otherSensor)
                  {
                    sensorOrder = 0;
                  }
                  else
                  {
                    sensorOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisSensor, otherSensor);
                  }
                }
              }
              if (sensorOrder < 0)
              {
                result = sensorOrder;
              }
              else
              {
                if (sensorOrder > 0)
                {
                  result = sensorOrder;
                }
                else
                {
                  result = ComparePowerBudgetRatesWith(comp, @this, objTemp, null);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Comparer-taking mirror of ComparePowerBudgetTotals with the same n rule and key order.
    /// </summary>
    internal static int ComparePowerBudgetTotalsWith(IComparer comp, PowerBudget @this, PowerBudget objTemp, int n, Unit unitVar)
    {
      int result;
      if (n > 0)
      {
        result = n;
      }
      else
      {
        int safetyOrder;
        double left = @this.SafetyFactor;
        double right = objTemp.SafetyFactor;
        if (left < right)
        {
          safetyOrder = -1;
        }
        else
        {
          if (left > right)
          {
            safetyOrder = 1;
          }
          else
          {
            if (left == right)
            {
              safetyOrder = 0;
            }
            else
            {
              safetyOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
            }
          }
        }
        if (safetyOrder < 0)
        {
          result = safetyOrder;
        }
        else
        {
          if (safetyOrder > 0)
          {
            result = safetyOrder;
          }
          else
          {
            left = @this.DesignMa;
            right = objTemp.DesignMa;
            int designOrder;
            if (left < right)
            {
              designOrder = -1;
            }
            else
            {
              if (left > right)
              {
                designOrder = 1;
              }
              else
              {
                if (left == right)
                {
                  designOrder = 0;
                }
                else
                {
                  designOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, left, right);
                }
              }
            }
            if (designOrder < 0)
            {
              result = designOrder;
            }
            else
            {
              if (designOrder > 0)
              {
                result = designOrder;
              }
              else
              {
                result = ComparePowerBudgetsWith(comp, @this, objTemp, null);
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Folds simultaneity, relay coil, coil and sensor values, backplane, RecommendedSmps, design,
    /// safety and total, then Lines. Doubles hash through comp, the int is added directly and the
    /// string uses string.GetHashCode with 0 for null.
    /// </summary>
    internal static int HashPowerBudget(IEqualityComparer comp, PowerBudget @this, Unit unitVar)
    {
      int hash = 0;
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.SimultaneityFactor) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.RelayCoilMaEach) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.CoilMaEach) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.SensorMaEach) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.BackplaneMa + ((hash << 6) + (hash >> 2)));
      int textHash;
      string text = @this.RecommendedSmps;
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.DesignMa) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.SafetyFactor) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.TotalMa) + ((hash << 6) + (hash >> 2)));
      // Lines must be non-null because GetHashCode(comp) is called on it directly.
      hash = -1640531527 + (@this.Lines.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Plain == equality over nine scalar fields with no null test on obj and no Lines comparison;
    /// a NaN in any double makes the result false even against itself, while
    /// PowerBudgetEqualsChecked treats two NaNs as equal.
    /// </summary>
    internal static bool PowerBudgetEquals(PowerBudget @this, PowerBudget obj, Unit unitVar)
    {
      return @this.TotalMa == obj.TotalMa && @this.SafetyFactor == obj.SafetyFactor && @this.DesignMa == obj.DesignMa && string.Equals(@this.RecommendedSmps, obj.RecommendedSmps) && @this.BackplaneMa == obj.BackplaneMa && @this.SensorMaEach == obj.SensorMaEach && @this.CoilMaEach == obj.CoilMaEach && @this.RelayCoilMaEach == obj.RelayCoilMaEach && @this.SimultaneityFactor == obj.SimultaneityFactor;
    }

    /// <summary>
    /// NaN-aware equality for sensor, coil, relay coil and simultaneity values, returning false at
    /// the first mismatch; PowerBudgetEqualsChecked calls it as its last step.
    /// </summary>
    internal static bool PowerBudgetRatesEqual(PowerBudget @this, PowerBudget obj, Unit unitVar)
    {
      double left = @this.SensorMaEach;
      double right = obj.SensorMaEach;
      bool result;
      if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
      {
        left = @this.CoilMaEach;
        right = obj.CoilMaEach;
        if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
        {
          left = @this.RelayCoilMaEach;
          right = obj.RelayCoilMaEach;
          if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
          {
            left = @this.SimultaneityFactor;
            right = obj.SimultaneityFactor;
            result = ((left == right) ? true : (double.IsNaN(left) ? double.IsNaN(right) : false));
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// NaN-aware counterpart of PowerBudgetEquals over the same nine fields: total, safety and
    /// design values, then RecommendedSmps and backplane, then PowerBudgetRatesEqual. obj is read
    /// without a null test and Lines is not compared.
    /// </summary>
    internal static bool PowerBudgetEqualsChecked(PowerBudget @this, PowerBudget obj, Unit unitVar)
    {
      double left = @this.TotalMa;
      double right = obj.TotalMa;
      bool result;
      if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
      {
        left = @this.SafetyFactor;
        right = obj.SafetyFactor;
        if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
        {
          left = @this.DesignMa;
          right = obj.DesignMa;
          if (left == right ? true : (double.IsNaN(left) ? double.IsNaN(right) : false))
          {
            // The three leading doubles match, so text and backplane are checked before the
            // remaining four doubles.
            result = string.Equals(@this.RecommendedSmps, obj.RecommendedSmps) && @this.BackplaneMa == obj.BackplaneMa && PowerBudgetRatesEqual(@this, obj, null);
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }
      return result;
    }
  }
}
