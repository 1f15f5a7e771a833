/*
 * Turns an XML program export into typed data: variable declarations become name, type and
 * initial-value triples, user function block definitions are rebuilt from their symbols and rungs,
 * and instance, global and dictionary state is reshaped into immutable F# maps. Each small sealed
 * class is a one-argument function object, so F# collection calls such as ListModule.Map, Filter,
 * Collect, SortBy, SeqModule.Choose and TryFind can take it as a parameter. UserFbDefParser is the
 * main composition: it chains the text, order, kind and rung selectors into one pass over a
 * definition element. XgiXgwxScanRunner holds the parsed program and its committed values, and
 * UserFbInstanceMatcher reads that runner's ufbDefs map when it is invoked, so the definitions
 * must be loaded before instances are matched.
 */
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
    internal sealed partial class StringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        /// <summary>
        /// Wraps an already-applied string-to-string function so that the curried adapter below can
        /// hand back an object of this type.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards the argument unchanged to the wrapped function and returns its result as is; no
        /// checks or conversion happen here.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Adapts a curried two-argument string function: applying the first string yields a
    /// one-argument function that still waits for the second string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncCurry : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        /// <summary>
        /// The curried function being wrapped; Invoke calls it once for each first argument.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncCurry(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// For a curried function f, Invoke("a") returns an adapter around f("a"), and calling that
        /// adapter with "b" gives f("a")("b").
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            // Only the first argument is applied here; the result is a function value and no
            // string is produced yet.
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
            // A fresh adapter is made on every call, so two partial applications with the same
            // first argument are different objects.
            return new global::Melronor.ArtifactScan.ArtifactScanVendor.StringFuncAdapter(applied);
        }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    internal partial class XgiXgwxScanRunner : global::Melronor.ArtifactScan.IArtifactScanRunner
    {
        /// <summary>
        /// Global variable names mapped to their declared type names.
        /// </summary>
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, string> globalTypes;

        /// <summary>
        /// User function block definitions keyed by block name; UserFbInstanceMatcher looks
        /// instance types up in this map.
        /// </summary>
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiUserFbDef> ufbDefs;

        /// <summary>
        /// Program name returned through IArtifactScanRunner.ProgramName.
        /// </summary>
        internal string progName;

        /// <summary>
        /// Parsed rungs of the main program, in the list order in which they were loaded.
        /// </summary>
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung> mainRungs;

        /// <summary>
        /// Global variable values keyed by name; being an immutable F# map, replacing the field
        /// swaps the whole set at once.
        /// </summary>
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> committedGlobals;

        /// <summary>
        /// Instance name mapped to a pair of the function block type name and that instance's
        /// variable values, the same shape InstanceMapConverter produces.
        /// </summary>
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> committedInsts;

        /// <summary>
        /// Optional map with the same type as committedInsts; in the F# option encoding a null here
        /// means None.
        /// </summary>
        internal global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>>> pendingInstSnap;

        /// <summary>
        /// A 64-bit counter field; it is declared here and used outside this file.
        /// </summary>
        internal long scanIdx;

        internal object gate;

        /// <summary>
        /// Exposes the stored program name through the interface without any transformation.
        /// </summary>
        string global::Melronor.ArtifactScan.IArtifactScanRunner.ProgramName
        {
            get
            {
                return this.progName;
            }
        }

        /// <summary>
        /// Returns a fixed backend identifier string, identical for every runner of this type.
        /// </summary>
        string global::Melronor.ArtifactScan.IArtifactScanRunner.BackendKind
        {
            get
            {
                return "XGI_XGWX_2D_SCAN";
            }
        }

        /// <summary>
        /// Always reports 0 through the interface, whatever state the runner holds.
        /// </summary>
        int global::Melronor.ArtifactScan.IArtifactScanRunner.UsesModelStep
        {
            get
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Parses one variable declaration element into a (name, type, initial value) triple, with
    /// special handling for the _ON name and the %FX0 address.
    /// </summary>
    [global::System.Serializable]
    internal sealed class VariableDeclParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal VariableDeclParser() { }

        /// <summary>
        /// Name, Address and InitValue default to empty text and Type defaults to "BOOL" when the
        /// attribute is absent, so every later step sees a non-null string.
        /// </summary>
        public override global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Xml.Linq.XElement sEl)
        {
            string name;
            // xAttr returns an F# option, and a null option means the attribute is missing.
            global::Microsoft.FSharp.Core.FSharpOption<string> attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(sEl, "Name");

            string nameValue;
            if (attr != null)
            {
                nameValue = attr.Value;
            }
            else
            {
                nameValue = "";
            }

            name = nameValue;
            attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(sEl, "Type");
            string typeValue;
            if (attr != null)
            {
                typeValue = attr.Value;
            }
            else
            {
                // A declaration with no Type attribute is treated as a boolean for every later
                // step, including the default or parsed initial value.
                typeValue = "BOOL";
            }

            string typeName = typeValue;
            attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(sEl, "Address");
            string addressValue;
            if (attr != null)
            {
                addressValue = attr.Value;
            }
            else
            {
                // Defaulting to empty text keeps the address.Equals call below from running on a
                // null string.
                addressValue = "";
            }

            string address = addressValue;
            attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(sEl, "InitValue");
            string initValue;
            if (attr != null)
            {
                initValue = attr.Value;
            }
            else
            {
                initValue = "";
            }

            string initText = initValue;
            // The name and type pass through unchanged; only the third tuple item depends on the
            // branching below.
            string resultName = name;
            string resultType = typeName;
            global::Melronor.Ir.ScalarValue value;
            // The name test is an exact, case-sensitive match on "_ON", while the address test
            // ignores case, so "%fx0" also qualifies; either one forces the value to boolean true
            // whatever Type or InitValue say.
            if (string.Equals(name, "_ON") || address.Equals("%FX0", global::System.StringComparison.OrdinalIgnoreCase))
            {
                // The InitValue attribute is ignored on this branch, even when it is present.
                value = global::Melronor.Ir.ScalarValue.NewBooleanValue(true);
            }
            else
            {
                // Example: Name "X", Type "INT", Address "%MW10" and no InitValue takes this
                // branch and yields defaultScalar("INT"); adding InitValue="5" sends it to
                // parseInitScalar instead.
                if (!string.IsNullOrEmpty(address) && string.IsNullOrEmpty(initText))
                {
                    // Declarations that have an address but no initial text take the type's
                    // default value rather than parsing an empty string.
                    value = global::Melronor.ArtifactScan.ArtifactScanVendor.defaultScalar(typeName);
                }
                else
                {
                    // Reached when there is no address, or when an initial text is present; the
                    // empty map passed in gives the parser no names to resolve while it reads the
                    // text.
                    value = global::Melronor.ArtifactScan.ArtifactScanVendor.parseInitScalar(typeName, global::Microsoft.FSharp.Collections.MapModule.Empty<string, int>(), initText);
                }
            }

            // The tuple keeps the name and type as read, so a nameless declaration still yields an
            // entry whose name is empty.
            return new global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>(resultName, resultType, value);
        }

        /// <summary>
        /// The function holds no state, so one shared instance serves every call site.
        /// </summary>
        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.VariableDeclParser Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.VariableDeclParser();
    }

    /// <summary>
    /// Selects the Symbol elements under a global variable element by calling xDesc with the tag
    /// "Symbol".
    /// </summary>
    [global::System.Serializable]
    internal sealed class SymbolsSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SymbolsSelector() { }

        /// <summary>
        /// Returns exactly the list xDesc produces, with no filtering or reordering here.
        /// </summary>
        public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement> Invoke(global::System.Xml.Linq.XElement gv)
        {
            return global::Melronor.ArtifactScan.ArtifactScanVendor.xDesc(gv, "Symbol");
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.SymbolsSelector Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.SymbolsSelector();
    }

    /// <summary>
    /// Projects a (name, type, value) triple down to its (name, type) pair, the shape held by a map
    /// such as globalTypes.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TupleDropValue : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>, global::System.Tuple<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TupleDropValue() { }

        /// <summary>
        /// Only the first two items reach the result; the value is read from the tuple but not
        /// returned.
        /// </summary>
        public override global::System.Tuple<string, string> Invoke(global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue> tupledArg)
        {
            string name = tupledArg.Item1;
            string typeName = tupledArg.Item2;
            global::Melronor.Ir.ScalarValue value = tupledArg.Item3;
            return new global::System.Tuple<string, string>(name, typeName);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.TupleDropValue Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.TupleDropValue();
    }

    /// <summary>
    /// Predicate that rejects empty text; UserFbDefParser uses it to skip whitespace-only text
    /// nodes after trimming.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonEmptyStringPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NonEmptyStringPredicate() { }

        /// <summary>
        /// The comparison is ordinal, and a null input counts as non-empty because
        /// string.Equals(null, "") is false.
        /// </summary>
        public override bool Invoke(string s)
        {
            return !string.Equals(s, "");
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.NonEmptyStringPredicate Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.NonEmptyStringPredicate();
    }

    /// <summary>
    /// Maps a node to its trimmed text if it is a text node and to None otherwise, so
    /// SeqModule.Choose keeps only text content.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TrimmedTextSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TrimmedTextSelector() { }

        /// <summary>
        /// XCData derives from XText, so CDATA sections pass this test as well; elements, comments
        /// and other nodes give None.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Xml.Linq.XNode _arg1)
        {
            global::System.Xml.Linq.XText textNode = _arg1 as global::System.Xml.Linq.XText;

            if (textNode != null)
            {
                global::System.Xml.Linq.XText text = textNode;
                // Trimming turns whitespace-only text such as a newline and indentation into "",
                // which the non-empty predicate then rejects.
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(text.Value.Trim());
            }

            return null;
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.TrimmedTextSelector Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.TrimmedTextSelector();
    }

    /// <summary>
    /// Sort key for symbols: the integer value of the OrderIndex attribute.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OrderIndexKey : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, int>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OrderIndexKey() { }

        /// <summary>
        /// A symbol without OrderIndex gets key 0, so it sorts ahead of symbols with positive
        /// indices and after any with negative ones.
        /// </summary>
        public override int Invoke(global::System.Xml.Linq.XElement s)
        {
            global::Microsoft.FSharp.Core.FSharpOption<string> attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "OrderIndex");
            string orderText;
            if (attr != null)
            {
                orderText = attr.Value;
            }
            else
            {
                orderText = "0";
            }

            // Text that is not an integer makes the parse throw, which ends the whole sort that
            // called this key.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(orderText);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.OrderIndexKey Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.OrderIndexKey();
    }

    /// <summary>
    /// Selects the Symbol elements under one function block variable element; UserFbDefParser
    /// collects these across all such elements.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FbVarSymbolsSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FbVarSymbolsSelector() { }

        /// <summary>
        /// Hands back the xDesc result unchanged.
        /// </summary>
        public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement> Invoke(global::System.Xml.Linq.XElement v)
        {
            return global::Melronor.ArtifactScan.ArtifactScanVendor.xDesc(v, "Symbol");
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.FbVarSymbolsSelector Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.FbVarSymbolsSelector();
    }

    /// <summary>
    /// Parses a symbol already filtered to Kind "3" into a (name, type, value) triple; unlike
    /// VariableDeclParser, it has no _ON or address rule.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KindThreeVarParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KindThreeVarParser() { }

        /// <summary>
        /// Name defaults to empty text and Type to "BOOL"; the InitValue option goes to
        /// parseOptionalInitScalar as is, so a missing attribute is handled there and not by
        /// substituting text here.
        /// </summary>
        public override global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Xml.Linq.XElement s)
        {
            string name;
            global::Microsoft.FSharp.Core.FSharpOption<string> attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Name");

            string nameValue;
            if (attr != null)
            {
                nameValue = attr.Value;
            }
            else
            {
                nameValue = "";
            }

            name = nameValue;
            attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Type");
            string typeValue;
            if (attr != null)
            {
                typeValue = attr.Value;
            }
            else
            {
                typeValue = "BOOL";
            }

            string typeName = typeValue;
            return new global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>(name, typeName, global::Melronor.ArtifactScan.ArtifactScanVendor.parseOptionalInitScalar(typeName, global::Microsoft.FSharp.Collections.MapModule.Empty<string, int>(), global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "InitValue")));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KindThreeVarParser Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KindThreeVarParser();
    }

    /// <summary>
    /// Keeps only symbols whose Kind attribute is exactly "3".
    /// </summary>
    [global::System.Serializable]
    internal sealed class KindThreeFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KindThreeFilter() { }

        /// <summary>
        /// Comparing whole options means a missing Kind (None) never matches, and the text must be
        /// exactly "3", so " 3" or "03" is rejected.
        /// </summary>
        public override bool Invoke(global::System.Xml.Linq.XElement s)
        {
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Kind"), global::Microsoft.FSharp.Core.FSharpOption<string>.Some("3"));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KindThreeFilter Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KindThreeFilter();
    }

    /// <summary>
    /// Same parsing as the Kind "3" parser, applied to symbols filtered to Kind "4".
    /// </summary>
    [global::System.Serializable]
    internal sealed class KindFourVarParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KindFourVarParser() { }

        /// <summary>
        /// Name defaults to empty text and Type to "BOOL", and the raw InitValue option goes to
        /// parseOptionalInitScalar.
        /// </summary>
        public override global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Xml.Linq.XElement s)
        {
            string name;
            global::Microsoft.FSharp.Core.FSharpOption<string> attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Name");

            string nameValue;
            if (attr != null)
            {
                nameValue = attr.Value;
            }
            else
            {
                nameValue = "";
            }

            name = nameValue;
            attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Type");
            string typeValue;
            if (attr != null)
            {
                typeValue = attr.Value;
            }
            else
            {
                typeValue = "BOOL";
            }

            string typeName = typeValue;
            return new global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>(name, typeName, global::Melronor.ArtifactScan.ArtifactScanVendor.parseOptionalInitScalar(typeName, global::Microsoft.FSharp.Collections.MapModule.Empty<string, int>(), global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "InitValue")));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KindFourVarParser Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KindFourVarParser();
    }

    /// <summary>
    /// Keeps only symbols whose Kind attribute is exactly "4".
    /// </summary>
    [global::System.Serializable]
    internal sealed class KindFourFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KindFourFilter() { }

        /// <summary>
        /// An absent Kind gives None and so fails the match, like the other kind filters.
        /// </summary>
        public override bool Invoke(global::System.Xml.Linq.XElement s)
        {
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Kind"), global::Microsoft.FSharp.Core.FSharpOption<string>.Some("4"));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KindFourFilter Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KindFourFilter();
    }

    /// <summary>
    /// Same parsing as the other kind parsers, applied to symbols filtered to Kind "1".
    /// </summary>
    [global::System.Serializable]
    internal sealed class KindOneVarParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KindOneVarParser() { }

        /// <summary>
        /// Type defaults to "BOOL" here, whereas UserFbInstanceMatcher defaults a missing Type to
        /// empty text for the same kind of symbol.
        /// </summary>
        public override global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Xml.Linq.XElement s)
        {
            string name;
            global::Microsoft.FSharp.Core.FSharpOption<string> attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Name");

            string nameValue;
            if (attr != null)
            {
                nameValue = attr.Value;
            }
            else
            {
                nameValue = "";
            }

            name = nameValue;
            attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Type");
            string typeValue;
            if (attr != null)
            {
                typeValue = attr.Value;
            }
            else
            {
                typeValue = "BOOL";
            }

            string typeName = typeValue;
            return new global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>(name, typeName, global::Melronor.ArtifactScan.ArtifactScanVendor.parseOptionalInitScalar(typeName, global::Microsoft.FSharp.Collections.MapModule.Empty<string, int>(), global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "InitValue")));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KindOneVarParser Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KindOneVarParser();
    }

    /// <summary>
    /// Keeps only symbols whose Kind attribute is exactly "1".
    /// </summary>
    [global::System.Serializable]
    internal sealed class KindOneFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KindOneFilter() { }

        /// <summary>
        /// The same whole-option equality as the other kind filters, comparing against "1".
        /// </summary>
        public override bool Invoke(global::System.Xml.Linq.XElement s)
        {
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Kind"), global::Microsoft.FSharp.Core.FSharpOption<string>.Some("1"));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KindOneFilter Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KindOneFilter();
    }

    /// <summary>
    /// Lets parseXgiRung be passed to ListModule.Map as a function object; UserFbDefParser maps it
    /// over the definition's Rung elements.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XgiRungParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal XgiRungParser() { }

        /// <summary>
        /// Does no work of its own: the result and any failure come from parseXgiRung.
        /// </summary>
        public override global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung Invoke(global::System.Xml.Linq.XElement rEl)
        {
            return global::Melronor.ArtifactScan.ArtifactScanVendor.parseXgiRung(rEl);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.XgiRungParser Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.XgiRungParser();
    }

    /// <summary>
    /// Builds a complete user function block definition from its element and returns it paired with
    /// its name, the key and value shape of the ufbDefs map.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UserFbDefParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::System.Tuple<string, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiUserFbDef>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal UserFbDefParser() { }

        /// <summary>
        /// Steps: take the name from text, gather and order the symbols once, split them three ways
        /// by Kind, then parse the rungs.
        /// </summary>
        public override global::System.Tuple<string, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiUserFbDef> Invoke(global::System.Xml.Linq.XElement ufEl)
        {
            string name;
            // Only direct child nodes are scanned; for content like newline, "MyFb", newline
            // followed by child elements, the whitespace text trims to "" and is skipped, so the
            // name becomes "MyFb".
            global::Microsoft.FSharp.Core.FSharpOption<string> firstText = global::Microsoft.FSharp.Collections.SeqModule.TryFind<string>(global::Melronor.ArtifactScan.ArtifactScanVendor.NonEmptyStringPredicate.Instance, global::Microsoft.FSharp.Collections.SeqModule.Choose<global::System.Xml.Linq.XNode, string>(global::Melronor.ArtifactScan.ArtifactScanVendor.TrimmedTextSelector.Instance, ufEl.Nodes()));
            string nameValue;
            if (firstText != null)
            {
                nameValue = firstText.Value;
            }
            else
            {
                // A definition with no non-empty direct text gets an empty name, which is also its
                // key in the returned pair.
                nameValue = "";
            }

            name = nameValue;
            // Symbols from every UserFunctionBlockVar element are combined into one list and
            // sorted by OrderIndex; List.sortBy is stable, so symbols with equal indices keep
            // their order of collection.
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement> symbols = global::Microsoft.FSharp.Collections.ListModule.SortBy<global::System.Xml.Linq.XElement, int>(global::Melronor.ArtifactScan.ArtifactScanVendor.OrderIndexKey.Instance, global::Microsoft.FSharp.Collections.ListModule.Collect<global::System.Xml.Linq.XElement, global::System.Xml.Linq.XElement>(global::Melronor.ArtifactScan.ArtifactScanVendor.FbVarSymbolsSelector.Instance, global::Melronor.ArtifactScan.ArtifactScanVendor.xDesc(ufEl, "UserFunctionBlockVar")));
            // Filtering the sorted list keeps the OrderIndex order inside each group, so variable
            // positions follow the declared order.
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>> kindThreeVars = global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>(global::Melronor.ArtifactScan.ArtifactScanVendor.KindThreeVarParser.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter<global::System.Xml.Linq.XElement>(global::Melronor.ArtifactScan.ArtifactScanVendor.KindThreeFilter.Instance, symbols));
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>> kindFourVars = global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>(global::Melronor.ArtifactScan.ArtifactScanVendor.KindFourVarParser.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter<global::System.Xml.Linq.XElement>(global::Melronor.ArtifactScan.ArtifactScanVendor.KindFourFilter.Instance, symbols));
            // Symbols whose Kind is not "3", "4" or "1", or that have no Kind, fall into none of
            // the three lists and are dropped.
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>> kindOneVars = global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Xml.Linq.XElement, global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>>(global::Melronor.ArtifactScan.ArtifactScanVendor.KindOneVarParser.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter<global::System.Xml.Linq.XElement>(global::Melronor.ArtifactScan.ArtifactScanVendor.KindOneFilter.Instance, symbols));
            // Rungs are parsed in the order xDesc returns them, independent of symbol ordering.
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung> rungs = global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Xml.Linq.XElement, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung>(global::Melronor.ArtifactScan.ArtifactScanVendor.XgiRungParser.Instance, global::Melronor.ArtifactScan.ArtifactScanVendor.xDesc(ufEl, "Rung"));
            // The definition repeats the name it is keyed by, so each entry holds its own key.
            return new global::System.Tuple<string, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiUserFbDef>(name, new global::Melronor.ArtifactScan.ArtifactScanVendor.XgiUserFbDef(name, kindThreeVars, kindFourVars, kindOneVars, rungs));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.UserFbDefParser Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.UserFbDefParser();
    }

    /// <summary>
    /// Rejects empty strings with the same ordinal check as NonEmptyStringPredicate.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonEmptyNameFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NonEmptyNameFilter() { }

        /// <summary>
        /// Null is accepted as non-empty, because the comparison is against "" only.
        /// </summary>
        public override bool Invoke(string s)
        {
            return !string.Equals(s, "");
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.NonEmptyNameFilter Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.NonEmptyNameFilter();
    }

    /// <summary>
    /// Same mapping as TrimmedTextSelector: trimmed text for XText nodes, including CDATA, and None
    /// for every other node.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TextNodeTrimmer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TextNodeTrimmer() { }

        /// <summary>
        /// Returning None lets SeqModule.Choose drop the node instead of yielding an empty entry.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Xml.Linq.XNode _arg2)
        {
            global::System.Xml.Linq.XText textNode = _arg2 as global::System.Xml.Linq.XText;

            if (textNode != null)
            {
                global::System.Xml.Linq.XText text = textNode;
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(text.Value.Trim());
            }

            return null;
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.TextNodeTrimmer Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.TextNodeTrimmer();
    }

    [global::System.Serializable]
    internal sealed partial class UserFbInstanceMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>>
    {
        /// <summary>
        /// Runner whose ufbDefs map is consulted when matching; the map is read at each call, so
        /// definitions loaded later are seen by later calls.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Melronor.ArtifactScan.ArtifactScanVendor.XgiXgwxScanRunner @this;

        /// <summary>
        /// Picks out instances of user function blocks: a symbol of Kind "1" whose Type names a
        /// known definition yields (instance name, block type); all other symbols yield None.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> Invoke(global::System.Xml.Linq.XElement s)
        {
            // Symbols of any other kind, or with no Kind at all, skip the attribute reads and
            // return None at once.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Kind"), global::Microsoft.FSharp.Core.FSharpOption<string>.Some("1")))
            {
                string name;
                global::Microsoft.FSharp.Core.FSharpOption<string> attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Name");

                string nameValue;
                if (attr != null)
                {
                    nameValue = attr.Value;
                }
                else
                {
                    nameValue = "";
                }

                name = nameValue;
                attr = global::Melronor.ArtifactScan.ArtifactScanVendor.xAttr(s, "Type");
                string typeValue;
                if (attr != null)
                {
                    typeValue = attr.Value;
                }
                else
                {
                    // A missing Type gives empty text here rather than "BOOL", and that empty text
                    // is then used as the lookup key.
                    typeValue = "";
                }

                string typeName = typeValue;
                // Matching is an exact key lookup, so the type text must equal a definition name
                // as written, including case.
                if (global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiUserFbDef>(typeName, this.@this.ufbDefs))
                {
                    return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>.Some(new global::System.Tuple<string, string>(name, typeName));
                }

                // A Kind "1" symbol whose type is not a user block, such as "INT", is not an
                // instance and gives None.
                return null;
            }

            return null;
        }
    }

    /// <summary>
    /// Selects the Symbol elements under a variable element via xDesc, unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class VarSymbolsSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal VarSymbolsSelector() { }

        public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Xml.Linq.XElement> Invoke(global::System.Xml.Linq.XElement lv)
        {
            return global::Melronor.ArtifactScan.ArtifactScanVendor.xDesc(lv, "Symbol");
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.VarSymbolsSelector Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.VarSymbolsSelector();
    }

    /// <summary>
    /// Another function-object wrapper around parseXgiRung, with the same result and failure
    /// behaviour as XgiRungParser.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XgiRungLoader : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal XgiRungLoader() { }

        public override global::Melronor.ArtifactScan.ArtifactScanVendor.XgiParsedRung Invoke(global::System.Xml.Linq.XElement rEl)
        {
            return global::Melronor.ArtifactScan.ArtifactScanVendor.parseXgiRung(rEl);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.XgiRungLoader Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.XgiRungLoader();
    }

    /// <summary>
    /// Projects a (name, type, value) triple to a (name, value) pair, a form that suits building a
    /// value map such as committedGlobals.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TupleNameValueMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue>, global::System.Tuple<string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TupleNameValueMapper() { }

        /// <summary>
        /// The type name is read from the tuple but left out of the result.
        /// </summary>
        public override global::System.Tuple<string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Tuple<string, string, global::Melronor.Ir.ScalarValue> tupledArg)
        {
            string name = tupledArg.Item1;
            string typeName = tupledArg.Item2;
            global::Melronor.Ir.ScalarValue value = tupledArg.Item3;
            return new global::System.Tuple<string, global::Melronor.Ir.ScalarValue>(name, value);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.TupleNameValueMapper Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.TupleNameValueMapper();
    }

    /// <summary>
    /// Converts a dictionary entry into a tuple so that MapModule.OfSeq can build an F# map from a
    /// Dictionary.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyValuePairToTuple : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.ScalarValue>, global::System.Tuple<string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KeyValuePairToTuple() { }

        public override global::System.Tuple<string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.ScalarValue> pkv)
        {
            return new global::System.Tuple<string, global::Melronor.Ir.ScalarValue>(pkv.Key, pkv.Value);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.KeyValuePairToTuple Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.KeyValuePairToTuple();
    }

    /// <summary>
    /// Converts one mutable instance entry, keyed by instance name and holding a type name and a
    /// Dictionary of values, into the immutable shape stored in committedInsts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InstanceMapConverter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Tuple<string, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarValue>>>, global::System.Tuple<string, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InstanceMapConverter() { }

        /// <summary>
        /// Each value pair becomes a tuple and MapModule.OfSeq builds a new map, so entries added
        /// to or removed from the Dictionary afterwards do not change the returned map.
        /// </summary>
        public override global::System.Tuple<string, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Tuple<string, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarValue>>> kv)
        {
            global::System.Tuple<string, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarValue>> entry = kv.Value;
            string fbType = entry.Item1;
            global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarValue> values = entry.Item2;
            // Dictionary keys are unique, so building the map drops no entries; the type name and
            // instance key pass through unchanged.
            return new global::System.Tuple<string, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>>(kv.Key, new global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>(fbType, global::Microsoft.FSharp.Collections.MapModule.OfSeq<string, global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Collections.SeqModule.Map<global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.ScalarValue>, global::System.Tuple<string, global::Melronor.Ir.ScalarValue>>(global::Melronor.ArtifactScan.ArtifactScanVendor.KeyValuePairToTuple.Instance, values))));
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.InstanceMapConverter Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.InstanceMapConverter();
    }

    /// <summary>
    /// Converts a name-to-scalar dictionary entry into a tuple, doing the same conversion as
    /// KeyValuePairToTuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScalarEntryToTuple : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.ScalarValue>, global::System.Tuple<string, global::Melronor.Ir.ScalarValue>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ScalarEntryToTuple() { }

        /// <summary>
        /// Key and value are carried over with no check, so a null value in the entry stays null in
        /// the tuple.
        /// </summary>
        public override global::System.Tuple<string, global::Melronor.Ir.ScalarValue> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.ScalarValue> kv)
        {
            return new global::System.Tuple<string, global::Melronor.Ir.ScalarValue>(kv.Key, kv.Value);
        }

        internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.ScalarEntryToTuple Instance = new global::Melronor.ArtifactScan.ArtifactScanVendor.ScalarEntryToTuple();
    }
}
