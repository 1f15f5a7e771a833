/*
 * Derives canonical feedback value pairs for input conditions, converts raw scalar values to a
 * variable's declared data type, and collects input assignments for verification.
 * makeCanonicalCallFeedbackValues normalizes the data type name and routes the condition by type:
 * integer types go to GetIntegerBounds, real types to GetRealBounds, strings to string-table ids
 * through GetStringId, and BOOL is handled inline. For every condition form the bound helpers
 * handle, the pair is built so that the first value meets the condition and the second fails it.
 * An "nc" or "fall" contact swaps the pair. CollectInputValues uses CoerceScalarToDataType to
 * convert each raw value. It records each input symbol once, and can also add a true validity flag
 * for that symbol.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.Core;
using Melronor.Codegen;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Returns an F# option, where null stands for None. Text is trimmed, then parsed with the
        /// invariant culture and NumberStyles.Float, which allows a sign, a decimal point and an
        /// exponent but no thousands separator. For example, " 1e3 " gives Some 1000.0, while "1,5"
        /// gives None.
        /// </summary>
        internal static FSharpOption<Double> ParseDoubleOption(String txt) {
            Double num0;
            if (Double.TryParse(NormalizeNumericText(txt), NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out num0))
            {
                return FSharpOption<Double>.Some(num0);
            }
            return null;
        }

        /// <summary>
        /// Numeric text as the parsers read it: surrounding whitespace removed.
        /// </summary>
        internal static String NormalizeNumericText(String txt) => txt.Trim();

        /// <summary>
        /// Strips exactly one matching pair of enclosing quotes, either double or single, after
        /// trimming. For example, 'ab' becomes ab and "" becomes the empty string. A lone quote, or
        /// mixed quotes such as "ab', comes back unchanged apart from the trim.
        /// </summary>
        internal static String UnquoteString(String txt) {
            String text = txt.Trim();
            if (text.Length >= 2 && (text.StartsWith("\"", StringComparison.Ordinal) && text.EndsWith("\"", StringComparison.Ordinal) || (text.StartsWith("'", StringComparison.Ordinal) && text.EndsWith("'", StringComparison.Ordinal))))
            {
                return text.Substring(1, text.Length - 2);
            }
            return text;
        }

        /// <summary>
        /// Returns an integer pair (meets, fails) for the condition. A literal that does not parse
        /// falls back to a default chosen per case, and any other condition form yields (1, 0).
        /// Steps of one at Int32.MinValue or Int32.MaxValue are clamped rather than wrapped, so at
        /// those limits both values can be equal.
        /// </summary>
        internal static Tuple<int, int> GetIntegerBounds(AstInputCondition cond, FSharpFunc<String, FSharpOption<int>> parseIntOpt, Unit unitVar0) {
            if (cond is AstInputCondition.InputRange inputRange)
            {
                String lo = inputRange.lo;
                FSharpOption<int> fSharpOption = TryParseInt(lo);
                // A range uses only its lower bound. A "5".."9" range gives (5, 4), and an
                // unparsable lower bound gives (1, 0).
                int num = (fSharpOption != null) ? fSharpOption.Value : 1;
                int item = num;
                int item2 = ((item != Int32.MinValue) ? (item - 1) : item);
                return new Tuple<int, int>(item, item2);
            }
            if (cond is AstInputCondition.InputSet inputSet)
            {
                FSharpList<String> items = inputSet.items;
                // The set holds every item that parseIntOpt accepts, so unparsable items are left
                // out of the membership check.
                FSharpSet<int> matchValue = new FSharpSet<int>(ListModule.Choose(parseIntOpt, items));
                FSharpOption<String> fSharpOption2 = ListModule.TryHead(items);
                FSharpOption<int> fSharpOption3 = null;
                if (fSharpOption2 != null)
                {
                    String value = fSharpOption2.Value;
                    fSharpOption3 = TryParseInt(value);
                }
                FSharpOption<int> fSharpOption = fSharpOption3;
                // The first item of the set, defaulting to 1 for an empty list or an unparsable
                // head, is the value that meets the condition.
                int num2 = ((fSharpOption != null) ? fSharpOption.Value : 1);
                int item3 = num2;
                // Scans the 1024 values that HitOffsetFunc generates from the head value, and
                // takes the first one that IntNotInSetPredicate accepts as the failing value.
                fSharpOption = SeqModule.TryFind<int>(new IntNotInSetPredicate(matchValue), SeqModule.Initialize<int>(1024, new HitOffsetFunc(item3)));
                // If the scan finds nothing, the failing value is 1 when the head is 0 and 0
                // otherwise.
                int num3 = (item3 == 0) ? 1 : 0;
                int num4 = ((fSharpOption != null) ? fSharpOption.Value : num3);
                return new Tuple<int, int>(item3, num4);
            }
            if (cond is AstInputCondition.InputCompare inputCompare)
            {
                String op = inputCompare.op;
                if (String.Equals(op, "=="))
                {
                    String rhs = inputCompare.rhs;
                    FSharpOption<int> fSharpOption = TryParseInt(rhs);
                    int num5 = ((fSharpOption != null) ? fSharpOption.Value : 1);
                    int item4 = num5;
                    // For "==", the pair is the right-hand value and a value that differs from it.
                    // "== 0" gives (0, 1), and "== 7" gives (7, 0).
                    return new Tuple<int, int>(item4, (item4 == 0) ? 1 : 0);
                }
                if (String.Equals(op, "!="))
                {
                    String rhs2 = inputCompare.rhs;
                    FSharpOption<int> fSharpOption = TryParseInt(rhs2);
                    int num6 = ((fSharpOption != null) ? fSharpOption.Value : 0);
                    int item5 = num6;
                    // For "!=", the sides are reversed. "!= 0" gives (1, 0), and "!= 7" gives (0,
                    // 7).
                    return new Tuple<int, int>((item5 == 0) ? 1 : 0, item5);
                }
                if (String.Equals(op, ">"))
                {
                    String rhs3 = inputCompare.rhs;
                    FSharpOption<int> fSharpOption = TryParseInt(rhs3);
                    int num7 = ((fSharpOption != null) ? fSharpOption.Value : 0);
                    int item6 = num7;
                    // For "> 3", the pair is (4, 3). With no parsable value, the default 0 gives
                    // (1, 0).
                    return new Tuple<int, int>((item6 != Int32.MaxValue) ? (item6 + 1) : item6, item6);
                }
                if (String.Equals(op, ">="))
                {
                    String rhs4 = inputCompare.rhs;
                    FSharpOption<int> fSharpOption = TryParseInt(rhs4);
                    int num8 = ((fSharpOption != null) ? fSharpOption.Value : 1);
                    int item7 = num8;
                    // For ">= 3", the pair is (3, 2).
                    return new Tuple<int, int>(item7, (item7 != Int32.MinValue) ? (item7 - 1) : item7);
                }
                if (String.Equals(op, "<"))
                {
                    String rhs5 = inputCompare.rhs;
                    FSharpOption<int> fSharpOption = TryParseInt(rhs5);
                    int num9 = ((fSharpOption != null) ? fSharpOption.Value : 1);
                    int item8 = num9;
                    // For "< 3", the pair is (2, 3).
                    return new Tuple<int, int>((item8 != Int32.MinValue) ? (item8 - 1) : item8, item8);
                }
                if (String.Equals(op, "<="))
                {
                    String rhs6 = inputCompare.rhs;
                    FSharpOption<int> fSharpOption = TryParseInt(rhs6);
                    int num10 = ((fSharpOption != null) ? fSharpOption.Value : 0);
                    int item9 = num10;
                    // For "<= 3", the pair is (3, 4).
                    return new Tuple<int, int>(item9, (item9 != Int32.MaxValue) ? (item9 + 1) : item9);
                }
            }
            return new Tuple<int, int>(1, 0);
        }

        /// <summary>
        /// This is the floating-point counterpart of GetIntegerBounds and also returns (meets,
        /// fails). Comparison cases step by 1.0 with no clamping. A range gives its midpoint as the
        /// value that meets it, and an unhandled form gives (1.0, 0.0).
        /// </summary>
        internal static Tuple<double, double> GetRealBounds(AstInputCondition cond, FSharpFunc<String, FSharpOption<double>> parseFloatOpt, Unit unitVar0) {
            if (!(cond is AstInputCondition.InputRange))
            {
                if (cond is AstInputCondition.InputSet)
                {
                    FSharpList<String> items = ((AstInputCondition.InputSet)cond).items;
                    FSharpSet<double> matchValue = new FSharpSet<double>(ListModule.Choose(parseFloatOpt, items));
                    FSharpOption<String> fSharpOption = ListModule.TryHead(items);
                    FSharpOption<double> fSharpOption2 = null;
                    if (fSharpOption != null)
                    {
                        String value = fSharpOption.Value;
                        fSharpOption2 = ParseDoubleOption(value);
                    }
                    FSharpOption<double> fSharpOption4;
                    // The head of the set, defaulting to 1.0, is the value that meets the
                    // condition. The failing value is the first of 1024 values from
                    // DoubleOffsetFunc that DoubleNotInSetPredicate accepts, or head minus 10.0 if
                    // none is found.
                    double num = (((fSharpOption4 = fSharpOption2) != null) ? fSharpOption4.Value : 1.0);
                    double item = num;
                    fSharpOption4 = SeqModule.TryFind<double>(new DoubleNotInSetPredicate(matchValue), SeqModule.Initialize<double>(1024, new DoubleOffsetFunc(item)));
                    double num2 = item - 10.0;
                    double item2 = (fSharpOption4 != null) ? fSharpOption4.Value : num2;
                    return new Tuple<double, double>(item, item2);
                }
                if (cond is AstInputCondition.InputCompare)
                {
                    String op = ((AstInputCondition.InputCompare)cond).op;
                    if (String.Equals(op, "=="))
                    {
                        String rhs = ((AstInputCondition.InputCompare)cond).rhs;
                        FSharpOption<double> fSharpOption = ParseDoubleOption(rhs);
                        double num3 = ((fSharpOption != null) ? fSharpOption.Value : 1.0);
                        double item3 = num3;
                        // For "== 2.5", the pair is (2.5, 3.5).
                        return new Tuple<double, double>(item3, item3 + 1.0);
                    }
                    if (String.Equals(op, "!="))
                    {
                        String rhs2 = ((AstInputCondition.InputCompare)cond).rhs;
                        FSharpOption<double> fSharpOption = ParseDoubleOption(rhs2);
                        double num4 = ((fSharpOption != null) ? fSharpOption.Value : 0.0);
                        double item4 = num4;
                        // For "!=", the pair is right-hand value plus one, then the value itself.
                        // The default 0.0 gives (1.0, 0.0).
                        return new Tuple<double, double>(item4 + 1.0, item4);
                    }
                    if (String.Equals(op, ">"))
                    {
                        String rhs3 = ((AstInputCondition.InputCompare)cond).rhs;
                        FSharpOption<double> fSharpOption = ParseDoubleOption(rhs3);
                        double num5 = ((fSharpOption != null) ? fSharpOption.Value : 0.0);
                        double item5 = num5;
                        // For "> 2.5", the pair is (3.5, 2.5).
                        return new Tuple<double, double>(item5 + 1.0, item5);
                    }
                    if (String.Equals(op, ">="))
                    {
                        String rhs4 = ((AstInputCondition.InputCompare)cond).rhs;
                        FSharpOption<double> fSharpOption = ParseDoubleOption(rhs4);
                        double num6 = ((fSharpOption != null) ? fSharpOption.Value : 1.0);
                        double item6 = num6;
                        // For ">= 2.5", the pair is (2.5, 1.5).
                        return new Tuple<double, double>(item6, item6 - 1.0);
                    }
                    if (String.Equals(op, "<"))
                    {
                        String rhs5 = ((AstInputCondition.InputCompare)cond).rhs;
                        FSharpOption<double> fSharpOption = ParseDoubleOption(rhs5);
                        double num7 = ((fSharpOption != null) ? fSharpOption.Value : 1.0);
                        double item7 = num7;
                        // For "< 2.5", the pair is (1.5, 2.5).
                        return new Tuple<double, double>(item7 - 1.0, item7);
                    }
                    if (String.Equals(op, "<="))
                    {
                        String rhs6 = ((AstInputCondition.InputCompare)cond).rhs;
                        FSharpOption<double> fSharpOption = ParseDoubleOption(rhs6);
                        double num8 = ((fSharpOption != null) ? fSharpOption.Value : 0.0);
                        double item8 = num8;
                        // For "<= 2.5", the pair is (2.5, 3.5).
                        return new Tuple<double, double>(item8, item8 + 1.0);
                    }
                }
                return new Tuple<double, double>(1.0, 0.0);
            }
            AstInputCondition.InputRange inputRange = (AstInputCondition.InputRange)cond;
            String lo = inputRange.lo;
            String hi = inputRange.hi;
            FSharpOption<double> fSharpOption6 = ParseDoubleOption(lo);
            // A missing lower bound defaults to 0.0. A missing upper bound defaults to lower plus
            // 2.0, so the midpoint then lies one above the lower bound.
            double loValue = (fSharpOption6 != null) ? fSharpOption6.Value : 0.0;
            FSharpOption<double> fSharpOption7 = ParseDoubleOption(hi);
            double hiValue = (fSharpOption7 != null) ? fSharpOption7.Value : loValue + 2.0;
            // For a 2..6 range, the midpoint gives 4.0 as the value that meets it, and the lower
            // bound minus one gives 1.0 as the value that fails it.
            double num9 = (loValue + hiValue) / 2.0;
            double num10 = loValue - 1.0;
            double item9 = num10;
            return new Tuple<double, double>(num9, item9);
        }

        /// <summary>
        /// The string-table id of a condition literal, quotes removed; a literal missing from the
        /// table maps to 0, as the ST emitter writes it.
        /// </summary>
        internal static int GetStringId(FSharpMap<String, int> stringIds, String literal) {
            FSharpOption<int> id = MapModule.TryFind(UnquoteString(literal), stringIds);
            return id != null ? id.Value : 0;
        }

        /// <summary>
        /// Returns (meets, fails) scalar values for a call's input condition. The type name is
        /// trimmed and upper-cased before matching. A name not listed in any branch is treated as
        /// boolean and gives (true, false). The contact option can reverse the pair at the end.
        /// </summary>
        internal static Tuple<ScalarValue, ScalarValue> makeCanonicalCallFeedbackValues(FSharpMap<String, int> stringIds, String dataType, AstInputCondition cond, FSharpOption<String> contactOpt) {
            String matchValue = dataType.Trim().ToUpperInvariant();
            FSharpFunc<String, FSharpOption<int>> parseIntOpt = ParseIntOption.Instance;
            FSharpFunc<String, FSharpOption<double>> parseFloatOpt = ParseDoubleOption2.Instance;
            ScalarValue item;
            ScalarValue item2;
            if (String.Equals(matchValue, "BOOL"))
            {
                // BOOL defaults to true. "==" gives true unless the right-hand side is "false",
                // compared without regard to case. "!=" gives true only when it is "false", so "!=
                // TRUE" yields (false, true). Any other operator or form keeps true.
                bool flag = true;
                if (cond is AstInputCondition.InputCompare boolCompare)
                {
                    if (String.Equals(boolCompare.op, "=="))
                    {
                        flag = !boolCompare.rhs.Trim().Equals("false", StringComparison.OrdinalIgnoreCase);
                    }
                    else if (String.Equals(boolCompare.op, "!="))
                    {
                        flag = boolCompare.rhs.Trim().Equals("false", StringComparison.OrdinalIgnoreCase);
                    }
                }
                item = ScalarValue.NewBooleanValue(flag);
                item2 = ScalarValue.NewBooleanValue(!flag);
            }
            else if (String.Equals(matchValue, "INT") || String.Equals(matchValue, "DINT") || String.Equals(matchValue, "SINT") || String.Equals(matchValue, "USINT") || String.Equals(matchValue, "UINT") || String.Equals(matchValue, "UDINT") || String.Equals(matchValue, "LINT") || String.Equals(matchValue, "ULINT") || String.Equals(matchValue, "INT8") || String.Equals(matchValue, "UINT8") || String.Equals(matchValue, "INT16") || String.Equals(matchValue, "UINT16") || String.Equals(matchValue, "INT32") || String.Equals(matchValue, "UINT32") || String.Equals(matchValue, "INT64") || String.Equals(matchValue, "UINT64") || String.Equals(matchValue, "BYTE") || String.Equals(matchValue, "WORD") || String.Equals(matchValue, "DWORD"))
            {
                // Every listed integer type name, signed or unsigned and of any width, is handled
                // the same way as an Int32 pair.
                Tuple<int, int> tuple = GetIntegerBounds(cond, parseIntOpt, null);
                int item3 = tuple.Item1;
                int item4 = tuple.Item2;
                item = ScalarValue.NewIntegerValue(item3);
                item2 = ScalarValue.NewIntegerValue(item4);
            }
            else if (String.Equals(matchValue, "REAL") || String.Equals(matchValue, "FLOAT32") || String.Equals(matchValue, "LREAL") || String.Equals(matchValue, "FLOAT64"))
            {
                Tuple<double, double> tuple2 = GetRealBounds(cond, parseFloatOpt, null);
                double item5 = tuple2.Item1;
                double item6 = tuple2.Item2;
                // LREAL and FLOAT64 keep double precision. REAL and FLOAT32 are narrowed to float,
                // which can round values that have no exact float form.
                if (String.Equals(matchValue, "LREAL") || String.Equals(matchValue, "FLOAT64"))
                {
                    item = ScalarValue.NewLRealValue(item5);
                    item2 = ScalarValue.NewLRealValue(item6);
                }
                else
                {
                    item = ScalarValue.NewRealValue((float)item5);
                    item2 = ScalarValue.NewRealValue((float)item6);
                }
            }
            else if (String.Equals(matchValue, "STRING"))
            {
                if (!(cond is AstInputCondition.InputCompare))
                {
                    // A STRING condition that is neither a set nor a comparison gives (1, 0).
                    if (!(cond is AstInputCondition.InputSet))
                    {
                        item = ScalarValue.NewIntegerValue(1);
                        item2 = ScalarValue.NewIntegerValue(0);
                    }
                    else
                    {
                        FSharpOption<String> fSharpOption = ListModule.TryHead(((AstInputCondition.InputSet)cond).items);
                        FSharpOption<int> fSharpOption2 = null;
                        if (fSharpOption != null)
                        {
                            String value = fSharpOption.Value;
                            fSharpOption2 = FSharpOption<int>.Some(GetStringId(stringIds, value));
                        }
                        FSharpOption<int> fSharpOption4;
                        // For a set, the first value is the string id of the head item, and the
                        // failing value is 0. An empty list gives 1 as the first value.
                        int num = (((fSharpOption4 = fSharpOption2) != null) ? fSharpOption4.Value : 1);
                        int item7 = num;
                        item = ScalarValue.NewIntegerValue(item7);
                        item2 = ScalarValue.NewIntegerValue(0);
                    }
                }
                else if (String.Equals(((AstInputCondition.InputCompare)cond).op, "=="))
                {
                    String rhs = ((AstInputCondition.InputCompare)cond).rhs;
                    // For "==", the first value is the literal's id, where a literal not in the
                    // table maps to 0, and the failing value is 0.
                    int item8 = GetStringId(stringIds, rhs);
                    item = ScalarValue.NewIntegerValue(item8);
                    item2 = ScalarValue.NewIntegerValue(0);
                }
                else if (String.Equals(((AstInputCondition.InputCompare)cond).op, "!="))
                {
                    String rhs2 = ((AstInputCondition.InputCompare)cond).rhs;
                    int num2 = GetStringId(stringIds, rhs2);
                    int num3 = num2;
                    // For "!=", the failing value is the literal's id. The first value is 1, or 2
                    // when that id is itself 1, so the two values always differ.
                    item = ScalarValue.NewIntegerValue((num3 != 1) ? 1 : 2);
                    item2 = ScalarValue.NewIntegerValue(num2);
                }
                else
                {
                    item = ScalarValue.NewIntegerValue(1);
                    item2 = ScalarValue.NewIntegerValue(0);
                }
            }
            else
            {
                item = ScalarValue.NewBooleanValue(true);
                item2 = ScalarValue.NewBooleanValue(false);
            }
            // The "nc" and "fall" matches are ordinal and case-sensitive. Any other contact value,
            // or none at all, keeps the (meets, fails) order.
            if (contactOpt != null && (String.Equals(contactOpt.Value, "nc") || String.Equals(contactOpt.Value, "fall")))
            {
                return new Tuple<ScalarValue, ScalarValue>(item2, item);
            }
            return new Tuple<ScalarValue, ScalarValue>(item, item2);
        }

        /// <summary>
        /// Converts v to the declared type in matchValue, which must hold a spec. Tags used here
        /// are 0 for boolean, 1 for integer, 2 for REAL, 3 for LREAL and 4 for string. A type or
        /// tag pairing that is not listed returns None, written as null.
        /// </summary>
        internal static FSharpOption<ScalarValue> CoerceScalarToDataType(PlcProgram.CanonicalStVerificationProgram canonProg, ScalarValue v, FSharpOption<TypedPlcIr.PlcVarSpec> matchValue, Unit unitVar) {
            TypedPlcIr.PlcVarSpec value = matchValue.Value;
            String text = value.DataType.Trim().ToUpperInvariant();
            if (String.Equals(text, "BOOL"))
            {
                // BOOL accepts only a boolean value. Any other tag falls through to the final
                // null.
                if (v.Tag == 0)
                {
                    bool item = ((ScalarValue.BooleanValue)(object)v).Item;
                    return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(item));
                }
            }
            else
            {
                // INT and DINT both accept only integer values and keep them as Int32.
                if (String.Equals(text, "INT"))
                {
                    if (v.Tag == 1)
                    {
                        int item2 = ((ScalarValue.IntegerValue)(object)v).Item;
                        return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(item2));
                    }
                    return null;
                }
                if (String.Equals(text, "DINT"))
                {
                    if (v.Tag == 1)
                    {
                        int item2 = ((ScalarValue.IntegerValue)(object)v).Item;
                        return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(item2));
                    }
                    return null;
                }
                // REAL accepts an integer, REAL or LREAL value and narrows it to float. Precision
                // can be lost for large integers or LREAL values.
                if (String.Equals(text, "REAL"))
                {
                    switch (v.Tag)
                    {
                        case 1:
                            {
                                int item2 = ((ScalarValue.IntegerValue)(object)v).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)item2));
                            }
                        case 3:
                            {
                                double item3 = ((ScalarValue.LRealValue)(object)v).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)item3));
                            }
                        case 2:
                            {
                                float item4 = ((ScalarValue.RealValue)(object)v).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue(item4));
                            }
                        default:
                            return null;
                    }
                }
                // LREAL accepts an integer, REAL or LREAL value and widens it to double without
                // loss.
                if (String.Equals(text, "LREAL"))
                {
                    switch (v.Tag)
                    {
                        case 1:
                            {
                                int item2 = ((ScalarValue.IntegerValue)(object)v).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue((double)item2));
                            }
                        case 2:
                            {
                                float item4 = ((ScalarValue.RealValue)(object)v).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue((double)item4));
                            }
                        case 3:
                            {
                                double item3 = ((ScalarValue.LRealValue)(object)v).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue(item3));
                            }
                        default:
                            return null;
                    }
                }
                // A STRING value is replaced by its id from the program's string table. A literal
                // not in the table maps to 0, the same as in GetStringId.
                if (String.Equals(text, "STRING") && v.Tag == 4)
                {
                    String item5 = ((ScalarValue.StringValue)(object)v).Item;
                    FSharpOption<int> fSharpOption = MapModule.TryFind(item5, canonProg.Bundle.IoPlan.StringTable.LiteralToId);
                    if (fSharpOption != null)
                    {
                        int value2 = fSharpOption.Value;
                        return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(value2));
                    }
                    return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(0));
                }
            }
            return null;
        }

        /// <summary>
        /// Appends (symbol, value) to acc for a declared input, and can then add a true validity
        /// flag for it. seenSyms is shared across calls, so each symbol is recorded at most once
        /// and the first value wins.
        /// </summary>
        internal static void CollectInputValues(PlcProgram.CanonicalStVerificationProgram canonProg, FSharpMap<String, TypedPlcIr.PlcVarSpec> declByName, FSharpSet<String> inputVarSet, List<Tuple<String, ScalarValue>> acc, HashSet<String> seenSyms, String sym, FSharpOption<String> validSymOpt, ScalarValue rawVal) {
            // Add marks the symbol as seen before coercion. If coercion fails for the first
            // occurrence, every later value for the same symbol is still ignored.
            if (!inputVarSet.Contains(sym) || !seenSyms.Add(sym))
            {
                return;
            }
            // A value that cannot be converted to the declared type is dropped, and in that case
            // no validity flag is added.
            FSharpOption<ScalarValue> fSharpOption = CoerceScalarToDataType(canonProg, rawVal, MapModule.TryFind(sym, declByName), null);
            if (fSharpOption == null)
            {
                return;
            }
            ScalarValue value = fSharpOption.Value;
            acc.Add(new Tuple<String, ScalarValue>(sym, value));
            FSharpOption<string> fSharpOption2;
            if ((fSharpOption2 = validSymOpt) == null)
            {
                // Without an explicit validity symbol, one is derived by stripping an "IO_I_"
                // prefix, or otherwise an "INPUT_" prefix, and prepending "IO_V_". For example,
                // "IO_I_Start", "INPUT_Start" and "Start" all map to "IO_V_Start".
                string text = (sym.StartsWith("IO_I_", StringComparison.Ordinal) ? sym.Substring(5) : (sym.StartsWith("INPUT_", StringComparison.Ordinal) ? sym.Substring(6) : sym));
                string text2 = text;
                // A bare "IO_I_" or "INPUT_" leaves nothing after the prefix, so no validity
                // symbol is used.
                fSharpOption2 = ((!String.IsNullOrEmpty(text2)) ? FSharpOption<String>.Some("IO_V_" + text2) : null);
            }
            FSharpOption<String> fSharpOption3 = fSharpOption2;
            if (fSharpOption3 != null)
            {
                String value2 = fSharpOption3.Value;
                // The validity flag is added only when it is itself an input and has not already
                // been recorded. An explicit value for it that came earlier therefore takes
                // precedence.
                if (inputVarSet.Contains(value2) && seenSyms.Add(value2))
                {
                    acc.Add(new Tuple<string, ScalarValue>(value2, ScalarValue.NewBooleanValue(true)));
                }
            }
        }

        /// <summary>
        /// Walks the F# list cell by cell until reaching the empty list, whose TailOrNull is null.
        /// Returns true at the first element equal to target under ordinal comparison, and false
        /// for an empty list. The result depends only on target and the list.
        /// </summary>
        internal static bool ContainsStringInList<TState>(String target, TState state, FSharpList<String> xs1) {
            while (xs1.TailOrNull != null)
            {
                FSharpList<String> tailOrNull = xs1;
                FSharpList<String> tailOrNull2 = tailOrNull.TailOrNull;
                String headOrDefault = tailOrNull.HeadOrDefault;
                if (String.Equals(target, headOrDefault))
                {
                    return true;
                }
                xs1 = tailOrNull2;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal walk and first-match test as ContainsStringInList, and returns
        /// false for an empty list or when nothing matches.
        /// </summary>
        internal static bool HasStringInList<TState>(String target, TState state, FSharpList<String> xs1) {
            while (xs1.TailOrNull != null)
            {
                FSharpList<String> tailOrNull = xs1;
                FSharpList<String> tailOrNull2 = tailOrNull.TailOrNull;
                String headOrDefault = tailOrNull.HeadOrDefault;
                if (String.Equals(target, headOrDefault))
                {
                    return true;
                }
                xs1 = tailOrNull2;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal walk as the other two list checks, stopping with true at the
        /// first element equal to target.
        /// </summary>
        internal static bool IncludesStringInList<TState>(String target, TState state, FSharpList<String> xs1) {
            while (xs1.TailOrNull != null)
            {
                FSharpList<String> tailOrNull = xs1;
                FSharpList<String> tailOrNull2 = tailOrNull.TailOrNull;
                String headOrDefault = tailOrNull.HeadOrDefault;
                if (String.Equals(target, headOrDefault))
                {
                    return true;
                }
                xs1 = tailOrNull2;
            }
            return false;
        }
    }
}
