/*
 * Defines the data and failure types used when checking PLC addresses for collisions, plus small
 * function objects over vendor global symbols and strings. Token and AddrSpan are immutable values
 * with field-by-field equality, hashing and ordering built on FSharp.Core primitives.
 * IndexedBudget and the public AddressCollisionException are exceptions whose equality covers
 * their own fields, and whose Message is printed from the whole object. ExplicitHardwareSelector
 * turns a VendorGlobalSym into an optional (tag name, raw address, output flag, data type) tuple,
 * and IsOutputSelector and NameSelector read the flag or the name from that same tuple shape. The
 * last three classes forward string functions, one of them applying a curried two-string function
 * one argument at a time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {

  public static partial class PlcProgram {
    internal sealed partial class Token : global::System.IEquatable<Token>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Token>, global::System.IComparable, global::System.Collections.IStructuralComparable {

      /// <summary>
      /// Token holds a text string and two integer positions. The DynamicDependency attribute keeps
      /// its fields and properties when the assembly is trimmed, because the %+A printing in
      /// ToString reads them by reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.PlcProgram.Token))]
      internal Token(string text, int offset, int line) {
        // Values are stored as given with no checks. Null text is allowed: ordering sorts it
        // first, equality matches it only to another null, and hashing counts it as 0.
        this.TokenText = text;
        this.TokenOffset = offset;
        this.TokenLine = line;
      }
      /// <summary>
      /// Formats the whole token with F# structured %+A printing, so the output lists every field.
      /// A new format object is built on each call.
      /// </summary>
      public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Token, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Token, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.Token>("%+A")).Invoke(this); }
      /// <summary>
      /// Orders by text with ordinal comparison, then by offset, then by line, stopping at the
      /// first difference. For example, "IF" sorts before "If" whatever their positions, because
      /// 'F' (70) is below 'f' (102). A null argument sorts before this token and gives 1. The text
      /// step can return any signed value, not just -1 or 1, so callers should test only the sign.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.PlcProgram.Token obj) { if (this is null) { if (obj is null) { return 0; } else { return -1; } } else { if (obj is null) { return 1; } else { int num = global::System.String.CompareOrdinal(this.TokenText, obj.TokenText); if (num < 0) { return num; } else { if (num > 0) { return num; } else { int num2 = this.TokenOffset; int num3 = obj.TokenOffset; int num1 = Operators.Compare(num2, num3); if (num1 < 0) { return num1; } else { if (num1 > 0) { return num1; } else { int num4 = this.TokenLine; int num5 = obj.TokenLine; return Operators.Compare(num4, num5); } } } } } } }
      /// <summary>
      /// The cast throws InvalidCastException when the argument is not a Token. A null argument
      /// casts to null and so yields 1.
      /// </summary>
      public int CompareTo(object obj) { return this.CompareTo((global::Melronor.Codegen.PlcProgram.Token)obj); }
      /// <summary>
      /// Uses the same text, offset and line order as the typed overload. The comparer argument is
      /// never consulted, so a custom comparer cannot change how the strings or integers compare.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) { global::Melronor.Codegen.PlcProgram.Token obj2 = (global::Melronor.Codegen.PlcProgram.Token)obj; if (this is null) { if (obj2 is null) { return 0; } else { return -1; } } else { if (obj2 is null) { return 1; } else { int num = global::System.String.CompareOrdinal(this.TokenText, obj2.TokenText); if (num < 0) { return num; } else { if (num > 0) { return num; } else { int num2 = this.TokenOffset; int num3 = obj2.TokenOffset; int num1 = Operators.Compare(num2, num3); if (num1 < 0) { return num1; } else { if (num1 > 0) { return num1; } else { int num4 = this.TokenLine; int num5 = obj2.TokenLine; return Operators.Compare(num4, num5); } } } } } } }
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) { if (this is null) { return 0; } else { int num = 0; num = -1640531527 + (this.TokenLine + ((num << 6) + (num >> 2))); num = -1640531527 + (this.TokenOffset + ((num << 6) + (num >> 2))); return -1640531527 + ((this.TokenText == null ? 0 : this.TokenText.GetHashCode()) + ((num << 6) + (num >> 2))); } }
      /// <summary>
      /// Routes through the structural overload so both hash entry points return the same value.
      /// </summary>
      public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
      /// <summary>
      /// Two tokens are equal only when their text matches ordinally and both integers match. Two
      /// null texts count as equal. The comparer is not used.
      /// </summary>
      internal bool Equals(global::Melronor.Codegen.PlcProgram.Token obj, global::System.Collections.IEqualityComparer comp) { if (this is null) { return obj is null; } else { if (!(obj is null)) { return global::System.String.Equals(this.TokenText, obj.TokenText) && this.TokenOffset == obj.TokenOffset && this.TokenLine == obj.TokenLine; } else { return false; } } }
      /// <summary>
      /// A null argument or one that is not a Token gives false instead of throwing.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) { global::Melronor.Codegen.PlcProgram.Token other = obj as global::Melronor.Codegen.PlcProgram.Token; if (other is not null) { return this.Equals(other, comp); } else { return false; } }
      /// <summary>
      /// Applies the same three-field test as the structural overload, so IEquatable, structural
      /// equality and GetHashCode all agree.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.PlcProgram.Token obj) { if (this is null) { return obj is null; } else { if (!(obj is null)) { return global::System.String.Equals(this.TokenText, obj.TokenText) && this.TokenOffset == obj.TokenOffset && this.TokenLine == obj.TokenLine; } else { return false; } } }
      public sealed override bool Equals(object obj) { global::Melronor.Codegen.PlcProgram.Token other = obj as global::Melronor.Codegen.PlcProgram.Token; if (other is not null) { return this.Equals(other); } else { return false; } }
    }

    /// <summary>
    /// IndexedBudget is an exception that carries a label, two long values and a detail string. Its
    /// equality and hash code cover only those four values, never the stack trace or the inner
    /// exception.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
    internal class IndexedBudget : global::System.Exception, global::System.Collections.IStructuralEquatable {
      /// <summary>
      /// These four readonly fields are set only by the four-argument constructor. Data0 to Data3
      /// expose them in the same order.
      /// </summary>
      internal readonly string label;
      internal readonly long firstValue;
      internal readonly long secondValue;
      internal readonly string detail;

      /// <summary>
      /// Arguments are stored as given, with no range or null check on any of them.
      /// </summary>
      internal IndexedBudget(string data0, long data1, long data2, string data3) : base() {
        this.label = data0;
        this.firstValue = data1;
        this.secondValue = data2;
        this.detail = data3;
      }
      /// <summary>
      /// Leaves both strings null and both longs zero. Two such instances are equal under the
      /// Equals overloads below.
      /// </summary>
      internal IndexedBudget() : base() {
      }
      protected IndexedBudget(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) {
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal string Data0 { get { return this.label; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal long Data1 { get { return this.firstValue; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal long Data2 { get { return this.secondValue; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal string Data3 { get { return this.detail; } }
      /// <summary>
      /// Message is printed from the whole exception with %+A rather than taken from a stored
      /// string. No message is passed to the base constructor, so this text is all that readers of
      /// Message see.
      /// </summary>
      public override string Message { get { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.IndexedBudget, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.IndexedBudget, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.IndexedBudget>("%+A")).Invoke((global::Melronor.Codegen.PlcProgram.IndexedBudget)this); } }
      /// <summary>
      /// Folds Data3, Data2, Data1 and then Data0, mixing each into the accumulator the same way
      /// Token does. Each long is first narrowed by XOR of its low and high 32 bits: 0x1_00000002
      /// becomes 2 ^ 1 = 3. Null strings count as 0, and the comparer is ignored.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) { if (this is null) { return 0; } else { int num = 0; num = -1640531527 + ((this.Data3 == null ? 0 : this.Data3.GetHashCode()) + ((num << 6) + (num >> 2))); num = -1640531527 + (((int)this.Data2 ^ (int)(this.Data2 >> 32)) + ((num << 6) + (num >> 2))); num = -1640531527 + (((int)this.Data1 ^ (int)(this.Data1 >> 32)) + ((num << 6) + (num >> 2))); return -1640531527 + ((this.Data0 == null ? 0 : this.Data0.GetHashCode()) + ((num << 6) + (num >> 2))); } }
      public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
      /// <summary>
      /// Null, or any Exception that is not an IndexedBudget, is unequal. Otherwise the two strings
      /// compare ordinally and the two longs exactly, stopping at the first mismatch.
      /// </summary>
      internal bool Equals(global::System.Exception obj, global::System.Collections.IEqualityComparer comp) { if (this is null) { return obj is null; } else { if (!(obj is null)) { if (obj is global::Melronor.Codegen.PlcProgram.IndexedBudget) { return global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data0, ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data0) && ((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data1 == ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data1 && ((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data2 == ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data2 && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data3, ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data3); } else { return false; } } else { return false; } } }
      /// <summary>
      /// Objects that are not exceptions give false before the type test is reached.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) { global::System.Exception other = obj as global::System.Exception; if (other is not null) { return this.Equals(other, comp); } else { return false; } }
      /// <summary>
      /// Applies the same four-field test as the structural overload, without a comparer.
      /// </summary>
      internal bool Equals(global::System.Exception obj) { if (this is null) { return obj is null; } else { if (!(obj is null)) { if (obj is global::Melronor.Codegen.PlcProgram.IndexedBudget) { return global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data0, ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data0) && ((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data1 == ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data1 && ((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data2 == ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data2 && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.IndexedBudget)this).Data3, ((global::Melronor.Codegen.PlcProgram.IndexedBudget)obj).Data3); } else { return false; } } else { return false; } } }
      public override bool Equals(object obj) { global::System.Exception other = obj as global::System.Exception; if (other is not null) { return this.Equals(other); } else { return false; } }
    }

    /// <summary>
    /// AddressCollisionException is the public failure raised for an address collision. It carries
    /// five strings: target, finding code, symbol, address and message. The lowercase properties
    /// read them back at positions 0 to 4.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
    public class AddressCollisionException : global::System.Exception, global::System.Collections.IStructuralEquatable {
      /// <summary>
      /// These readonly fields are filled only by the five-argument constructor. The parameterless
      /// constructor leaves all five null.
      /// </summary>
      internal readonly string target2;
      internal readonly string findingCode2;
      internal readonly string symbol3;
      internal readonly string address3;
      internal readonly string message2;

      /// <summary>
      /// Each argument is kept exactly as passed. Nothing here checks for null or empty strings.
      /// </summary>
      public AddressCollisionException(string target, string findingCode, string symbol, string address, string message) : base() {
        this.target2 = target;
        this.findingCode2 = findingCode;
        this.symbol3 = symbol;
        this.address3 = address;
        this.message2 = message;
      }
      public AddressCollisionException() : base() {
      }
      protected AddressCollisionException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) {
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string target { get { return this.target2; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string findingCode { get { return this.findingCode2; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string symbol { get { return this.symbol3; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public string address { get { return this.address3; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public string message { get { return this.message2; } }
      /// <summary>
      /// Message is the structured %+A print of the whole exception. The message argument therefore
      /// shows up inside that text as one field rather than becoming Message itself. The base
      /// Exception gets no message.
      /// </summary>
      public override string Message { get { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.AddressCollisionException, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.AddressCollisionException, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.AddressCollisionException>("%+A")).Invoke((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this); } }
      /// <summary>
      /// Hashing is delegated to GetCollisionExceptionHashCode with a null comparer, so the
      /// comparer given here is not passed on.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) { if (this is null) { return 0; } else { return GetCollisionExceptionHashCode(this, null); } }
      /// <summary>
      /// Uses the same comparer overload, so both hash entry points agree.
      /// </summary>
      public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
      /// <summary>
      /// Compares all five strings ordinally in field order and stops at the first difference.
      /// Null, or an exception of any other type, is never equal.
      /// </summary>
      public bool Equals(global::System.Exception obj, global::System.Collections.IEqualityComparer comp) { if (this is null) { return obj is null; } else { if (!(obj is null)) { if (obj is global::Melronor.Codegen.PlcProgram.AddressCollisionException) { return global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).target, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).target) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).findingCode, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).findingCode) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).symbol, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).symbol) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).address, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).address) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).message, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).message); } else { return false; } } else { return false; } } }
      /// <summary>
      /// Non-exception arguments give false without reaching the field comparison.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) { global::System.Exception other = obj as global::System.Exception; if (other is not null) { return this.Equals(other, comp); } else { return false; } }
      /// <summary>
      /// Applies the same five-string test as the structural overload. It is public here so callers
      /// can compare a caught Exception directly.
      /// </summary>
      public bool Equals(global::System.Exception obj) { if (this is null) { return obj is null; } else { if (!(obj is null)) { if (obj is global::Melronor.Codegen.PlcProgram.AddressCollisionException) { return global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).target, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).target) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).findingCode, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).findingCode) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).symbol, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).symbol) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).address, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).address) && global::System.String.Equals(((global::Melronor.Codegen.PlcProgram.AddressCollisionException)this).message, ((global::Melronor.Codegen.PlcProgram.AddressCollisionException)obj).message); } else { return false; } } else { return false; } } }
      public override bool Equals(object obj) { global::System.Exception other = obj as global::System.Exception; if (other is not null) { return this.Equals(other); } else { return false; } }
    }

    /// <summary>
    /// AddrSpan is an immutable record of an area name, a symbol, its address text, and two longs
    /// for a starting bit and a length in bits. Equality uses all five fields; ordering and hashing
    /// are delegated to helpers.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class AddrSpan : global::System.IEquatable<AddrSpan>, global::System.Collections.IStructuralEquatable, global::System.IComparable<AddrSpan>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// The raw fields are hidden from the debugger, which shows the matching properties instead.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string area;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string symbol2;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string address2;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly long startBit;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly long lengthBits;

      /// <summary>
      /// DynamicDependency keeps these members through trimming, because the %+A printing in
      /// ToString reads them by reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.PlcProgram.AddrSpan))]
      internal AddrSpan(string area, string symbol, string address, long startBit, long lengthBits) {
        // All five values are stored as given, with no check that the start or length is
        // non-negative.
        this.area = area;
        this.symbol2 = symbol;
        this.address2 = address;
        this.startBit = startBit;
        this.lengthBits = lengthBits;
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal string Area { get { return this.area; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal string Symbol { get { return this.symbol2; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal string Address { get { return this.address2; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal long StartBit { get { return this.startBit; } }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal long LengthBits { get { return this.lengthBits; } }
      /// <summary>
      /// Prints every field through F# structured %+A formatting.
      /// </summary>
      public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.AddrSpan, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.AddrSpan, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.AddrSpan>("%+A")).Invoke(this); }
      /// <summary>
      /// If this span's area sorts ordinally below the other's, that negative result is returned at
      /// once. Otherwise CompareAddrSpans receives both spans and the area result and decides the
      /// final order. A null argument gives 1.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.PlcProgram.AddrSpan obj) { if (this is null) { if (obj is null) { return 0; } else { return -1; } } else { if (obj is null) { return 1; } else { int num; num = global::System.String.CompareOrdinal(this.area, obj.area); if (num < 0) { return num; } else { return CompareAddrSpans(this, obj, num, null); } } } }
      /// <summary>
      /// The cast throws for a non-AddrSpan argument. A null argument gives 1, as in the typed
      /// overload.
      /// </summary>
      public int CompareTo(object obj) { return this.CompareTo((global::Melronor.Codegen.PlcProgram.AddrSpan)obj); }
      /// <summary>
      /// This overload skips the area step and passes both spans straight to
      /// CompareAddrSpansOrdinal. The comparer supplied here is not forwarded.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) { global::Melronor.Codegen.PlcProgram.AddrSpan obj2 = (global::Melronor.Codegen.PlcProgram.AddrSpan)obj; if (this is null) { if (obj2 is null) { return 0; } else { return -1; } } else { if (obj2 is null) { return 1; } else { return CompareAddrSpansOrdinal(this, obj2, null); } } }
      /// <summary>
      /// Hashing is delegated to GetAddrSpanHashCode with a null comparer in place of the one
      /// given.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) { if (this is null) { return 0; } else { return GetAddrSpanHashCode(this, null); } }
      public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
      /// <summary>
      /// All five fields must match: the three strings ordinally, and the two longs exactly.
      /// </summary>
      internal bool Equals(global::Melronor.Codegen.PlcProgram.AddrSpan obj, global::System.Collections.IEqualityComparer comp) { if (this is null) { return obj is null; } else { if (!(obj is null)) { return global::System.String.Equals(this.area, obj.area) && global::System.String.Equals(this.symbol2, obj.symbol2) && global::System.String.Equals(this.address2, obj.address2) && this.startBit == obj.startBit && this.lengthBits == obj.lengthBits; } else { return false; } } }
      /// <summary>
      /// A null argument or one that is not an AddrSpan gives false.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) { global::Melronor.Codegen.PlcProgram.AddrSpan other = obj as global::Melronor.Codegen.PlcProgram.AddrSpan; if (other is not null) { return this.Equals(other, comp); } else { return false; } }
      /// <summary>
      /// Uses the same five-field test as the structural overload, so both equality paths agree.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.PlcProgram.AddrSpan obj) { if (this is null) { return obj is null; } else { if (!(obj is null)) { return global::System.String.Equals(this.area, obj.area) && global::System.String.Equals(this.symbol2, obj.symbol2) && global::System.String.Equals(this.address2, obj.address2) && this.startBit == obj.startBit && this.lengthBits == obj.lengthBits; } else { return false; } } }
      public sealed override bool Equals(object obj) { global::Melronor.Codegen.PlcProgram.AddrSpan other = obj as global::Melronor.Codegen.PlcProgram.AddrSpan; if (other is not null) { return this.Equals(other); } else { return false; } }
    }

    /// <summary>
    /// ExplicitHardwareSelector is an F# function object with no state. It maps a VendorGlobalSym
    /// to an optional tuple describing its explicit hardware binding.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class ExplicitHardwareSelector : global::Microsoft.FSharp.Core.FSharpFunc<VendorGlobalSym, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, bool, string>>> {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ExplicitHardwareSelector() : base() {
      }
      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, bool, string>> Invoke(VendorGlobalSym g) {
        // Only the symbol's tag binding decides whether a tuple is produced.
        VendorAddressBinding relation = g.tagBinding;
        // Tag 1 is the case read here as VendorAddressBinding.ExplicitHardware.
        if (relation.Tag == 1) { {  VendorAddressBinding.ExplicitHardware portArg00 = ((global::Melronor.Codegen.VendorAddressBinding.ExplicitHardware)relation);
        // The tuple order is tag name, raw address, output flag, data type. IsOutputSelector and
        // NameSelector read this same order.
        return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, bool, string>>.Some(new global::System.Tuple<string, string, bool, string>(g.tagName, portArg00._rawAddr, portArg00._isOutput, portArg00._dataType));} }
        // Every other binding returns null, which FSharpOption treats as None.
        return null;
      }
      /// <summary>
      /// One shared instance is enough because the class holds no state.
      /// </summary>
      internal static readonly global::Melronor.Codegen.PlcProgram.ExplicitHardwareSelector Instance = new global::Melronor.Codegen.PlcProgram.ExplicitHardwareSelector();
    }
    /// <summary>
    /// IsOutputSelector is a stateless predicate over the four-element hardware tuple.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class IsOutputSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, bool, string>, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal IsOutputSelector() : base() {
      }
      public override bool Invoke(global::System.Tuple<string, string, bool, string> tupledArg) {
        string item1 = tupledArg.Item1;
        string item3 = tupledArg.Item2;
        bool item4 = tupledArg.Item3;
        string item5 = tupledArg.Item4;
        // Returns the third element, the output flag in ExplicitHardwareSelector's order.
        return item4;
      }
      /// <summary>
      /// Shared single instance; the selector holds no state.
      /// </summary>
      internal static readonly global::Melronor.Codegen.PlcProgram.IsOutputSelector Instance = new global::Melronor.Codegen.PlcProgram.IsOutputSelector();
    }
    /// <summary>
    /// NameSelector projects the four-element hardware tuple to its tag name.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class NameSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, bool, string>, string> {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal NameSelector() : base() {
      }
      public override string Invoke(global::System.Tuple<string, string, bool, string> tupledArg) {
        string item1 = tupledArg.Item1;
        string item3 = tupledArg.Item2;
        bool item4 = tupledArg.Item3;
        string item5 = tupledArg.Item4;
        // The first element is the tag name that ExplicitHardwareSelector copied from the symbol.
        return item1;
      }
      /// <summary>
      /// Shared single instance; the selector holds no state.
      /// </summary>
      internal static readonly global::Melronor.Codegen.PlcProgram.NameSelector Instance = new global::Melronor.Codegen.PlcProgram.NameSelector();
    }
    /// <summary>
    /// ApplyStringFunc forwards each call to Inner. PartialStringApplication returns one of these
    /// for the function left after the first argument is applied.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class ApplyStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      /// <summary>
      /// Set once by the constructor and never replaced.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ApplyStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// The result, and any exception, come from Inner unchanged.
      /// </summary>
      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// PartialStringApplication wraps a curried function that takes two strings, so each string can
    /// be supplied in a separate call.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class PartialStringApplication : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal PartialStringApplication(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// Invoking with the first string calls Inner once and wraps the function it returns. For
      /// example, if Inner joins its two strings, Invoke("a") gives a wrapper whose Invoke("b")
      /// returns that join of "a" and "b". Each call allocates a new ApplyStringFunc.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg21;
        arg21 = ((global::Microsoft.FSharp.Core.FSharpFunc<string, string>)this.Inner.Invoke(arg10));
        return new global::Melronor.Codegen.PlcProgram.ApplyStringFunc(arg21);
      }
    }
    /// <summary>
    /// StringFunctionWrapper forwards a string function exactly as ApplyStringFunc does, but as a
    /// separate type.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class StringFunctionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      /// <summary>
      /// Set once by the constructor and never replaced.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringFunctionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// Returns whatever Inner returns for the argument, and lets its exceptions pass through.
      /// </summary>
      public override string Invoke(string arg30) {
        return this.Inner.Invoke(arg30);
      }
    }
  }
}
