/*
 * Represents the stages of a PLC extraction run as a closed set of seven cases, each identified by
 * an integer tag, running from ingesting a vendor's input to a done or failed outcome. The three
 * cases that carry data (Ingesting, ExtractionDone, ExtractionFailed) are nested subclasses
 * created through the New* factories. The four stages without fields are shared static instances
 * exposed as properties. Every instance stores its case number in _tag, and the Is* properties,
 * Tag and the Equals methods all branch on it before casting to the matching subclass. Ordering
 * and hashing are handed to Patterns.ComparisonHelpers, while equality compares the tag and then
 * each string field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
namespace Melronor.PlcReverse
{
    /// <summary>
    /// State of the PLC extraction pipeline.
    /// Cases:
    ///   Ingesting(vendor), LearningConvention, FusingLayers, ExtractingSeqModel,
    ///   EmittingDsStore, ExtractionDone(dsStoreJson, gapsJson), ExtractionFailed(stage, reason)
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class ExtractionState : IEquatable<ExtractionState>, IStructuralEquatable, IComparable<ExtractionState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Tags for the union cases
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Base constructor that only records the case number. The nested subclasses pass their
        /// fixed tags (Ingesting 0, ExtractionDone 5, ExtractionFailed 6), and the four shared
        /// instances are built here with 1 to 4. This keeps the tag in line with the runtime type,
        /// which the casts in Equals depend on. DynamicDependency keeps the type's fields,
        /// properties and nested types from being trimmed away, since reflection-based %A
        /// formatting reads them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
        [DebuggerNonUserCode]
        internal ExtractionState(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Create a new Ingesting
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static ExtractionState NewIngesting(string _vendor) 
        {
            // Each call allocates a new Ingesting, so two states for the same vendor are distinct
            // objects that still compare equal through Equals.
            return new Ingesting(_vendor);
        }
        /// <summary>
        /// Returns true if this is a Ingesting
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsIngesting
        {
            [DebuggerNonUserCode]
            get
            {
                // Tag 0 is set only by the Ingesting constructor, so this is true exactly when the
                // instance is an Ingesting.
                return (this._tag == 0);
            }
        }

        /// <summary>
        /// Single shared object for the field-less LearningConvention case, created once with tag 1
        /// when the type is initialised; the property below always returns this same object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ExtractionState _unique_LearningConvention = new ExtractionState(1);
        /// <summary>
        /// Returns the unique instance of the LearningConvention case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static ExtractionState LearningConvention
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get 
            {
                return _unique_LearningConvention;
            }
        }
        /// <summary>
        /// Returns true if this is LearningConvention
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsLearningConvention
        {
            [DebuggerNonUserCode]
            get
            {
                return (this._tag == 1);
            }
        }

        /// <summary>
        /// Shared instance for FusingLayers with tag 2, built the same way as the
        /// LearningConvention instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ExtractionState _unique_FusingLayers = new ExtractionState(2);
        /// <summary>
        /// Returns the unique instance of the FusingLayers case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static ExtractionState FusingLayers
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get 
            {
                return _unique_FusingLayers;
            }
        }
        /// <summary>
        /// Returns true if this is FusingLayers
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsFusingLayers
        {
            [DebuggerNonUserCode]
            get
            {
                return (this._tag == 2);
            }
        }

        /// <summary>
        /// Shared instance for ExtractingSeqModel with tag 3.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ExtractionState _unique_ExtractingSeqModel = new ExtractionState(3);
        /// <summary>
        /// Returns the unique instance of the ExtractingSeqModel case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static ExtractionState ExtractingSeqModel
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get 
            {
                return _unique_ExtractingSeqModel;
            }
        }
        /// <summary>
        /// Returns true if this is ExtractingSeqModel
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsExtractingSeqModel
        {
            [DebuggerNonUserCode]
            get
            {
                return (this._tag == 3);
            }
        }

        /// <summary>
        /// Shared instance for EmittingDsStore with tag 4, the last of the four stages that hold no
        /// data.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ExtractionState _unique_EmittingDsStore = new ExtractionState(4);
        /// <summary>
        /// Returns the unique instance of the EmittingDsStore case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static ExtractionState EmittingDsStore
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerNonUserCode]
            get 
            {
                return _unique_EmittingDsStore;
            }
        }
        /// <summary>
        /// Returns true if this is EmittingDsStore
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsEmittingDsStore
        {
            [DebuggerNonUserCode]
            get
            {
                return (this._tag == 4);
            }
        }

        /// <summary>
        /// Create a new ExtractionDone
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [DebuggerNonUserCode]
        public static ExtractionState NewExtractionDone(string _dsStoreJson, string _gapsJson) 
        {
            // Stores both strings as given; nothing here parses or checks them as JSON, and null
            // values are accepted.
            return new ExtractionDone(_dsStoreJson, _gapsJson);
        }
        /// <summary>
        /// Returns true if this is a ExtractionDone
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsExtractionDone
        {
            [DebuggerNonUserCode]
            get
            {
                return (this._tag == 5);
            }
        }

        /// <summary>
        /// Create a new ExtractionFailed
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        [DebuggerNonUserCode]
        public static ExtractionState NewExtractionFailed(string _stage, string _reason) 
        {
            // Stage and reason are kept as free-form strings with no validation, so callers decide
            // what text identifies the failing stage.
            return new ExtractionFailed(_stage, _reason);
        }
        /// <summary>
        /// Returns true if this is a ExtractionFailed
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsExtractionFailed
        {
            [DebuggerNonUserCode]
            get
            {
                return (this._tag == 6);
            }
        }

        /// <summary>
        /// The tag of the case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            // Tags run from 0 to 6 in the case order given in the summary, so callers can switch
            // on Tag instead of testing each Is* property in turn.
            [DebuggerNonUserCode]
            get { return _tag; }
        }

        [DebuggerNonUserCode]
        [System.Runtime.CompilerServices.SpecialName]
        internal object __DebugDisplay()
        {
            // Called by the DebuggerDisplay attributes on this class and on each case class to
            // render the state in the debugger through F# structured %A formatting.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExtractionState, string>, Unit, string, string>("%+0.8A")).Invoke(this);
        }
        public override string ToString() 
        {
            // Uses the same structured %A formatting, so the text names the case and includes its
            // fields, for example the vendor string for Ingesting.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExtractionState, string>, Unit, string, string, ExtractionState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts before any state, so the result is 1. Two non-null states are
        /// ordered by Patterns.ComparisonHelpers.CompareExtractionStatus.
        /// </summary>
        public int CompareTo(ExtractionState obj) 
        {
            if (this != null) {
                if (obj != null) {
                    return Patterns.ComparisonHelpers.CompareExtractionStatus(this, obj, null);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }
        public int CompareTo(Object obj) 
        {
            // The cast throws InvalidCastException when obj is not an ExtractionState; a null obj
            // passes the cast and gets 1 from the typed overload.
            return CompareTo((ExtractionState)obj);
        }
        public int CompareTo(Object obj, IComparer comp) 
        {
            // Comparison for IStructuralComparable. It follows the same null ordering as the typed
            // overload and passes a non-null pair to CompareExtractionStatusWithComparer.
            var obj2 = (ExtractionState)obj;
            if (this != null) {
                if (((ExtractionState)obj) != null) {
                    return Patterns.ComparisonHelpers.CompareExtractionStatusWithComparer(this, obj2, null);
                }
                return 1;
            }
            if (((ExtractionState)obj) != null) {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Hash for IStructuralEquatable, taken from
        /// Patterns.ComparisonHelpers.GetExtractionStatusHash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) 
        {
            if (this != null) {
                return Patterns.ComparisonHelpers.GetExtractionStatusHash(this, null);
            }
            return 0;
        }
        public sealed override int GetHashCode() 
        {
            // The default hash goes through the structural overload with F#'s generic equality
            // comparer, so both hash paths come from the same helper.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(ExtractionState obj, IEqualityComparer comp) 
        {
            if (this != null) {
                if (obj != null) {
                    // Different tags mean different cases, so the states are unequal without any
                    // field being read. Only after this check are the casts to a case subclass
                    // below valid.
                    if (((ExtractionState)this)._tag == obj._tag) {
                        switch (this.Tag) {
                            case 0: {
                                ExtractionState.Ingesting _ingesting = (ExtractionState.Ingesting)this;
                                ExtractionState.Ingesting _ingesting2 = (ExtractionState.Ingesting)obj;
                                // String.Equals compares ordinally and treats two nulls as equal,
                                // so Ingesting(null) equals Ingesting(null) but not Ingesting("").
                                return String.Equals(_ingesting._vendor, _ingesting2._vendor);
                            }
                            case 5: {
                                ExtractionState.ExtractionDone _extractionDone = (ExtractionState.ExtractionDone)this;
                                ExtractionState.ExtractionDone _extractionDone2 = (ExtractionState.ExtractionDone)obj;
                                // Both fields must match. ExtractionDone("{}", "[]") against
                                // ExtractionDone("{}", "[ ]") passes the dsStoreJson check and
                                // then fails on gapsJson, giving false.
                                if (String.Equals(_extractionDone._dsStoreJson, _extractionDone2._dsStoreJson)) {
                                    return String.Equals(_extractionDone._gapsJson, _extractionDone2._gapsJson);
                                }
                                return false;
                            }
                            case 6: {
                                ExtractionState.ExtractionFailed _extractionFailed = (ExtractionState.ExtractionFailed)this;
                                ExtractionState.ExtractionFailed _extractionFailed2 = (ExtractionState.ExtractionFailed)obj;
                                // Stage is compared first and reason second. For example,
                                // ExtractionFailed("FusingLayers", "timeout") against
                                // ExtractionFailed("FusingLayers", "no data") matches on stage but
                                // returns false on reason.
                                if (String.Equals(_extractionFailed._stage, _extractionFailed2._stage)) {
                                    return String.Equals(_extractionFailed._reason, _extractionFailed2._reason);
                                }
                                return false;
                            }
                        }
                        // Tags 1 to 4 carry no fields, so matching tags alone make the two states
                        // equal.
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }
        public bool Equals(Object obj, IEqualityComparer comp) 
        {
            var a = this;
            // A null obj, or an object of another type, fails the as cast and yields false instead
            // of throwing.
            var b = obj as ExtractionState;
            if (b != null) {
                return a.Equals(b, comp);
            }
            return false;
        }
        /// <summary>
        /// Repeats the case-by-case logic of the comparer overload above. A field added to any case
        /// must be compared in both methods, or equality will depend on which interface the caller
        /// goes through.
        /// </summary>
        public bool Equals(ExtractionState obj) 
        {
            if (this != null) {
                if (obj != null) {
                    if (((ExtractionState)this)._tag == obj._tag) {
                        switch (this.Tag) {
                            case 0: {
                                ExtractionState.Ingesting _ingesting = (ExtractionState.Ingesting)this;
                                ExtractionState.Ingesting _ingesting2 = (ExtractionState.Ingesting)obj;
                                return String.Equals(_ingesting._vendor, _ingesting2._vendor);
                            }
                            case 5: {
                                ExtractionState.ExtractionDone _extractionDone = (ExtractionState.ExtractionDone)this;
                                ExtractionState.ExtractionDone _extractionDone2 = (ExtractionState.ExtractionDone)obj;
                                if (String.Equals(_extractionDone._dsStoreJson, _extractionDone2._dsStoreJson)) {
                                    return String.Equals(_extractionDone._gapsJson, _extractionDone2._gapsJson);
                                }
                                return false;
                            }
                            case 6: {
                                ExtractionState.ExtractionFailed _extractionFailed = (ExtractionState.ExtractionFailed)this;
                                ExtractionState.ExtractionFailed _extractionFailed2 = (ExtractionState.ExtractionFailed)obj;
                                if (String.Equals(_extractionFailed._stage, _extractionFailed2._stage)) {
                                    return String.Equals(_extractionFailed._reason, _extractionFailed2._reason);
                                }
                                return false;
                            }
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }
        /// <summary>
        /// Routes object equality through the typed overload, so two separately created states with
        /// the same case and field values are equal under object.Equals.
        /// </summary>
        public sealed override bool Equals(Object obj) 
        {
            var a = this;
            var b = obj as ExtractionState;
            if (b != null) {
                return a.Equals(b);
            }
            return false;
        }

        /// <summary>
        /// Case with tag 0 that carries the vendor name. Its DebuggerTypeProxy shows the vendor
        /// through IngestingDebugView instead of the hidden backing field.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(IngestingDebugView))]
        public class Ingesting : ExtractionState
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _vendor;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
            [DebuggerNonUserCode]
            internal Ingesting(string _vendor) : base(0)
            {
                this._vendor = _vendor;
            }
            /// <summary>
            /// CompilationMapping(Field, 0, 0) marks this property as field 0 of case 0, which F#
            /// reflection uses to read the union's fields in order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string vendor
            {
                [DebuggerNonUserCode]
                get{ return this._vendor; }
            }
        }

        /// <summary>
        /// Success case with tag 5 holding two JSON strings. Both are compared in Equals and shown
        /// through ExtractionDoneDebugView in the debugger.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ExtractionDoneDebugView))]
        public class ExtractionDone : ExtractionState
        {
            /// <summary>
            /// JSON-serialized DsStoreJson
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _dsStoreJson;
            /// <summary>
            /// JSON-serialized gaps
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _gapsJson;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
            [DebuggerNonUserCode]
            internal ExtractionDone(string _dsStoreJson, string _gapsJson) : base(5)
            {
                this._dsStoreJson = _dsStoreJson;
                this._gapsJson = _gapsJson;
            }
            /// <summary>
            /// Field index 0 of case 5: dsStoreJson comes first in F# reflection and in %A output.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public string dsStoreJson
            {
                [DebuggerNonUserCode]
                get{ return this._dsStoreJson; }
            }
            /// <summary>
            /// Field index 1 of case 5, placing gapsJson after dsStoreJson.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
            [DebuggerNonUserCode]
            public string gapsJson
            {
                [DebuggerNonUserCode]
                get{ return this._gapsJson; }
            }
        }

        /// <summary>
        /// Failure case with tag 6 that records a stage name and a reason. Both take part in
        /// equality in that order.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ExtractionFailedDebugView))]
        public class ExtractionFailed : ExtractionState
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _stage;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _reason;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
            [DebuggerNonUserCode]
            internal ExtractionFailed(string _stage, string _reason) : base(6)
            {
                this._stage = _stage;
                this._reason = _reason;
            }
            /// <summary>
            /// Field 0 of case 6; the stage string as it was passed to NewExtractionFailed.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public string stage
            {
                [DebuggerNonUserCode]
                get{ return this._stage; }
            }
            /// <summary>
            /// Field 1 of case 6; the reason string, unchanged from the factory argument.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
            [DebuggerNonUserCode]
            public string reason
            {
                [DebuggerNonUserCode]
                get{ return this._reason; }
            }
        }
        /// <summary>
        /// Debugger proxy that shows only the vendor of an Ingesting. The debugger constructs it
        /// with the object being inspected.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class IngestingDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ExtractionState.Ingesting _obj;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
            [DebuggerNonUserCode]
            public IngestingDebugView(ExtractionState.Ingesting obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string vendor
            {
                [DebuggerNonUserCode]
                get{ return this._obj._vendor; }
            }
        }
        /// <summary>
        /// Debugger proxy for ExtractionDone that exposes the two JSON strings as plain properties.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class ExtractionDoneDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ExtractionState.ExtractionDone _obj;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
            [DebuggerNonUserCode]
            public ExtractionDoneDebugView(ExtractionState.ExtractionDone obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public string dsStoreJson
            {
                [DebuggerNonUserCode]
                get{ return this._obj._dsStoreJson; }
            }
            /// <summary>
            /// Reads the backing field directly, so the debugger shows the same value the gapsJson
            /// property returns.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
            [DebuggerNonUserCode]
            public string gapsJson
            {
                [DebuggerNonUserCode]
                get{ return this._obj._gapsJson; }
            }
        }
        /// <summary>
        /// Debugger proxy for ExtractionFailed that exposes stage and reason.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class ExtractionFailedDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ExtractionState.ExtractionFailed _obj;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionState))]
            [DebuggerNonUserCode]
            public ExtractionFailedDebugView(ExtractionState.ExtractionFailed obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public string stage
            {
                [DebuggerNonUserCode]
                get{ return this._obj._stage; }
            }
            /// <summary>
            /// Reads _reason directly from the wrapped case object, matching the reason property on
            /// ExtractionFailed.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
            [DebuggerNonUserCode]
            public string reason
            {
                [DebuggerNonUserCode]
                get{ return this._obj._reason; }
            }
        }
    }

}
