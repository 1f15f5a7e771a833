/*
 * Holds the results of a TwinCAT-target export as two value records. BeckhoffTwincatBundle carries
 * target metadata, user function block names, several rung and tag counts, the generated PLCopen
 * XML, structured text, EtherCAT link TSV and HMI tag CSV texts, and a string kept in a field
 * named sha256. TwincatNativeFile pairs a file name, kind and object name with an XML text. Both
 * types only store what their constructors receive; nothing here computes the counts, the texts or
 * the hash string. Equality, hashing and ordering are structural over every field, so records with
 * identical contents behave as the same key in dictionaries, sets and sorts.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Export.PlcVendors.BeckhoffTwincat {
/// <summary>
/// Record for one export result. Its properties only return the stored fields. Equals, GetHashCode
/// and CompareTo all read all eighteen fields, so a difference in any one of them, even a single
/// character in a payload text, makes two bundles unequal.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class BeckhoffTwincatBundle : IEquatable<BeckhoffTwincatBundle>, System.Collections.IStructuralEquatable, IComparable<BeckhoffTwincatBundle>, IComparable, System.Collections.IStructuralComparable
{
  /// <summary>
  /// Stores each argument in its field, in order, with no checks. Null strings and a null list are
  /// accepted. Because the arguments are positional and seven int or double values sit next to each
  /// other, swapping two counts at a call site still compiles and silently stores wrong statistics.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle))]
  public BeckhoffTwincatBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, FSharpList<string> userFbNames, int userFbCount, int userFbBodyRungCount, int flatRungCount, int minimizedRungCount, int mainLdRungCount, double rungReductionPct, int directPhysicalOutputWriteTags, string twincatPlcopenXml, string twincatUserFbSt, string twincatEtherCatLinksTsv, string beckhoffTcHmiTagsCsv, string sha256)
  {
    this.targetProfile = targetProfile;
    this.vendor = vendor;
    this.plcSeries = plcSeries;
    this.engineeringTool = engineeringTool;
    this.programName = programName;
    this.userFbNames = userFbNames;
    this.userFbCount = userFbCount;
    this.userFbBodyRungCount = userFbBodyRungCount;
    this.flatRungCount = flatRungCount;
    this.minimizedRungCount = minimizedRungCount;
    this.mainLdRungCount = mainLdRungCount;
    this.rungReductionPct = rungReductionPct;
    this.directPhysicalOutputWriteTags = directPhysicalOutputWriteTags;
    this.twincatPlcopenXml = twincatPlcopenXml;
    this.twincatUserFbSt = twincatUserFbSt;
    this.twincatEtherCatLinksTsv = twincatEtherCatLinksTsv;
    this.beckhoffTcHmiTagsCsv = beckhoffTcHmiTagsCsv;
    this.sha256 = sha256;
  }
  /// <summary>
  /// First key in ordering and the last value mixed into the hash. Compared ordinally, so case and
  /// culture are not folded.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string targetProfile;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string vendor;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string plcSeries;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string engineeringTool;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string programName;
  /// <summary>
  /// F# immutable list of names. Equality, hashing and ordering go through F# structural helpers
  /// that walk the list element by element. userFbCount is stored separately, and nothing here
  /// checks that it matches the list length.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpList<string> userFbNames;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int userFbCount;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int userFbBodyRungCount;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int flatRungCount;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int minimizedRungCount;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int mainLdRungCount;
  /// <summary>
  /// Only non-integer statistic. The two Equals overloads treat NaN differently: the comparer
  /// overload uses plain ==, so NaN never equals NaN there. The typed overload counts two NaNs as
  /// equal.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal double rungReductionPct;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int directPhysicalOutputWriteTags;
  /// <summary>
  /// The four text payloads from here on can be long. In ordering they are compared only after
  /// every metadata field and count ties, so their content is scanned only in that case.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string twincatPlcopenXml;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string twincatUserFbSt;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string twincatEtherCatLinksTsv;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string beckhoffTcHmiTagsCsv;
  /// <summary>
  /// Stored exactly as passed in; nothing here recomputes it or checks it against the payload
  /// texts. It is the final tie-breaker in ordering and the first value mixed into the hash.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string sha256;

  /// <summary>
  /// Query: The 'TargetProfile' property
  /// </summary>
  /// <returns>The value of property 'TargetProfile'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string TargetProfile { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return targetProfile; } }

  /// <summary>
  /// Query: The 'Vendor' property
  /// </summary>
  /// <returns>The value of property 'Vendor'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public string Vendor { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return vendor; } }

  /// <summary>
  /// Query: The 'PlcSeries' property
  /// </summary>
  /// <returns>The value of property 'PlcSeries'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public string PlcSeries { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return plcSeries; } }

  /// <summary>
  /// Query: The 'EngineeringTool' property
  /// </summary>
  /// <returns>The value of property 'EngineeringTool'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public string EngineeringTool { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return engineeringTool; } }

  /// <summary>
  /// Query: The 'ProgramName' property
  /// </summary>
  /// <returns>The value of property 'ProgramName'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public string ProgramName { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return programName; } }

  /// <summary>
  /// Query: The 'UserFbNames' property
  /// </summary>
  /// <returns>The value of property 'UserFbNames'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public FSharpList<string> UserFbNames { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return userFbNames; } }

  /// <summary>
  /// Query: The 'UserFbCount' property
  /// </summary>
  /// <returns>The value of property 'UserFbCount'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public int UserFbCount { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return userFbCount; } }

  /// <summary>
  /// Query: The 'UserFbBodyRungCount' property
  /// </summary>
  /// <returns>The value of property 'UserFbBodyRungCount'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
  public int UserFbBodyRungCount { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return userFbBodyRungCount; } }

  /// <summary>
  /// Query: The 'FlatRungCount' property
  /// </summary>
  /// <returns>The value of property 'FlatRungCount'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
  public int FlatRungCount { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return flatRungCount; } }

  /// <summary>
  /// Query: The 'MinimizedRungCount' property
  /// </summary>
  /// <returns>The value of property 'MinimizedRungCount'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
  public int MinimizedRungCount { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return minimizedRungCount; } }

  /// <summary>
  /// Query: The 'MainLdRungCount' property
  /// </summary>
  /// <returns>The value of property 'MainLdRungCount'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
  public int MainLdRungCount { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return mainLdRungCount; } }

  /// <summary>
  /// Query: The 'RungReductionPct' property
  /// </summary>
  /// <returns>The value of property 'RungReductionPct'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
  public double RungReductionPct { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return rungReductionPct; } }

  /// <summary>
  /// Query: The 'DirectPhysicalOutputWriteTags' property
  /// </summary>
  /// <returns>The value of property 'DirectPhysicalOutputWriteTags'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
  public int DirectPhysicalOutputWriteTags { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return directPhysicalOutputWriteTags; } }

  /// <summary>
  /// Query: The 'TwincatPlcopenXml' property
  /// </summary>
  /// <returns>The value of property 'TwincatPlcopenXml'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
  public string TwincatPlcopenXml { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return twincatPlcopenXml; } }

  /// <summary>
  /// Query: The 'TwincatUserFbSt' property
  /// </summary>
  /// <returns>The value of property 'TwincatUserFbSt'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
  public string TwincatUserFbSt { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return twincatUserFbSt; } }

  /// <summary>
  /// Query: The 'TwincatEtherCatLinksTsv' property
  /// </summary>
  /// <returns>The value of property 'TwincatEtherCatLinksTsv'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
  public string TwincatEtherCatLinksTsv { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return twincatEtherCatLinksTsv; } }

  /// <summary>
  /// Query: The 'BeckhoffTcHmiTagsCsv' property
  /// </summary>
  /// <returns>The value of property 'BeckhoffTcHmiTagsCsv'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
  public string BeckhoffTcHmiTagsCsv { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return beckhoffTcHmiTagsCsv; } }

  /// <summary>
  /// Query: The 'Sha256' property
  /// </summary>
  /// <returns>The value of property 'Sha256'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
  public string Sha256 { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return sha256; } }

  /// <summary>
  /// Prints the contents as nested parenthesized terms
  /// </summary>
  /// <returns>Return Value: A string representation of the object.</returns>
  public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle>("%+A")).Invoke(this); }

  /// <summary>
  /// Orders two bundles field by field in declaration order, and the first non-zero result wins. A
  /// null argument returns 1, so any bundle sorts after null.
  /// </summary>
  public int CompareTo(BeckhoffTwincatBundle obj) {
    if ((object)obj != (object)null) {
      int c;
      // F#'s generic comparer is passed on to CompareRemainingFields. There it is used only for
      // the name list and the double; strings and ints are compared directly.
      global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // Ordinal comparison works on UTF-16 code units. For example, "Zeta" vs "alpha" compares 'Z'
      // (90) with 'a' (97) and gives a negative result, so uppercase sorts before lowercase. A
      // null string sorts before any non-null string.
      c = string.CompareOrdinal(this.targetProfile, obj.targetProfile);
      if (c != 0) return c;
      c = string.CompareOrdinal(this.vendor, obj.vendor);
      if (c != 0) return c;
      return this.CompareRemainingFields(obj, comp);
    } else { return 1; }
  }

  /// <summary>
  /// Casts directly rather than with as. A null argument reaches the typed overload and returns 1,
  /// while an object of another type throws InvalidCastException instead of returning a result.
  /// </summary>
  public int CompareTo(object obj)
  {
    return CompareTo((global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle)obj);
  }

  /// <summary>
  /// Structural overload used by F# generic comparison. It walks the same field order as the typed
  /// CompareTo but passes the caller's comparer down for the list and the double. A non-bundle
  /// argument makes the cast throw.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp)
  {
    BeckhoffTwincatBundle tmp = (BeckhoffTwincatBundle)obj;
    if ((object)tmp != (object)null) {
      int c;
      c = string.CompareOrdinal(this.targetProfile, tmp.targetProfile);
      if (c != 0) return c;
      c = string.CompareOrdinal(this.vendor, tmp.vendor);
      if (c != 0) return c;
      return this.CompareRemainingFields(tmp, comp);
    } else { return 1; }
  }

  /// <summary>
  /// Continues the lexicographic comparison after targetProfile and vendor tie. For example, two
  /// bundles that differ only in flatRungCount, 12 vs 9, return 12.CompareTo(9) = 1 at that step,
  /// and no later field is read.
  /// </summary>
  private int CompareRemainingFields(BeckhoffTwincatBundle other, global::System.Collections.IComparer comp)
  {
    int c;
    c = string.CompareOrdinal(this.plcSeries, other.plcSeries);
    if (c != 0) { return c; }
    c = string.CompareOrdinal(this.engineeringTool, other.engineeringTool);
    if (c != 0) { return c; }
    c = string.CompareOrdinal(this.programName, other.programName);
    if (c != 0) { return c; }
    // Compares the name lists element by element through comp. The first differing name decides;
    // if one list is a prefix of the other, the shorter one decides the order.
    c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<string>>(comp, this.userFbNames, other.userFbNames);
    if (c != 0) { return c; }
    // The five counts are compared by numeric value in declaration order. userFbCount outranks the
    // rung counts, so a bundle with fewer user function blocks sorts first even when its rung
    // counts are larger.
    c = this.userFbCount.CompareTo(other.userFbCount);
    if (c != 0) { return c; }
    c = this.userFbBodyRungCount.CompareTo(other.userFbBodyRungCount);
    if (c != 0) { return c; }
    c = this.flatRungCount.CompareTo(other.flatRungCount);
    if (c != 0) { return c; }
    c = this.minimizedRungCount.CompareTo(other.minimizedRungCount);
    if (c != 0) { return c; }
    c = this.mainLdRungCount.CompareTo(other.mainLdRungCount);
    if (c != 0) { return c; }
    // The double goes through comp, not double.CompareTo, so its ordering follows whatever
    // comparer the caller supplied.
    c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.rungReductionPct, other.rungReductionPct);
    if (c != 0) { return c; }
    c = this.directPhysicalOutputWriteTags.CompareTo(other.directPhysicalOutputWriteTags);
    if (c != 0) { return c; }
    c = string.CompareOrdinal(this.twincatPlcopenXml, other.twincatPlcopenXml);
    if (c != 0) { return c; }
    c = string.CompareOrdinal(this.twincatUserFbSt, other.twincatUserFbSt);
    if (c != 0) { return c; }
    c = string.CompareOrdinal(this.twincatEtherCatLinksTsv, other.twincatEtherCatLinksTsv);
    if (c != 0) { return c; }
    c = string.CompareOrdinal(this.beckhoffTcHmiTagsCsv, other.beckhoffTcHmiTagsCsv);
    if (c != 0) { return c; }
    // Last field. Two bundles reach this point only when all seventeen earlier fields compare
    // equal, and a zero result here means the ordering sees them as the same.
    return string.CompareOrdinal(this.sha256, other.sha256);
  }

  /// <summary>
  /// Folds the fields in reverse declaration order, sha256 first and targetProfile last. Each step
  /// sets hash = constant + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2). For example, a
  /// running hash of 8 contributes 512 + 2 = 514 to the next step. Strings use their own
  /// GetHashCode; only the list and the double use comp.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp)
  {
    int hashCode = 0;
    // Starting from 0, the shift terms vanish, so after this step the hash is the constant plus
    // the sha256 string hash, or plus 0 when it is null.
    hashCode = 
      -1640531527 + ((object)this.sha256 == null? 0: this.sha256.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.beckhoffTcHmiTagsCsv == null? 0: this.beckhoffTcHmiTagsCsv.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.twincatEtherCatLinksTsv == null? 0: this.twincatEtherCatLinksTsv.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.twincatUserFbSt == null? 0: this.twincatUserFbSt.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.twincatPlcopenXml == null? 0: this.twincatPlcopenXml.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    // Integer fields add their raw value. Two bundles that differ only by moving one unit between
    // neighbouring counts still get different hashes, because each count is mixed in at a
    // different step.
    hashCode = 
      -1640531527 + this.directPhysicalOutputWriteTags + ((hashCode << 6) + (hashCode >> 2));
    // The double is hashed through comp, so its contribution depends on the comparer the caller
    // passes.
    hashCode = 
      -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.rungReductionPct) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + this.mainLdRungCount + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + this.minimizedRungCount + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + this.flatRungCount + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + this.userFbBodyRungCount + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + this.userFbCount + ((hashCode << 6) + (hashCode >> 2));
    // The list hash comes from F#'s structural hashing through comp, so two lists holding the same
    // names in the same order hash alike.
    hashCode = 
      -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<string>>(comp, this.userFbNames) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.programName == null? 0: this.programName.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.engineeringTool == null? 0: this.engineeringTool.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.plcSeries == null? 0: this.plcSeries.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.vendor == null? 0: this.vendor.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    // Final step. targetProfile, the first ordering key, is mixed in last. Its hash is only
    // weighted once, while earlier fields have been shifted through many rounds.
    hashCode = 
      -1640531527 + ((object)this.targetProfile == null? 0: this.targetProfile.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    return hashCode;
  }

  /// <summary>
  /// Default hash used by dictionaries and sets. It delegates to the structural overload with F#'s
  /// generic equality comparer.
  /// </summary>
  public sealed override int GetHashCode() { return 
    this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }

  /// <summary>
  /// Structural equality. The &amp;&amp; chain runs in declaration order and stops at the first
  /// mismatch. Strings use String.Equals, which is ordinal and treats two nulls as equal. The
  /// double uses plain ==, so a NaN rungReductionPct makes this return false even against itself.
  /// </summary>
  public bool Equals(BeckhoffTwincatBundle obj, global::System.Collections.IEqualityComparer comp) {
    if ((object)obj != (object)null) {
      return
      System.String.Equals(this.targetProfile, obj.targetProfile) &&
      System.String.Equals(this.vendor, obj.vendor) &&
      System.String.Equals(this.plcSeries, obj.plcSeries) &&
      System.String.Equals(this.engineeringTool, obj.engineeringTool) &&
      System.String.Equals(this.programName, obj.programName) &&
      global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<string>>(comp, this.userFbNames, obj.userFbNames) &&
      this.userFbCount == obj.userFbCount &&
      this.userFbBodyRungCount == obj.userFbBodyRungCount &&
      this.flatRungCount == obj.flatRungCount &&
      this.minimizedRungCount == obj.minimizedRungCount &&
      this.mainLdRungCount == obj.mainLdRungCount &&
      this.rungReductionPct == obj.rungReductionPct &&
      this.directPhysicalOutputWriteTags == obj.directPhysicalOutputWriteTags &&
      System.String.Equals(this.twincatPlcopenXml, obj.twincatPlcopenXml) &&
      System.String.Equals(this.twincatUserFbSt, obj.twincatUserFbSt) &&
      System.String.Equals(this.twincatEtherCatLinksTsv, obj.twincatEtherCatLinksTsv) &&
      System.String.Equals(this.beckhoffTcHmiTagsCsv, obj.beckhoffTcHmiTagsCsv) &&
      System.String.Equals(this.sha256, obj.sha256);
    } else { return false; }
  }

  /// <summary>
  /// Uses as, so a null argument or an object of another type returns false rather than throwing,
  /// unlike CompareTo(object).
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
  {
    BeckhoffTwincatBundle tmp = obj as global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle;
    if ((object)tmp != (object)null) { return this.Equals(tmp, comp); }
    return false;
  }

  /// <summary>
  /// Typed equality used by IEquatable and the object override. It matches the comparer overload
  /// except that the list goes through F#'s ER equality and two NaN rungReductionPct values count
  /// as equal.
  /// </summary>
  public bool Equals(BeckhoffTwincatBundle obj) {
    if ((object)obj != (object)null) {
      return
      System.String.Equals(this.targetProfile, obj.targetProfile) &&
      System.String.Equals(this.vendor, obj.vendor) &&
      System.String.Equals(this.plcSeries, obj.plcSeries) &&
      System.String.Equals(this.engineeringTool, obj.engineeringTool) &&
      System.String.Equals(this.programName, obj.programName) &&
      global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.userFbNames, obj.userFbNames) &&
      this.userFbCount == obj.userFbCount &&
      this.userFbBodyRungCount == obj.userFbBodyRungCount &&
      this.flatRungCount == obj.flatRungCount &&
      this.minimizedRungCount == obj.minimizedRungCount &&
      this.mainLdRungCount == obj.mainLdRungCount &&
      (this.rungReductionPct == obj.rungReductionPct || (double.IsNaN(this.rungReductionPct) && double.IsNaN(obj.rungReductionPct))) &&
      this.directPhysicalOutputWriteTags == obj.directPhysicalOutputWriteTags &&
      System.String.Equals(this.twincatPlcopenXml, obj.twincatPlcopenXml) &&
      System.String.Equals(this.twincatUserFbSt, obj.twincatUserFbSt) &&
      System.String.Equals(this.twincatEtherCatLinksTsv, obj.twincatEtherCatLinksTsv) &&
      System.String.Equals(this.beckhoffTcHmiTagsCsv, obj.beckhoffTcHmiTagsCsv) &&
      System.String.Equals(this.sha256, obj.sha256);
    } else { return false; }
  }

  /// <summary>
  /// Object override. It returns false for null or another type, and otherwise delegates to the
  /// typed Equals, including its NaN-equals-NaN rule.
  /// </summary>
  public sealed override bool Equals(object obj) {
    BeckhoffTwincatBundle tmp = obj as global::Melronor.Export.PlcVendors.BeckhoffTwincat.BeckhoffTwincatBundle;
    if ((object)tmp != (object)null) { return this.Equals(tmp); }
    return false;
  }
}

/// <summary>
/// Record for one native TwinCAT file: a file name, a kind string, an object name and its XML text.
/// All four fields are strings, so equality, hashing and ordering need no F# structural helpers.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class TwincatNativeFile : IEquatable<TwincatNativeFile>, System.Collections.IStructuralEquatable, IComparable<TwincatNativeFile>, IComparable, System.Collections.IStructuralComparable
{
  /// <summary>
  /// Stores the four arguments as given. Nulls are allowed, and nothing checks that the name fields
  /// match the XML content.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile))]
  public TwincatNativeFile(string fileName, string kind, string objectName, string xml)
  {
    this.fileName = fileName;
    this.kind = kind;
    this.objectName = objectName;
    this.xml = xml;
  }
  /// <summary>
  /// First ordering key. A list of these records sorts by file name, ordinally, before any other
  /// field is looked at.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string fileName;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string kind;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string objectName;
  /// <summary>
  /// Last ordering key and the first value mixed into the hash. It is compared only when the three
  /// name fields tie.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string xml;

  /// <summary>
  /// Query: The 'FileName' property
  /// </summary>
  /// <returns>The value of property 'FileName'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string FileName { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return fileName; } }

  /// <summary>
  /// Query: The 'Kind' property
  /// </summary>
  /// <returns>The value of property 'Kind'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public string Kind { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return kind; } }

  /// <summary>
  /// Query: The 'ObjectName' property
  /// </summary>
  /// <returns>The value of property 'ObjectName'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public string ObjectName { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return objectName; } }

  /// <summary>
  /// Query: The 'Xml' property
  /// </summary>
  /// <returns>The value of property 'Xml'</returns>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public string Xml { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return xml; } }

  /// <summary>
  /// Prints the contents as nested parenthesized terms
  /// </summary>
  /// <returns>Return Value: A string representation of the object.</returns>
  public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile>("%+A")).Invoke(this); }

  /// <summary>
  /// Lexicographic ordinal ordering: fileName, kind, objectName, then xml, where the first non-zero
  /// result wins. For example, "b.xml" vs "a.xml" returns positive at the first step. A null
  /// argument returns 1.
  /// </summary>
  public int CompareTo(TwincatNativeFile obj) {
    if ((object)obj != (object)null) {
      int c;
      c = string.CompareOrdinal(this.fileName, obj.fileName); 
      if (c != 0) return c;
      c = string.CompareOrdinal(this.kind, obj.kind); 
      if (c != 0) return c;
      c = string.CompareOrdinal(this.objectName, obj.objectName); 
      if (c != 0) return c;
      return string.CompareOrdinal(this.xml, obj.xml);
    } else { return 1; }
  }

  /// <summary>
  /// Direct cast. Null returns 1 through the typed overload, while a different type throws
  /// InvalidCastException.
  /// </summary>
  public int CompareTo(object obj)
  {
    return CompareTo((global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile)obj);
  }

  /// <summary>
  /// Structural overload. comp is never used because every field is a string compared ordinally, so
  /// the result always equals the typed CompareTo's.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp)
  {
    TwincatNativeFile tmp = (TwincatNativeFile)obj;
    if ((object)tmp != (object)null) {
      int c;
      c = string.CompareOrdinal(this.fileName, tmp.fileName); 
      if (c != 0) return c;
      c = string.CompareOrdinal(this.kind, tmp.kind); 
      if (c != 0) return c;
      c = string.CompareOrdinal(this.objectName, tmp.objectName); 
      if (c != 0) return c;
      return string.CompareOrdinal(this.xml, tmp.xml);
    } else { return 1; }
  }

  /// <summary>
  /// Same reverse-order fold as the bundle hash: xml first, fileName last. Each step adds the
  /// constant, the field's string hash (0 for null) and (hash &lt;&lt; 6) + (hash &gt;&gt; 2).
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp)
  {
    int hashCode = 0;
    hashCode = 
      -1640531527 + ((object)this.xml == null? 0: this.xml.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.objectName == null? 0: this.objectName.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.kind == null? 0: this.kind.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    hashCode = 
      -1640531527 + ((object)this.fileName == null? 0: this.fileName.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2));
    return hashCode;
  }

  /// <summary>
  /// Delegates to the structural overload. Since comp is unused there, the default and structural
  /// hashes are always equal.
  /// </summary>
  public sealed override int GetHashCode() { return 
    this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }

  /// <summary>
  /// comp is ignored; the four strings are compared with ordinal String.Equals, stopping at the
  /// first mismatch.
  /// </summary>
  public bool Equals(TwincatNativeFile obj, global::System.Collections.IEqualityComparer comp) {
    if ((object)obj != (object)null) {
      return
      System.String.Equals(this.fileName, obj.fileName) &&
      System.String.Equals(this.kind, obj.kind) &&
      System.String.Equals(this.objectName, obj.objectName) &&
      System.String.Equals(this.xml, obj.xml);
    } else { return false; }
  }

  /// <summary>
  /// Uses as, so null or a foreign type returns false rather than throwing.
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
  {
    TwincatNativeFile tmp = obj as global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile;
    if ((object)tmp != (object)null) { return this.Equals(tmp, comp); }
    return false;
  }

  /// <summary>
  /// Same four ordinal checks as the comparer overload, so both equality paths always agree for
  /// this record.
  /// </summary>
  public bool Equals(TwincatNativeFile obj) {
    if ((object)obj != (object)null) {
      return
      System.String.Equals(this.fileName, obj.fileName) &&
      System.String.Equals(this.kind, obj.kind) &&
      System.String.Equals(this.objectName, obj.objectName) &&
      System.String.Equals(this.xml, obj.xml);
    } else { return false; }
  }

  /// <summary>
  /// Object override. It delegates to the typed Equals after an as cast, returning false for null
  /// or another type.
  /// </summary>
  public sealed override bool Equals(object obj) {
    TwincatNativeFile tmp = obj as global::Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeFile;
    if ((object)tmp != (object)null) { return this.Equals(tmp); }
    return false;
  }
}
} // namespace
