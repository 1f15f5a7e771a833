/*
 * Defines equality for a cache entry, an immutable record of catalog metadata for a library item,
 * and small function objects that read, filter and map JSON catalog entries. The JSON readers get
 * "id", "label" and "category" through GetStringOrEmpty, so a missing property arrives as an empty
 * string, and each reader decides what counts as blank. Mappers that capture a Bundle mark each
 * result by whether its id is a key of the bundle's assetsByRelativePath. The record's equality,
 * ordering and hashing run the first few field checks inline and hand the rest to helpers on
 * HostLibrary. The stateless function objects are single shared instances built in static
 * constructors, and the closures that capture values set them once in their constructors.
 */
using System;
using System.Text.Json;
using Melronor.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Host
{
  public static partial class HostLibrary
  {
    internal sealed partial class DynamicCacheEntry : global::System.IEquatable<global::Melronor.Host.HostLibrary.DynamicCacheEntry>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Host.HostLibrary.DynamicCacheEntry>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Structural equality under a caller-supplied comparer. Fields are checked in the order
      /// Checksum, Path, MimeValue, AssetDeps, and the first mismatch gives false. Two nulls are
      /// equal, and a null against a non-null entry is unequal.
      /// </summary>
      internal bool Equals(global::Melronor.Host.HostLibrary.DynamicCacheEntry obj, global::System.Collections.IEqualityComparer comp)
      {
        bool result;
        if (this != null) {
          if (obj != null) {
            // Byte arrays are reference types, so a plain == would test identity. The F# generic
            // equality helper compares them element by element, so two entries whose checksum
            // bytes match in separate array instances still count as equal.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, Checksum, obj.Checksum) == true) {
              // Static string.Equals is ordinal and case-sensitive and accepts nulls, so two null
              // paths are equal while "A.glb" and "a.glb" are not.
              if (string.Equals(Path, obj.Path) == true) {
                if (string.Equals(MimeValue, obj.MimeValue) == true) {
                  global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostLibrary.Asset> a;
                  global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostLibrary.Asset> b;
                  // The dependency lists are compared by FSharpList's own structural Equals with
                  // the same comparer, so each Asset pair is compared by comp rather than by
                  // reference, in list order.
                  a = AssetDeps;
                  b = obj.AssetDeps;
                  result = a.Equals((object)b, comp);
                }
                else
                  result = false;
              }
              else
                result = false;
            }
            else
              result = false;
          }
          else
            result = false;
        }
        else
          result = obj == null;
        return result;
      }
      /// <summary>
      /// IStructuralEquatable entry point. The `as` cast gives null for null or any other type, and
      /// that case returns false without calling the typed overload.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        global::Melronor.Host.HostLibrary.DynamicCacheEntry b;
        global::Melronor.Host.HostLibrary.DynamicCacheEntry a;
        b = this;
        a = obj as global::Melronor.Host.HostLibrary.DynamicCacheEntry;
        bool result;
        if (a != null)
          result = b.Equals(a, comp);
        else
          result = false;
        return result;
      }
      /// <summary>
      /// IEquatable form with the same order of checks. It uses the ER (equivalence relation) form
      /// of F# generic equality, under which a floating-point NaN equals itself, so an entry always
      /// equals itself.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostLibrary.DynamicCacheEntry obj)
      {
        bool result;
        if (this != null) {
          if (obj != null)
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(Checksum, obj.Checksum) == true) {
              if (string.Equals(Path, obj.Path) == true) {
                if (string.Equals(MimeValue, obj.MimeValue) == true)
                  result = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostLibrary.Asset>>(AssetDeps, obj.AssetDeps);
                else
                  result = false;
              }
              else
                result = false;
            }
            else
              result = false;
          else
            result = false;
        }
        else
          result = obj == null;
        return result;
      }
      /// <summary>
      /// Object.Equals override that routes into the typed Equals. Null and objects of any other
      /// type give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        global::Melronor.Host.HostLibrary.DynamicCacheEntry a = obj as global::Melronor.Host.HostLibrary.DynamicCacheEntry;
        bool result;
        if (a != null)
          result = this.Equals(a);
        else
          result = false;
        return result;
      }
    }
    /// <summary>
    /// Immutable record. Every field is set once by the constructor and exposed through a read-only
    /// property. The optional fields use FSharpOption, where null stands for None, so a caller must
    /// check for null before reading .Value.
    /// </summary>
    [global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class LibrarySeoModel : global::System.IEquatable<global::Melronor.Host.HostLibrary.LibrarySeoModel>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Host.HostLibrary.LibrarySeoModel>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing fields are internal, and CompareTo and Equals below read them directly rather than
      /// through the property getters.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string idValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string labelValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string categoryValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string descriptionValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string releaseVersionValue;
      /// <summary>
      /// A plain bool, not an option, so "no thumbnail" and "unknown" cannot be told apart.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool hasThumbnailValue;
      /// <summary>
      /// The three glb fields (path, sha, bytes) are independent options. Nothing in this type
      /// requires all three to be Some together, so each one has to be checked on its own.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> glbPathValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> glbShaValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<long> glbBytesValue;
      /// <summary>
      /// The archive path, sha and byte count are also separate options, with no rule tying them to
      /// each other or to the glb fields.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> archivePathValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> archiveShaValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<long> archiveBytesValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> ds2PathValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> metadataPathValue;
      /// <summary>
      /// Holds the array reference exactly as passed to the constructor. No length is enforced
      /// here, and the array's contents stay mutable through any other reference to it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<double[]> sizeMetersValue;
      /// <summary>
      /// Immutable F# lists. Equality and hashing treat them by content and order, so the same
      /// names in a different order make a different record.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<string> jointNamesValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<string> portNamesValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string dataLicenseValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string codeLicenseValue;

      /// <summary>
      /// CompilationMapping index 0 marks Id as the first record field. The indices 0 through 18
      /// follow the constructor's argument order, which F# reflection and the "%A" printer use.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string Id
      {
        get {
          return idValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string Label
      {
        get {
          return labelValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string Category
      {
        get {
          return categoryValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public string Description
      {
        get {
          return descriptionValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public string ReleaseVersion
      {
        get {
          return releaseVersionValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public bool HasThumbnail
      {
        get {
          return hasThumbnailValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> GlbPath
      {
        get {
          return glbPathValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> GlbSha
      {
        get {
          return glbShaValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      public global::Microsoft.FSharp.Core.FSharpOption<long> GlbBytes
      {
        get {
          return glbBytesValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> ArchivePath
      {
        get {
          return archivePathValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> ArchiveSha
      {
        get {
          return archiveShaValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
      public global::Microsoft.FSharp.Core.FSharpOption<long> ArchiveBytes
      {
        get {
          return archiveBytesValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> Ds2Path
      {
        get {
          return ds2PathValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> MetadataPath
      {
        get {
          return metadataPathValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
      public global::Microsoft.FSharp.Core.FSharpOption<double[]> SizeMeters
      {
        get {
          return sizeMetersValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
      public global::Microsoft.FSharp.Collections.FSharpList<string> JointNames
      {
        get {
          return jointNamesValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
      public global::Microsoft.FSharp.Collections.FSharpList<string> PortNames
      {
        get {
          return portNamesValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
      public string DataLicense
      {
        get {
          return dataLicenseValue;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
      public string CodeLicense
      {
        get {
          return codeLicenseValue;
        }
      }


      /// <summary>
      /// DynamicDependency keeps all public and non-public fields and properties of this type when
      /// the app is trimmed, because the "%+A" formatting in ToString reads them through
      /// reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostLibrary.LibrarySeoModel))]
      public LibrarySeoModel(string id, string label, string category, string description, string releaseVersion, bool hasThumbnail, global::Microsoft.FSharp.Core.FSharpOption<string> glbPath, global::Microsoft.FSharp.Core.FSharpOption<string> glbSha, global::Microsoft.FSharp.Core.FSharpOption<long> glbBytes, global::Microsoft.FSharp.Core.FSharpOption<string> archivePath, global::Microsoft.FSharp.Core.FSharpOption<string> archiveSha, global::Microsoft.FSharp.Core.FSharpOption<long> archiveBytes, global::Microsoft.FSharp.Core.FSharpOption<string> ds2Path, global::Microsoft.FSharp.Core.FSharpOption<string> metadataPath, global::Microsoft.FSharp.Core.FSharpOption<double[]> sizeMeters, global::Microsoft.FSharp.Collections.FSharpList<string> jointNames, global::Microsoft.FSharp.Collections.FSharpList<string> portNames, string dataLicense, string codeLicense)
        : base()
      {
        // Each argument is stored as given, with no null or range checks. A null string or list
        // passes straight through to the getters and to equality.
        idValue = id;
        labelValue = label;
        categoryValue = category;
        descriptionValue = description;
        releaseVersionValue = releaseVersion;
        hasThumbnailValue = hasThumbnail;
        glbPathValue = glbPath;
        glbShaValue = glbSha;
        glbBytesValue = glbBytes;
        archivePathValue = archivePath;
        archiveShaValue = archiveSha;
        archiveBytesValue = archiveBytes;
        ds2PathValue = ds2Path;
        metadataPathValue = metadataPath;
        sizeMetersValue = sizeMeters;
        jointNamesValue = jointNames;
        portNamesValue = portNames;
        dataLicenseValue = dataLicense;
        codeLicenseValue = codeLicense;
      }

      public override string ToString()
      {
        // The "%+A" structured format prints the record with every field named, and it expands
        // options, lists and arrays, so the text grows with JointNames and PortNames.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostLibrary.LibrarySeoModel, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostLibrary.LibrarySeoModel, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostLibrary.LibrarySeoModel, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostLibrary.LibrarySeoModel>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Ordering puts null before any instance, and two nulls compare as 0. Id is compared first
      /// with CompareOrdinal, which uses UTF-16 code units, so "Zeta" sorts before "alpha".
      /// </summary>
      public int CompareTo(global::Melronor.Host.HostLibrary.LibrarySeoModel obj)
      {
        int result;
        if (this != null) {
          if (obj != null) {
            int compare1;

            compare1 = global::System.String.CompareOrdinal(idValue, obj.idValue);
            // Only a negative id result returns at once, for example ids "arm" then "base". A zero
            // or positive result goes, together with both records, to CompareGroupFour, which
            // produces the final value.
            if (compare1 < 0)
              result = compare1;
            else
              result = global::Melronor.Host.HostLibrary.CompareGroupFour(this, obj, compare1, null);
          }
          else
            result = 1;
        }
        else {
          if (obj != null)
            result = -1;
          else
            result = 0;
        }
        return result;
      }

      /// <summary>
      /// The explicit cast throws InvalidCastException when obj is another type. A null obj casts
      /// to null, and for a non-null this the result is 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return ((global::System.IComparable<global::Melronor.Host.HostLibrary.LibrarySeoModel>)this).CompareTo((global::Melronor.Host.HostLibrary.LibrarySeoModel)obj);
      }

      /// <summary>
      /// Same ordering as the typed CompareTo, but the caller's IComparer is passed to
      /// CompareGroupFourWith so that the later fields are compared with it.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        int result;
        global::Melronor.Host.HostLibrary.LibrarySeoModel a;

        // obj is cast once into a. The null tests below cast obj again, but they test the same
        // reference.
        a = (global::Melronor.Host.HostLibrary.LibrarySeoModel)obj;
        if (this != null) {
          if ((global::Melronor.Host.HostLibrary.LibrarySeoModel)obj != null) {
            int compare1;

            compare1 = global::System.String.CompareOrdinal(idValue, a.idValue);
            if (compare1 < 0)
              result = compare1;
            else
              result = global::Melronor.Host.HostLibrary.CompareGroupFourWith(comp, this, a, compare1, null);
          }
          else
            result = 1;
        }
        else {
          if ((global::Melronor.Host.HostLibrary.LibrarySeoModel)obj != null)
            result = -1;
          else
            result = 0;
        }
        return result;
      }

      /// <summary>
      /// The hash comes from GetModelHashCode using the given comparer, and a null receiver hashes
      /// to 0.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        int result;
        if (this != null)
          result = global::Melronor.Host.HostLibrary.GetModelHashCode(comp, this, null);
        else
          result = 0;
        return result;
      }
      /// <summary>
      /// The parameterless hash goes through the comparer-based path with F#'s
      /// GenericEqualityComparer, so both hash paths agree for the same record.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Id, label and category are compared inline with ordinal, case-sensitive checks, and the
      /// first mismatch returns false. Only when all three match is the decision handed to
      /// EqualsSourceFields with the comparer.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostLibrary.LibrarySeoModel obj, global::System.Collections.IEqualityComparer comp)
      {
        bool result;
        if (this != null) {
          if (obj != null) {
            if (string.Equals(idValue, obj.idValue) == true) {
              if (string.Equals(labelValue, obj.labelValue) == true) {
                if (string.Equals(categoryValue, obj.categoryValue) == true)
                  result = global::Melronor.Host.HostLibrary.EqualsSourceFields(this, obj, comp, null);
                else
                  result = false;
              }
              else
                result = false;
            }
            else
              result = false;
          }
          else
            result = false;
        }
        else
          result = obj == null;
        return result;
      }
      /// <summary>
      /// IStructuralEquatable entry point. Null and objects of any other type give false before any
      /// field is read.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        global::Melronor.Host.HostLibrary.LibrarySeoModel b;
        global::Melronor.Host.HostLibrary.LibrarySeoModel a;
        b = this;
        a = obj as global::Melronor.Host.HostLibrary.LibrarySeoModel;
        bool result;
        if (a != null)
          result = b.Equals(a, comp);
        else
          result = false;
        return result;
      }
      /// <summary>
      /// The IEquatable form runs no field checks inline. When both records are non-null, it hands
      /// them to EqualsHeadFields.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostLibrary.LibrarySeoModel obj)
      {
        bool result;
        if (this != null) {
          if (obj != null)
            result = global::Melronor.Host.HostLibrary.EqualsHeadFields(this, obj, null);
          else
            result = false;
        }
        else
          result = obj == null;
        return result;
      }
      /// <summary>
      /// Object.Equals override that routes into the typed Equals, giving false for null or any
      /// other type.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        global::Melronor.Host.HostLibrary.LibrarySeoModel a = obj as global::Melronor.Host.HostLibrary.LibrarySeoModel;
        bool result;
        if (a != null)
          result = this.Equals(a);
        else
          result = false;
        return result;
      }
    }
    /// <summary>
    /// Maps a JSON catalog node to its "id" as an option, dropping entries whose id is blank.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CatalogNameReader : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      /// <summary>
      /// A single shared instance. The class has no fields, so one object serves every call.
      /// </summary>
      internal static readonly global::Melronor.Host.HostLibrary.CatalogNameReader Instance;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CatalogNameReader()
        : base()
      {
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Text.Json.Nodes.JsonNode item)
      {
        string a;
        global::Microsoft.FSharp.Core.FSharpOption<string> result;
        a = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "id");
        // IsNullOrWhiteSpace makes both "" and "   " become None. An id such as " arm " is
        // returned untrimmed.
        if (string.IsNullOrWhiteSpace(a) == true)
          result = null;
        else
          result = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(a);
        return result;
      }
      static CatalogNameReader()
      {
        Instance = new global::Melronor.Host.HostLibrary.CatalogNameReader();
      }
    }
    /// <summary>
    /// Predicate on relative paths: it keeps entries under "line-examples/" but not those under its
    /// "scenes/" subfolder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CatalogNameFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      internal static readonly global::Melronor.Host.HostLibrary.CatalogNameFilter Instance;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CatalogNameFilter()
        : base()
      {
      }

      /// <summary>
      /// For example, "line-examples/arm.glb" gives true, "line-examples/scenes/a.json" gives
      /// false, and "models/arm.glb" gives false.
      /// </summary>
      public override bool Invoke(string p)
      {
        bool result;
        // The comparison is ordinal and case-sensitive, so "Line-Examples/arm.glb" is rejected. A
        // null path throws a NullReferenceException here.
        if (p.StartsWith("line-examples/", global::System.StringComparison.Ordinal) == true)
          result = !p.StartsWith("line-examples/scenes/", global::System.StringComparison.Ordinal);
        else
          result = false;
        return result;
      }
      static CatalogNameFilter()
      {
        Instance = new global::Melronor.Host.HostLibrary.CatalogNameFilter();
      }
    }
    /// <summary>
    /// Projects a string pair onto its first element and ignores Item2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CatalogPairKeyMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, string>
    {
      internal static readonly global::Melronor.Host.HostLibrary.CatalogPairKeyMapper Instance;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CatalogPairKeyMapper()
        : base()
      {
      }

      /// <summary>
      /// Returns Item1 unchanged, so a pair such as ("id", "label") maps to "id".
      /// </summary>
      public override string Invoke(global::System.Tuple<string, string> tupledArg)
      {
        return tupledArg.Item1;
      }
      static CatalogPairKeyMapper()
      {
        Instance = new global::Melronor.Host.HostLibrary.CatalogPairKeyMapper();
      }
    }
    /// <summary>
    /// Closure that turns a catalog JSON node into (id, label, category, has asset), optionally
    /// keeping only one category.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReleaseEntryMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, bool>>>
    {
      /// <summary>
      /// The bundle whose assetsByRelativePath is looked up for every item this mapper sees.
      /// </summary>
      public global::Melronor.Host.HostLibrary.Bundle release;
      /// <summary>
      /// The optional category filter, where null (None) means keep every category.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpOption<string> catFilter;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReleaseEntryMapper(global::Melronor.Host.HostLibrary.Bundle release, global::Microsoft.FSharp.Core.FSharpOption<string> catFilter)
        : base()
      {
        this.release = release;
        this.catFilter = catFilter;
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, bool>> Invoke(global::System.Text.Json.Nodes.JsonNode item)
      {
        string a;
        string label;
        string b;
        global::Microsoft.FSharp.Core.FSharpOption<string> opt;
        string value;
        // Entries with a missing or blank id return None before any other property is read.
        a = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "id");
        if (string.IsNullOrWhiteSpace(a) == true)
          return null;
        else {
          b = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "label");
          // Only an exact empty label falls back to the id, so an item with id "gripper" and no
          // label gets the label "gripper", while a whitespace label is kept as is.
          label = 
            string.Equals(b, "") ? a
              : b;
          b = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "category");
          // With no filter, every item that has an id is returned with its category as read,
          // including an empty one.
          opt = catFilter;
          if (opt != null) {
            value = opt.Value;
            // The category is matched with OrdinalIgnoreCase, so the filter "Arms" keeps "arms".
            // An item with no category matches only an empty filter. The fourth tuple value is
            // true when the id is a key of the bundle's assetsByRelativePath, matched by that
            // dictionary's own key comparer.
            if (string.Equals(b, value, global::System.StringComparison.OrdinalIgnoreCase) == false)
              return null;
            else
              return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, bool>>.Some(new global::System.Tuple<string, string, string, bool>(a, label, b, release.assetsByRelativePath.ContainsKey(a)));
          }
          else
            return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, bool>>.Some(new global::System.Tuple<string, string, string, bool>(a, label, b, release.assetsByRelativePath.ContainsKey(a)));
        }
      }
    }
    /// <summary>
    /// Maps a joint JSON node to its "id" as an option.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JointNameReader : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      internal static readonly global::Melronor.Host.HostLibrary.JointNameReader Instance;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JointNameReader()
        : base()
      {
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Text.Json.Nodes.JsonNode j)
      {
        string a;
        global::Microsoft.FSharp.Core.FSharpOption<string> result;
        a = global::Melronor.Host.HostLibrary.GetStringOrEmpty(j, "id");
        // Only an exact empty id is dropped. Unlike CatalogNameReader, a whitespace-only id is
        // kept as Some.
        if (string.Equals(a, "") == true)
          result = null;
        else
          result = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(a);
        return result;
      }
      static JointNameReader()
      {
        Instance = new global::Melronor.Host.HostLibrary.JointNameReader();
      }
    }
    /// <summary>
    /// Selects the key of a string-to-JsonNode pair, for example a property of a JSON object, and
    /// ignores its value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyValueKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, string>
    {
      internal static readonly global::Melronor.Host.HostLibrary.KeyValueKeySelector Instance;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyValueKeySelector()
        : base()
      {
      }

      public override string Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv)
      {
        return kv.Key;
      }
      static KeyValueKeySelector()
      {
        Instance = new global::Melronor.Host.HostLibrary.KeyValueKeySelector();
      }
    }
    /// <summary>
    /// Closure that finds other catalog items in the same category as the item captured by id and
    /// category, returning (id, label, has asset) for each.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CategoryEntryMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, bool>>>
    {
      /// <summary>
      /// The id of the item whose neighbours are being collected, so that item is left out of its
      /// own results.
      /// </summary>
      public string id;
      public global::Melronor.Host.HostLibrary.Bundle release;
      /// <summary>
      /// The category to match. When it is empty, every item yields None.
      /// </summary>
      public string category;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CategoryEntryMapper(string id, global::Melronor.Host.HostLibrary.Bundle release, string category)
        : base()
      {
        this.id = id;
        this.release = release;
        this.category = category;
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, bool>> Invoke(global::System.Text.Json.Nodes.JsonNode item)
      {
        string a;
        string label;
        string b;
        a = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "id");
        // A missing id, or one equal to the captured id, gives None. This self-exclusion is
        // ordinal and case-sensitive, so "Arm" is not excluded when the captured id is "arm".
        if (string.Equals(a, "") || string.Equals(a, id))
          return null;
        else {
          // An empty captured category never falls back to "all items": every entry is rejected.
          if (string.Equals(category, "") == false) {
            b = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "category");
            // The category match ignores case, unlike the id match above, so "Grippers" and
            // "grippers" count as the same category.
            if (string.Equals(b, category, global::System.StringComparison.OrdinalIgnoreCase) == true) {
              b = global::Melronor.Host.HostLibrary.GetStringOrEmpty(item, "label");
              // The same label fallback as ReleaseEntryMapper: only an exact empty label is
              // replaced by the id.
              label = 
                string.Equals(b, "") ? a
                  : b;
              // The last tuple value reports whether the bundle holds an asset keyed by this
              // item's id.
              return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, bool>>.Some(new global::System.Tuple<string, string, bool>(a, label, release.assetsByRelativePath.ContainsKey(a)));
            }
            else
              return null;
          }
          else
            return null;
        }
      }
    }
    /// <summary>
    /// Wraps a function from double to Unit and forwards each call to it unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DoubleAction : global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DoubleAction(global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit> inner)
        : base()
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(double arg20)
      {
        // Calls the wrapped function with the same argument and returns its Unit result.
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Wraps a curried int-then-double action. Applying the int reaches the inner function straight
    /// away, and the double is supplied later through a DoubleAction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedDoubleAction : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedDoubleAction(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Each call invokes Inner with the int at once, so any work the inner function does on the
      /// int alone happens here and not when the double arrives. Each call then returns a new
      /// DoubleAction wrapper.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.Unit> clo3;
        clo3 = Inner.Invoke(arg10);
        return new global::Melronor.Host.HostLibrary.DoubleAction(clo3);
      }
    }
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed partial class LazyBundleHolder
    {
      /// <summary>
      /// A lazily computed result that holds either a loaded Bundle or an error message. Reading
      /// .Value the first time runs the computation, and later reads return the stored outcome,
      /// error included.
      /// </summary>
      public global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> bundle;

      /// <summary>
      /// Stores the given Lazy as is and does not start the computation.
      /// </summary>
      public LazyBundleHolder(global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> bundle)
      {
        this.bundle = bundle;
      }
    }
  }
}
