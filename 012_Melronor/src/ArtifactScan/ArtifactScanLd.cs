/*
 * Provides the ordering, hashing and equality rules for LdElement cases, VarDeclInfo and
 * ParsedPouDef values, plus the parsers that turn declaration initializers and <inVariable>
 * literal text into ScalarValue values. Each Compare function walks fields in a fixed order and
 * returns at the first nonzero result, so that field order is the sort order. The WithComparer
 * variants pass a caller-supplied IComparer into nested list, option and value comparisons, while
 * top-level strings are always compared ordinally. PouDefEquals and GetPouDefHashCode cover the
 * same nine fields. Literal parsing runs from ParseTypedLiteral into ParseImplicitLiteral, with
 * looksLikeNumericOrTypedLiteral as a separate prefix test, and each rejected input throws an
 * InvalidOperationException whose message starts with ARTIFACT_SCAN_XML_INVALID.
 */
using System;
using System.Collections;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ArtifactScanLd
    {
        /// <summary>
        /// Orders two OutVar cases by local id, then network ordinal, then target variable name
        /// compared ordinally so culture never affects the order, then their connection lists. Both
        /// arguments are cast without a check, so the caller must already know both are OutVar; any
        /// other case throws InvalidCastException.
        /// </summary>
        internal static int CompareOutVar(LdElement @this, LdElement obj, Unit unitVar0)
        {
            LdElement.OutVar outVar = (LdElement.OutVar)@this;
            LdElement.OutVar outVar2 = (LdElement.OutVar)obj;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int num = outVar._localId;
            int num2 = outVar2._localId;
            // (a > b) minus (a < b) yields exactly -1, 0 or 1 and avoids the wraparound that a - b
            // would hit; for example, int.MinValue - 1 would become a large positive value.
            int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
            if (num3 != 0)
            {
                return num3;
            }
            num = outVar._networkOrd;
            num2 = outVar2._networkOrd;
            num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
            if (num3 != 0)
            {
                return num3;
            }
            num3 = string.CompareOrdinal(outVar._targetVar, outVar2._targetVar);
            if (num3 != 0)
            {
                return num3;
            }
            FSharpList<InConn> conns = outVar._conns;
            FSharpList<InConn> conns2 = outVar2._conns;
            // List comparison goes element by element with the generic comparer, and when one list
            // is a prefix of the other, the shorter one sorts first.
            return conns.CompareTo(conns2, genericComparer);
        }

        /// <summary>
        /// Uses the same scheme as CompareOutVar, with the label name in place of the target
        /// variable: local id, network ordinal, label compared ordinally, then connection lists.
        /// </summary>
        internal static int CompareConnectorNode(LdElement @this, LdElement obj, Unit unitVar0)
        {
            LdElement.ConnectorNode connectorNode = (LdElement.ConnectorNode)@this;
            LdElement.ConnectorNode connectorNode2 = (LdElement.ConnectorNode)obj;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int num = connectorNode._localId;
            int num2 = connectorNode2._localId;
            int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
            if (num3 != 0)
            {
                return num3;
            }
            num = connectorNode._networkOrd;
            num2 = connectorNode2._networkOrd;
            num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
            if (num3 != 0)
            {
                return num3;
            }
            num3 = string.CompareOrdinal(connectorNode._labelName, connectorNode2._labelName);
            if (num3 != 0)
            {
                return num3;
            }
            FSharpList<InConn> conns = connectorNode._conns;
            FSharpList<InConn> conns2 = connectorNode2._conns;
            return conns.CompareTo(conns2, genericComparer);
        }

        /// <summary>
        /// Orders block nodes by network ordinal, type name, optional instance name, the list of
        /// (pin name, connections) inputs and finally the output names, using the default generic
        /// comparer for the nested values.
        /// </summary>
        internal static int CompareBlockNode(LdElement.BlockNode thisCast, LdElement.BlockNode objCast, Unit unitVar0)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int networkOrd = thisCast._networkOrd;
            int networkOrd2 = objCast._networkOrd;
            int num = ((networkOrd > networkOrd2) ? 1 : 0) - ((networkOrd < networkOrd2) ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(thisCast._typeName, objCast._typeName);
            if (num != 0)
            {
                return num;
            }
            // Generic comparison places None before any Some, so an unnamed block sorts ahead of a
            // named block with the same type in the same network.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(genericComparer, thisCast._instanceNameOpt, objCast._instanceNameOpt);
            if (num != 0)
            {
                return num;
            }
            FSharpList<Tuple<string, FSharpList<InConn>>> inputs = thisCast._inputs;
            FSharpList<Tuple<string, FSharpList<InConn>>> inputs2 = objCast._inputs;
            // Tuples compare the pin name first and then the connection list, so two blocks that
            // differ only in wiring are ordered by the first pin that differs.
            num = inputs.CompareTo(inputs2, genericComparer);
            if (num != 0)
            {
                return num;
            }
            FSharpList<string> outputs = thisCast._outputs;
            FSharpList<string> outputs2 = objCast._outputs;
            return outputs.CompareTo(outputs2, genericComparer);
        }

        /// <summary>
        /// Walks the fields in the same order as CompareBlockNode and differs only in the comparer
        /// used for the option, input and output comparisons, so the two must change together to
        /// keep their orders consistent.
        /// </summary>
        internal static int CompareBlockNodeWithComparer(IComparer comp, LdElement.BlockNode thisCastu, LdElement.BlockNode thatCastu, Unit unitVar0)
        {
            int networkOrd = thisCastu._networkOrd;
            int networkOrd2 = thatCastu._networkOrd;
            int num = ((networkOrd > networkOrd2) ? 1 : 0) - ((networkOrd < networkOrd2) ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(thisCastu._typeName, thatCastu._typeName);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisCastu._instanceNameOpt, thatCastu._instanceNameOpt);
            if (num != 0)
            {
                return num;
            }
            FSharpList<Tuple<string, FSharpList<InConn>>> inputs = thisCastu._inputs;
            FSharpList<Tuple<string, FSharpList<InConn>>> inputs2 = thatCastu._inputs;
            num = inputs.CompareTo(inputs2, comp);
            if (num != 0)
            {
                return num;
            }
            FSharpList<string> outputs = thisCastu._outputs;
            FSharpList<string> outputs2 = thatCastu._outputs;
            return outputs.CompareTo(outputs2, comp);
        }

        /// <summary>
        /// Orders declarations by variable name, type name, derived-function-block flag, direction
        /// text and finally the initial value.
        /// </summary>
        internal static int CompareVarDeclInfo(VarDeclInfo @this, VarDeclInfo obj, Unit unitVar0)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int num = string.CompareOrdinal(@this.variableName, obj.variableName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.typeName2, obj.typeName2);
            if (num != 0)
            {
                return num;
            }
            // The flags map to 0 or 1, so false sorts before true; true against false gives 1 - 0
            // = 1.
            num = (@this.isDerivedFunctionBlock ? 1 : 0) - (obj.isDerivedFunctionBlock ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.directionText, obj.directionText);
            if (num != 0)
            {
                return num;
            }
            ScalarValue initialValue = @this.initialScalarValue;
            ScalarValue initialValue2 = obj.initialScalarValue;
            // The initial values are compared structurally through the generic comparer, so two
            // declarations that match in every text field are still ordered by value.
            return initialValue.CompareTo(initialValue2, genericComparer);
        }

        /// <summary>
        /// Mirrors CompareVarDeclInfo but forwards comp into the initial-value comparison; keep
        /// both field orders identical.
        /// </summary>
        internal static int CompareVarDeclInfoWithComparer(IComparer comp, VarDeclInfo @this, VarDeclInfo objTemp, Unit unitVar0)
        {
            int num = string.CompareOrdinal(@this.variableName, objTemp.variableName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.typeName2, objTemp.typeName2);
            if (num != 0)
            {
                return num;
            }
            num = (@this.isDerivedFunctionBlock ? 1 : 0) - (objTemp.isDerivedFunctionBlock ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.directionText, objTemp.directionText);
            if (num != 0)
            {
                return num;
            }
            ScalarValue initialValue = @this.initialScalarValue;
            ScalarValue initialValue2 = objTemp.initialScalarValue;
            return initialValue.CompareTo(initialValue2, comp);
        }

        /// <summary>
        /// Orders definitions by name, kind text, input declarations and in-out declarations, then
        /// hands any remaining tie to kpr with the same two values.
        /// </summary>
        internal static int ComparePouDef(ParsedPouDef @this, ParsedPouDef obj, Unit unitVar0)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int num = string.CompareOrdinal(@this.pouName, obj.pouName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.pouKindText, obj.pouKindText);
            if (num != 0)
            {
                return num;
            }
            FSharpList<VarDeclInfo> decls = @this.inputDecls;
            FSharpList<VarDeclInfo> decls2 = obj.inputDecls;
            num = decls.CompareTo(decls2, genericComparer);
            if (num != 0)
            {
                return num;
            }
            decls = @this.inOutDecls;
            decls2 = obj.inOutDecls;
            num = decls.CompareTo(decls2, genericComparer);
            if (num != 0)
            {
                return num;
            }
            // null fills the trailing Unit parameter.
            return kpr(@this, obj, null);
        }

        /// <summary>
        /// Follows the same walk as ComparePouDef, with comp passed into the declaration-list
        /// comparisons and on to kpt.
        /// </summary>
        internal static int ComparePouDefWithComparer(IComparer comp, ParsedPouDef @this, ParsedPouDef objTemp, Unit unitVar0)
        {
            int num = string.CompareOrdinal(@this.pouName, objTemp.pouName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.pouKindText, objTemp.pouKindText);
            if (num != 0)
            {
                return num;
            }
            FSharpList<VarDeclInfo> decls = @this.inputDecls;
            FSharpList<VarDeclInfo> decls2 = objTemp.inputDecls;
            num = decls.CompareTo(decls2, comp);
            if (num != 0)
            {
                return num;
            }
            decls = @this.inOutDecls;
            decls2 = objTemp.inOutDecls;
            num = decls.CompareTo(decls2, comp);
            if (num != 0)
            {
                return num;
            }
            return kpt(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds nine fields into one hash starting from z = 0. At each step z becomes a fixed
        /// constant plus the field hash plus z shifted left by 6 plus z shifted right by 2, so
        /// swapping the order of the steps changes the result. These are the same fields that
        /// PouDefEquals compares.
        /// </summary>
        internal static int GetPouDefHashCode(IEqualityComparer comp, ParsedPouDef @this, Unit unitVar0)
        {
            int z = 0;
            // Worked example for the first step: with z = 0 both shifts are 0, so z becomes the
            // constant plus the hash of networkEntries.
            z = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Tuple<int, LdElement[]>[]>(comp, @this.networkEntries) + ((z << 6) + (z >> 2)));
            z = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.connectorNameSet) + ((z << 6) + (z >> 2)));
            z = -1640531527 + (@this.externalDecls.GetHashCode(comp) + ((z << 6) + (z >> 2)));
            z = -1640531527 + (@this.localDecls.GetHashCode(comp) + ((z << 6) + (z >> 2)));
            z = -1640531527 + (@this.outputDecls.GetHashCode(comp) + ((z << 6) + (z >> 2)));
            z = -1640531527 + (@this.inOutDecls.GetHashCode(comp) + ((z << 6) + (z >> 2)));
            z = -1640531527 + (@this.inputDecls.GetHashCode(comp) + ((z << 6) + (z >> 2)));
            // The two strings are hashed with string.GetHashCode rather than comp, and a null name
            // or kind contributes 0; .NET randomizes string hashes per process, so these hashes
            // must not be stored across runs.
            string text = @this.pouKindText;
            int num = ((text != null) ? text.GetHashCode() : 0);
            z = -1640531527 + (num + ((z << 6) + (z >> 2)));
            text = @this.pouName;
            num = ((text != null) ? text.GetHashCode() : 0);
            z = -1640531527 + (num + ((z << 6) + (z >> 2)));
            return z;
        }

        /// <summary>
        /// Returns false for a null obj, then checks the cheap string fields before the declaration
        /// lists, the connector-name set and finally the network entry arrays, stopping at the
        /// first mismatch. ER equality treats NaN as equal to itself and compares arrays element by
        /// element.
        /// </summary>
        internal static bool PouDefEquals(ParsedPouDef @this, ParsedPouDef obj, Unit unitVar0)
        {
            if (obj == null)
            {
                return false;
            }
            // Static string.Equals is ordinal and null-safe, so two null names count as equal.
            if (!string.Equals(@this.pouName, obj.pouName))
            {
                return false;
            }
            if (!string.Equals(@this.pouKindText, obj.pouKindText))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<VarDeclInfo>>(@this.inputDecls, obj.inputDecls))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<VarDeclInfo>>(@this.inOutDecls, obj.inOutDecls))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<VarDeclInfo>>(@this.outputDecls, obj.outputDecls))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<VarDeclInfo>>(@this.localDecls, obj.localDecls))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<VarDeclInfo>>(@this.externalDecls, obj.externalDecls))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.connectorNameSet, obj.connectorNameSet))
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<int, LdElement[]>[]>(@this.networkEntries, obj.networkEntries);
        }

        /// <summary>
        /// Reads through to the shared IEC type-name set on every access; nothing is cached in this
        /// class.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static FSharpSet<string> scalarPrimitives
        {
            get
            {
                return PlantFeatures.IecTypeNames.TypeNameSet;
            }
        }

        /// <summary>
        /// Exposes the same type names as a list, for callers that need them in sequence.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static FSharpList<string> ScalarPrimitiveList
        {
            get
            {
                return PlantFeatures.IecTypeNames.TypeNameList;
            }
        }

        /// <summary>
        /// Builds the error message and always throws. The generic return type T lets callers write
        /// return ThrowInvalidInitializer&lt;ScalarValue&gt;(...) in expression position.
        /// </summary>
        internal static T ThrowInvalidInitializer<T>(string dt, string varName, string t, string msg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("ARTIFACT_SCAN_XML_INVALID: Invalid %s initializer '%s' on variable '%s': %s"));
            // The arguments go in format order (type, initializer text, variable, reason), which
            // differs from the parameter order; ("INT", "x", "40000", msg) produces "Invalid INT
            // initializer '40000' on variable 'x': msg".
            string arg00 = FSharpFunc<string, string>.InvokeFast(fmt, dt, t, varName, msg);
            throw new InvalidOperationException(arg00);
        }

        /// <summary>
        /// Parses a declaration initializer for type dt into a ScalarValue. The type name is
        /// matched without regard to case, and the raw text is trimmed; empty text gives the type's
        /// zero value. An optional TYPE# prefix is stripped without regard to case before the text
        /// is parsed with the invariant culture. Any type other than BOOL, INT, DINT, REAL, LREAL
        /// or STRING yields IntegerValue 0 without looking at raw. dt and raw must be non-null
        /// because ToUpperInvariant and Trim are called on them.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static ScalarValue parseInit(string dt, string raw, string varName)
        {
            string text = raw.Trim();
            string text2 = dt.ToUpperInvariant();
            string text3;
            string text4;
            string text5;
            string text6;
            string s;
            if (string.Equals(text2, "BOOL"))
            {
                if (String.Empty == text)
                {
                    return ScalarValue.NewBooleanValue(false);
                }
                text3 = text.ToUpperInvariant();
                // Matching uses the upper-cased trimmed text, so "true", "Bool#1" and " TRUE " all
                // give true.
                if (string.Equals(text3, "TRUE") || string.Equals(text3, "1") || string.Equals(text3, "BOOL#TRUE") || string.Equals(text3, "BOOL#1"))
                {
                    return ScalarValue.NewBooleanValue(true);
                }
                if (string.Equals(text3, "FALSE") || string.Equals(text3, "0") || string.Equals(text3, "BOOL#FALSE") || string.Equals(text3, "BOOL#0"))
                {
                    return ScalarValue.NewBooleanValue(false);
                }
                // Any other text, such as "yes" or "2", throws, and the message shows the trimmed
                // text.
                return ThrowInvalidInitializer<ScalarValue>(dt, varName, text, "expected TRUE/FALSE/0/1");
            }
            // The nested negated checks form a chain: INT is handled after the outermost block
            // closes, DINT, REAL and LREAL are handled at deeper levels, and STRING is innermost.
            if (!string.Equals(text2, "INT"))
            {
                if (!string.Equals(text2, "DINT"))
                {
                    if (!string.Equals(text2, "REAL"))
                    {
                        if (!string.Equals(text2, "LREAL"))
                        {
                            if (!string.Equals(text2, "STRING"))
                            {
                                return ScalarValue.NewIntegerValue(0);
                            }
                            // STRING keeps the trimmed text as it is; any surrounding quotes stay
                            // in the value.
                            return ScalarValue.NewStringValue(text);
                        }
                        if (String.Empty == text)
                        {
                            return ScalarValue.NewLRealValue(0.0);
                        }
                        if (text.StartsWith("LREAL#", StringComparison.OrdinalIgnoreCase))
                        {
                            // "LREAL#" is six characters long, so Substring(6) leaves the number;
                            // "lreal#2.5" gives 2.5.
                            text4 = text.Substring(6);
                        }
                        else
                        {
                            text4 = text;
                        }

                        text3 = text4;
                        double result;
                        // NumberStyles.Float accepts a sign, a decimal point and an exponent but
                        // no thousands separators. IsFinite rejects infinities and NaN, so text
                        // such as "NaN" or "1e400" throws.
                        if (double.TryParse(text3, NumberStyles.Float, CultureInfo.InvariantCulture, out result) && double.IsFinite(result))
                        {
                            return ScalarValue.NewLRealValue(result);
                        }
                        return ThrowInvalidInitializer<ScalarValue>(dt, varName, text, "expected finite LREAL");
                    }
                    if (String.Empty == text)
                    {
                        return ScalarValue.NewRealValue(0f);
                    }

                    if (text.StartsWith("REAL#", StringComparison.OrdinalIgnoreCase))
                    {
                        text5 = text.Substring(5);
                    }
                    else
                    {
                        text5 = text;
                    }

                    text3 = text5;
                    float result2;
                    // REAL is parsed as float, so "1e39" overflows to infinity and is rejected,
                    // while extra digits of precision are rounded without error.
                    if (float.TryParse(text3, NumberStyles.Float, CultureInfo.InvariantCulture, out result2) && float.IsFinite(result2))
                    {
                        return ScalarValue.NewRealValue(result2);
                    }
                    return ThrowInvalidInitializer<ScalarValue>(dt, varName, text, "expected finite REAL");
                }
                if (String.Empty == text)
                {
                    return ScalarValue.NewIntegerValue(0);
                }

                if (text.StartsWith("DINT#", StringComparison.OrdinalIgnoreCase))
                {
                    text6 = text.Substring(5);
                }
                else
                {
                    text6 = text;
                }

                text3 = text6;
                int result3;
                // DINT must fit in int32, so "2147483648" throws. NumberStyles.Integer allows a
                // leading sign and surrounding white space but no decimal point.
                if (int.TryParse(text3, NumberStyles.Integer, CultureInfo.InvariantCulture, out result3))
                {
                    return ScalarValue.NewIntegerValue(result3);
                }
                return ThrowInvalidInitializer<ScalarValue>(dt, varName, text, "expected DINT (int32)");
            }
            if (String.Empty == text)
            {
                return ScalarValue.NewIntegerValue(0);
            }

            if (text.StartsWith("INT#", StringComparison.OrdinalIgnoreCase))
            {
                s = text.Substring(4);
            }
            else
            {
                s = text;
            }

            text3 = s;
            short result4;
            // INT is parsed as a 16-bit value, so "40000" throws, but an accepted value is stored
            // as an IntegerValue just like DINT.
            if (short.TryParse(text3, NumberStyles.Integer, CultureInfo.InvariantCulture, out result4))
            {
                return ScalarValue.NewIntegerValue(result4);
            }
            return ThrowInvalidInitializer<ScalarValue>(dt, varName, text, "expected INT (-32768..32767)");
        }

        /// <summary>
        /// Makes a syntactic test on the start of t: true when t begins with a digit, with + or -
        /// followed by a digit, or, ignoring case, with LREAL#, REAL#, DINT#, INT# or BOOL#. Null
        /// or empty input gives false, and so does a quoted string. Only the start is checked, so
        /// "1abc" passes.
        /// </summary>
        internal static bool looksLikeNumericOrTypedLiteral(string t)
        {
            if (string.IsNullOrEmpty(t))
            {
                return false;
            }

            string text = t.ToUpperInvariant();
            if (!char.IsDigit(t[0]))
            {
                // A lone "+" or "-" fails the length check, so "-" is false while "-3" is true.
                bool signed = (t[0] == '-' || t[0] == '+') && t.Length > 1;
                bool signedDigit = signed && char.IsDigit(t[1]);
                // The prefix checks run on the upper-cased copy while the digit checks use t, so
                // "real#1" counts as a literal.
                if (!signedDigit && !text.StartsWith("LREAL#", StringComparison.Ordinal) && !text.StartsWith("REAL#", StringComparison.Ordinal) && !text.StartsWith("DINT#", StringComparison.Ordinal) && !text.StartsWith("INT#", StringComparison.Ordinal))
                {
                    return text.StartsWith("BOOL#", StringComparison.Ordinal);
                }
            }

            return true;
        }

        /// <summary>
        /// Parses untyped numeric text, and t must be non-empty because t[0] is read directly. Text
        /// that starts with a digit or a signed digit and contains '.', 'E' or 'e' is a REAL. Other
        /// text with a numeric start must fit in int32 and is tagged ANY_INT. Text without a
        /// numeric start returns None, which is null.
        /// </summary>
        internal static FSharpOption<Tuple<string, ScalarValue>> ParseImplicitLiteral(string t, Unit unitVar0)
        {
            bool startsNumeric = char.IsDigit(t[0]) || (t.Length > 1 && (t[0] == '-' || t[0] == '+') && char.IsDigit(t[1]));
            // "-1.5e3" starts with '-' followed by a digit and contains '.', so it parses as REAL
            // -1500. "TRUE" contains 'E' but starts with 'T', so it skips this branch and returns
            // None below.
            if ((t.Contains('.') || t.Contains('E') || t.Contains('e')) && startsNumeric)
            {
                if (float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) && float.IsFinite(result))
                {
                    return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("REAL", ScalarValue.NewRealValue(result)));
                }
                string message = "ARTIFACT_SCAN_XML_INVALID: Invalid or non-finite REAL literal in <inVariable>: " + t;
                throw new InvalidOperationException(message);
            }

            if (!startsNumeric)
            {
                return null;
            }

            // "42" gives ("ANY_INT", 42). "3000000000" overflows int32 and throws, and so does
            // text with a numeric start such as "12abc", under the same out-of-range message.
            if (int.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result2))
            {
                return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("ANY_INT", ScalarValue.NewIntegerValue(result2)));
            }

            string message2 = "ARTIFACT_SCAN_XML_INVALID: Out-of-range integer literal in <inVariable>: " + t;
            throw new InvalidOperationException(message2);
        }

        /// <summary>
        /// Tries literal forms in order: INT#, BOOL#, single-quoted string, then untyped numbers
        /// through ParseImplicitLiteral. Prefix tests on u are ordinal, so u must already be upper
        /// case for lower-case input to match. The INT number is taken from t and the BOOL digit
        /// from u. DINT#, REAL# and LREAL# text is not matched here and reaches
        /// ParseImplicitLiteral, which returns None for it because it starts with a letter.
        /// </summary>
        internal static FSharpOption<Tuple<string, ScalarValue>> ParseTypedLiteral(string t, string u, Unit unitVar0)
        {
            if (u.StartsWith("INT#", StringComparison.Ordinal))
            {
                // Substring(4) drops "INT#" and the value must fit in 16 bits, so "INT#-32768"
                // succeeds and "INT#40000" throws.
                if (short.TryParse(t.Substring(4), NumberStyles.Integer, CultureInfo.InvariantCulture, out short result))
                {
                    return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("INT", ScalarValue.NewIntegerValue(result)));
                }
                string message = "ARTIFACT_SCAN_XML_INVALID: Invalid INT literal in <inVariable>: " + t;
                throw new InvalidOperationException(message);
            }
            if (u.StartsWith("BOOL#", StringComparison.Ordinal))
            {
                string text = u.Substring(5);
                // Only the digits 1 and 0 are accepted after BOOL#, so "BOOL#TRUE" throws.
                if (string.Equals(text, "1"))
                {
                    return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("BOOL", ScalarValue.NewBooleanValue(true)));
                }
                if (string.Equals(text, "0"))
                {
                    return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("BOOL", ScalarValue.NewBooleanValue(false)));
                }
                string message = "ARTIFACT_SCAN_XML_INVALID: Invalid BOOL literal in <inVariable>: " + t;
                throw new InvalidOperationException(message);
            }
            // At least two characters are required so a single quote cannot serve as both
            // delimiters. "''" gives an empty STRING, and inner text is kept without unescaping.
            if (1 < t.Length && '\'' == t[0] && '\'' == t[t.Length - 1])
            {
                return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("STRING", ScalarValue.NewStringValue(t.Substring(1, t.Length - 2))));
            }
            // Anything that is neither typed nor quoted falls through to untyped numeric parsing,
            // which may return None.
            return ParseImplicitLiteral(t, null);
        }
    }
}
