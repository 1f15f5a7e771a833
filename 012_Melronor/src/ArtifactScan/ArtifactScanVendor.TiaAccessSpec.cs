/*
 * Defines two comparable value types for the artifact scan. The first is an access spec: either a
 * typed constant, held as a data type string plus a raw value string, or a named symbol. The
 * second is a seven-field part spec keyed by an integer id and a part kind. Access specs order,
 * hash and test equality by their field values rather than by reference, so equal contents behave
 * as the same key in sorted or hashed collections. Callers build access specs through NewTiaConst
 * and NewTiaSymbol and tell them apart by runtime type; the same 0/1 case rank that Tag reports
 * decides ordering between cases. Part specs order by id, then part kind, and hand any remaining
 * tie to CompareTiaPartSpec or CompareTiaPartSpecWithComparer in the enclosing class.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanVendor
  {
    /// <summary>
    /// Abstract base of a two-case union whose cases are the nested TiaConst and TiaSymbol classes.
    /// Every comparison, hash and equality method below switches on which case this instance is,
    /// treating anything that is not a TiaSymbol as the constant case and casting it to TiaConst.
    /// The CompilationMapping flags mark the type as an F# sum type, so F# reflection and %A
    /// printing can see the cases and their fields.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal abstract class TiaAccessSpec : global::System.IEquatable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// Internal constructor, so values come from the nested case classes. DynamicDependency keeps
      /// the fields, properties and nested types when the assembly is trimmed, because
      /// reflection-based %A printing reads them.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TiaAccessSpec() {
      }

      /// <summary>
      /// Uses F# structured formatting (%+A), which prints the case name followed by its field
      /// values.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders first by case rank, constant 0 and symbol 1, so every constant sorts before every
      /// symbol. Within a case it compares strings ordinally: constants by data type and then raw
      /// value, symbols by name. A non-null value sorts after null, and two nulls compare equal.
      /// </summary>
      public int CompareTo(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec obj) {
        if ((object)this != null) {
          if ((object)obj != null) {
            int num;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec = this;
            int num2;
            if (!(tiaAccessSpec is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num2 = 0;
            } else {
              num2 = 1;
            }
            num = num2;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec2 = obj;
            int num3;
            if (!(tiaAccessSpec2 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num3 = 0;
            } else {
              num3 = 1;
            }
            // Same case, so the fields decide. Example: constants ("Int","5") and ("Int","7") tie
            // on data type; then '5' (53) against '7' (55) gives a negative result, so the first
            // sorts first.
            if (num == num3) {
              if ((object)this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst) {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)this;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)obj;
                // CompareOrdinal compares UTF-16 code units, so letter case matters: "Bool" sorts
                // before "bool" because 'B' (66) is below 'b' (98). Only the sign of the result is
                // meaningful, and a null string sorts before any non-null one.
                int num4 = string.CompareOrdinal(tiaConst._dt, tiaConst2._dt);
                if (num4 < 0) {
                  return num4;
                }
                if (num4 > 0) {
                  return num4;
                }
                return string.CompareOrdinal(tiaConst._rawVal, tiaConst2._rawVal);
              }
              // Same rank and not a constant means both are symbols, so both casts succeed.
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)this;
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)obj;
              return string.CompareOrdinal(tiaSymbol._symName, tiaSymbol2._symName);
            }
            // Different cases: the rank difference is -1 when this is a constant and obj is a
            // symbol, and +1 the other way round.
            return num - num3;
          }
          // Non-null receiver against a null argument: null sorts first.
          return 1;
        }
        if ((object)obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The cast throws InvalidCastException for an object that is not a TiaAccessSpec. Null
      /// passes through and compares as smaller than this.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((TiaAccessSpec)obj);
      }

      /// <summary>
      /// Same ordering as the typed CompareTo. The argument is cast once up front, so an object of
      /// another type throws before any field is read.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec)obj;
        if ((object)this != null) {
          if ((object)((global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec)obj) != null) {
            int num;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec2 = this;
            int num2;
            if (!(tiaAccessSpec2 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num2 = 0;
            } else {
              num2 = 1;
            }
            num = num2;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec3 = tiaAccessSpec;
            int num3;
            if (!(tiaAccessSpec3 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num3 = 0;
            } else {
              num3 = 1;
            }
            if (num == num3) {
              if ((object)this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst) {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)this;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)tiaAccessSpec;
                int num4 = string.CompareOrdinal(tiaConst._dt, tiaConst2._dt);
                if (num4 < 0) {
                  return num4;
                }
                if (num4 > 0) {
                  return num4;
                }
                return string.CompareOrdinal(tiaConst._rawVal, tiaConst2._rawVal);
              }
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)this;
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)tiaAccessSpec;
              return string.CompareOrdinal(tiaSymbol._symName, tiaSymbol2._symName);
            }
            return num - num3;
          }
          return 1;
        }
        if ((global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec)obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Folds the field hashes together. Each round computes -1640531527 + (fieldHash + (acc
      /// &lt;&lt; 6) + (acc &gt;&gt; 2)). The constant case starts acc at 0, folds in the raw value
      /// and then the data type. The symbol case starts acc at 1 and folds in the name. Null fields
      /// contribute 0, and values that Equals treats as equal get the same hash.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if ((object)this != null) {
          int num = 0;
          if ((object)this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst) {
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)this;
            num = 0;
            // The raw value goes in first and the data type second. Swapping the order would
            // change every constant's hash but not equality.
            num = -1640531527 + ((tiaConst._rawVal == null ? 0 : tiaConst._rawVal.GetHashCode()) + (num << 6) + (num >> 2));
            return -1640531527 + ((tiaConst._dt == null ? 0 : tiaConst._dt.GetHashCode()) + (num << 6) + (num >> 2));
          }
          global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)this;
          // Seed 1 for the symbol case. Example: a symbol with a null name hashes to -1640531527 +
          // (0 + 64 + 0) = -1640531463.
          num = 1;
          return -1640531527 + ((tiaSymbol._symName == null ? 0 : tiaSymbol._symName.GetHashCode()) + (num << 6) + (num >> 2));
        }
        return 0;
      }

      /// <summary>
      /// Sealed, so subclasses cannot override it out of step with Equals. It delegates to the
      /// comparer overload, which combines the case's string fields.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Value equality. The result is false when the cases differ or obj is null; otherwise each
      /// field is checked with static string.Equals, which is ordinal and treats two null strings
      /// as equal. Example: TiaSymbol("X") equals another TiaSymbol("X") but never a TiaConst, even
      /// one whose strings look alike.
      /// </summary>
      internal bool Equals(TiaAccessSpec obj, global::System.Collections.IEqualityComparer comp) {
        if ((object)this != null) {
          if ((object)obj != null) {
            int num;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec = this;
            int num2;
            if (!(tiaAccessSpec is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num2 = 0;
            } else {
              num2 = 1;
            }
            num = num2;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec2 = obj;
            int num3;
            if (!(tiaAccessSpec2 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num3 = 0;
            } else {
              num3 = 1;
            }
            if (num == num3) {
              if ((object)this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst) {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)this;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)obj;
                return string.Equals(tiaConst._dt, tiaConst2._dt) && string.Equals(tiaConst._rawVal, tiaConst2._rawVal);
              }
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)this;
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)obj;
              return string.Equals(tiaSymbol._symName, tiaSymbol2._symName);
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      /// <summary>
      /// Returns false instead of throwing for null or for any object that is not a TiaAccessSpec,
      /// then defers to the typed overload.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        TiaAccessSpec tiaAccessSpec = this;
        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec2 = obj as global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec;
        if (tiaAccessSpec2 != null) {
          return tiaAccessSpec.Equals(tiaAccessSpec2, comp);
        }
        return false;
      }

      /// <summary>
      /// Same rules as the comparer overload. This is the IEquatable entry point that generic
      /// collections call.
      /// </summary>
      public bool Equals(TiaAccessSpec obj) {
        if ((object)this != null) {
          if ((object)obj != null) {
            int num;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec = this;
            int num2;
            if (!(tiaAccessSpec is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num2 = 0;
            } else {
              num2 = 1;
            }
            num = num2;
            global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec tiaAccessSpec2 = obj;
            int num3;
            if (!(tiaAccessSpec2 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
              num3 = 0;
            } else {
              num3 = 1;
            }
            if (num == num3) {
              if ((object)this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst) {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)this;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst tiaConst2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst)obj;
                return string.Equals(tiaConst._dt, tiaConst2._dt) && string.Equals(tiaConst._rawVal, tiaConst2._rawVal);
              }
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)this;
              global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol tiaSymbol2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)obj;
              return string.Equals(tiaSymbol._symName, tiaSymbol2._symName);
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      /// <summary>
      /// The as-cast makes null and foreign types unequal. Any field added to the equality checks
      /// must also be folded into GetHashCode, or equal values could land in different hash
      /// buckets.
      /// </summary>
      public sealed override bool Equals(object obj) {
        TiaAccessSpec tiaAccessSpec = obj as global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec;
        if (tiaAccessSpec != null) {
          return Equals(tiaAccessSpec);
        }
        return false;
      }

      /// <summary>
      /// Constant case (rank 0): two strings, data type and raw value, stored as given. The
      /// debugger shows it through TiaConstDebugView.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(TiaConstDebugView))]
      internal class TiaConst : global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec {
        /// <summary>
        /// Data type text. CompareTo checks it before the raw value; GetHashCode folds it in last.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _dt;

        /// <summary>
        /// Raw value kept as text rather than parsed, so "05" and "5" are different constants for
        /// equality, ordering and hashing.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _rawVal;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TiaConst(string _dt, string _rawVal) {
          this._dt = _dt;
          this._rawVal = _rawVal;
        }

        /// <summary>
        /// Field 0 of case 0 for F# reflection; read-only access to _dt.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal string DataType {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return _dt;
          }
        }

        /// <summary>
        /// Field 1 of case 0; read-only access to _rawVal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal string rawVal {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return _rawVal;
          }
        }
      }

      /// <summary>
      /// Symbol case (rank 1): a single name string, so every symbol sorts after every constant.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(TiaSymbolDebugView))]
      internal class TiaSymbol : global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec {
        /// <summary>
        /// Symbol name. It is the only input to this case's equality, ordering and hash.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _symName;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TiaSymbol(string _symName) {
          this._symName = _symName;
        }

        /// <summary>
        /// Field 0 of case 1 for F# reflection; read-only access to _symName.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal string symName {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return _symName;
          }
        }
      }

      /// <summary>
      /// Debugger proxy named by TiaConst's DebuggerTypeProxy attribute. It hides the raw fields in
      /// watch windows and shows the DataType and rawVal properties instead.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class TiaConstDebugView {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst _obj;

        /// <summary>
        /// Holds the inspected constant so the properties below can read its fields live.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public TiaConstDebugView(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst obj) {
          _obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string DataType {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return _obj._dt;
          }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string rawVal {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return _obj._rawVal;
          }
        }
      }

      /// <summary>
      /// Same proxy pattern for TiaSymbol, showing only symName.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class TiaSymbolDebugView {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public TiaSymbolDebugView(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol obj) {
          _obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string symName {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return _obj._symName;
          }
        }
      }

      /// <summary>
      /// Factory for the constant case. Arguments come in the order data type, then raw value,
      /// matching field indexes 0 and 1, and the result is typed as the base class.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec NewTiaConst(string _dt, string _rawVal) {
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst(_dt, _rawVal);
      }

      /// <summary>
      /// Runtime type test; for the two cases shown it agrees with Tag == 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal bool IsTiaConst {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaConst;
        }
      }

      /// <summary>
      /// Factory for the symbol case, typed as the base class.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec NewTiaSymbol(string _symName) {
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol(_symName);
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal bool IsTiaSymbol {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol;
        }
      }

      /// <summary>
      /// Case rank: 1 for a symbol and 0 for anything else. It matches the rank CompareTo and the
      /// equality methods compute inline.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal int Tag {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          int result;
          if (!(this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec.TiaSymbol)) {
            result = 0;
          } else {
            result = 1;
          }
          return result;
        }
      }

      /// <summary>
      /// Target of the DebuggerDisplay attribute, where ",nq" drops the surrounding quotes. It
      /// formats with %+0.8A rather than ToString's %+A.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [global::System.Serializable]
    internal sealed partial class TiaPartSpec : global::System.IEquatable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// A seven-field record. Each field is read through a property with a different name: Number
      /// backs UId, Name2 PartKind, Aliases NegatedPins, Family CallFbName, Article
      /// CallInstanceScope, Revision CallInstanceName, Suffix SrcTypeOpt. Number is the first
      /// ordering key and Name2 the second.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int Number;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string Name2;

      /// <summary>
      /// FSharpSet is immutable and kept in sorted order, so two sets with the same members are
      /// equal whatever order they were built in.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpSet<string> Aliases;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string Family;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string Article;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string Revision;

      /// <summary>
      /// FSharpOption represents None as null at runtime, so reading Value or calling an instance
      /// member on a None value throws; test it with the option API first.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> Suffix;

      /// <summary>
      /// Field 0 for F# reflection; read-only access to Number.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal int UId {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Number;
        }
      }

      /// <summary>
      /// Field 1; read-only access to Name2, the second ordering key.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal string PartKind {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Name2;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal global::Microsoft.FSharp.Collections.FSharpSet<string> NegatedPins {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Aliases;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal string CallFbName {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Family;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal string CallInstanceScope {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Article;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal string CallInstanceName {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Revision;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> SrcTypeOpt {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return Suffix;
        }
      }

      /// <summary>
      /// Stores each argument unchanged into its field. Parameter order matches the Field indexes 0
      /// to 6 on the properties.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec))]
      internal TiaPartSpec(int uId, string partKind, global::Microsoft.FSharp.Collections.FSharpSet<string> negatedPins, string callFbName, string callInstanceScope, string callInstanceName, global::Microsoft.FSharp.Core.FSharpOption<string> srcTypeOpt) {
        Number = uId;
        Name2 = partKind;
        Aliases = negatedPins;
        Family = callFbName;
        Article = callInstanceScope;
        Revision = callInstanceName;
        Suffix = srcTypeOpt;
      }

      /// <summary>
      /// %+A prints each field name with its value.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Lexicographic ordering: UId first, then PartKind ordinally, then CompareTiaPartSpec for
      /// anything left. A non-null record sorts after null, and two nulls compare equal.
      /// </summary>
      public int CompareTo(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec obj) {
        if ((object)this != null) {
          if ((object)obj != null) {
            int num;
            // Uses branches instead of subtraction, so extremes such as int.MinValue against 1
            // still give -1 rather than wrapping around.
            if (Number < obj.Number) {
              num = -1;
            } else if (Number == obj.Number) {
              num = 0;
            } else {
              num = 1;
            }
            if (num < 0) {
              return num;
            }
            if (num > 0) {
              return num;
            }
            // Example: both UIds are 4, PartKind "Add" against "Sub". 'A' (65) is below 'S' (83),
            // so the result is negative and no later field is read.
            int num2 = string.CompareOrdinal(Name2, obj.Name2);
            if (num2 < 0) {
              return num2;
            }
            if (num2 > 0) {
              return num2;
            }
            // Ties on both keys go to CompareTiaPartSpec, which receives both records and a null
            // third argument.
            return ArtifactScanVendor.CompareTiaPartSpec(this, obj, null);
          }
          return 1;
        }
        if ((object)obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The cast throws InvalidCastException for other types; null is allowed and sorts first.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec)obj);
      }

      /// <summary>
      /// Same first two keys as the typed overload, but a tie goes to
      /// CompareTiaPartSpecWithComparer with the caller's comparer passed through.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec tiaPartSpec = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec)obj;
        if ((object)this != null) {
          if ((object)((global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec)obj) != null) {
            int num;
            if (Number < tiaPartSpec.Number) {
              num = -1;
            } else if (Number == tiaPartSpec.Number) {
              num = 0;
            } else {
              num = 1;
            }
            if (num < 0) {
              return num;
            }
            if (num > 0) {
              return num;
            }
            int num2 = string.CompareOrdinal(Name2, tiaPartSpec.Name2);
            if (num2 < 0) {
              return num2;
            }
            if (num2 > 0) {
              return num2;
            }
            return ArtifactScanVendor.CompareTiaPartSpecWithComparer(comp, this, tiaPartSpec, null);
          }
          return 1;
        }
        if ((global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec)obj != null) {
          return -1;
        }
        return 0;
      }
    }
  }
}
