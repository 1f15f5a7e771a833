/*
 * Gives ordering, hashing and equality to ExpressionOrigin and to the four-case IoAddressOwner
 * union, and adds helpers for numeric literal text and for lookups tied to a document. Each
 * comparer checks fields in a fixed order and returns the first nonzero result. Each hash folds
 * fields one at a time into an accumulator using shifts and a fixed constant. The union helpers
 * branch on the Tag of the first operand and cast the second operand to the same case.
 * compareNumericLiterals orders decimal strings without parsing them, relying on cyu to split sign
 * and digits, and tryCallProjectionOrigins reads a context that a weak table attaches to an
 * SdfDocument.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Orders two ExpressionOrigin values using the default generic comparer, and n is the result
    /// of an earlier comparison step. The fields checked here are CallOrdinal, then Kind, Path and
    /// ScopePath, and any remaining tie goes to cyb.
    /// </summary>
    internal static int cyc(CoreEngine.ExpressionOrigin @this, CoreEngine.ExpressionOrigin obj, int n, Unit unitVar)
    {
        // Only a positive n ends the comparison here. A zero or negative n falls through to the
        // field checks below.
        if (n > 0)
        {
            return n;
        }
        // CallOrdinal is an option, so an empty ordinal compares against a present one by the
        // generic comparer's option rules and not as a number.
        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.CallOrdinal, obj.CallOrdinal);
        if (result != 0)
        {
            return result;
        }
        // String fields use ordinal comparison, so ordering follows character codes and ignores
        // culture. For example, "Z" sorts before "a".
        result = string.CompareOrdinal(@this.Kind, obj.Kind);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(@this.Path, obj.Path);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(@this.ScopePath, obj.ScopePath);
        if (result != 0)
        {
            return result;
        }
        return cyb(@this, obj, null);
    }
    /// <summary>
    /// Same field order as cyc, except that the caller's IComparer is used for CallOrdinal and a
    /// tie is handed to cyd rather than cyb.
    /// </summary>
    internal static int cye(IComparer comp, CoreEngine.ExpressionOrigin @this, CoreEngine.ExpressionOrigin objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.CallOrdinal, objTemp.CallOrdinal);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(@this.Kind, objTemp.Kind);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(@this.Path, objTemp.Path);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(@this.ScopePath, objTemp.ScopePath);
        if (result != 0)
        {
            return result;
        }
        return cyd(comp, @this, objTemp, null);
    }
    /// <summary>
    /// Hashes an ExpressionOrigin by folding twelve fields into num, from Tokens through
    /// SystemIndex. Each step adds the field hash to num shifted left by 6 and right by 2, then
    /// adds a fixed constant. Changing the field order changes every hash value.
    /// </summary>
    internal static int cyf(IEqualityComparer comp, CoreEngine.ExpressionOrigin @this, Unit unitVar)
    {
        int num = 0;
        // Trace of one step with num = 4 and a field hash of 5: 256 + 1 + 5 = 262, and the
        // constant is then added to that.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<CoreEngine.Tok[]>(comp, @this.Tokens) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<CoreEngine.Tok>>(comp, @this.FallbackToken) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<GuardExpressions.ScalarType>>(comp, @this.ExpectedScalarType) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.TargetField) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (@this.BoundNames.GetHashCode(comp) + ((num <<  6) + (num >>  2)));
        // The string fields hash with their own GetHashCode rather than through comp, and a null
        // string counts as 0.
        num = -1640531527 + (((object)@this.ScopePath == null ? 0 : @this.ScopePath.GetHashCode()) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (((object)@this.Path == null ? 0 : @this.Path.GetHashCode()) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (((object)@this.Kind == null ? 0 : @this.Kind.GetHashCode()) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.CallOrdinal) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (@this.WorkOrder + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.FlowIndex) + ((num <<  6) + (num >>  2)));
        num = -1640531527 + (@this.SystemIndex + ((num <<  6) + (num >>  2)));
        return num;
    }
    /// <summary>
    /// Equality through a caller-supplied comparer, covering Kind, Path, ScopePath, BoundNames,
    /// TargetField, ExpectedScalarType, FallbackToken and Tokens. WorkOrder, CallOrdinal, FlowIndex
    /// and SystemIndex are not compared here, although cyf hashes them.
    /// </summary>
    internal static bool cyg(CoreEngine.ExpressionOrigin @this, CoreEngine.ExpressionOrigin obj, IEqualityComparer comp, Unit unitVar) => string.Equals(@this.Kind, obj.Kind) && string.Equals(@this.Path, obj.Path) && string.Equals(@this.ScopePath, obj.ScopePath) && @this.BoundNames.Equals(obj.BoundNames, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.TargetField, obj.TargetField) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<GuardExpressions.ScalarType>>(comp, @this.ExpectedScalarType, obj.ExpectedScalarType) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<CoreEngine.Tok>>(comp, @this.FallbackToken, obj.FallbackToken) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CoreEngine.Tok[]>(comp, @this.Tokens, obj.Tokens);
    /// <summary>
    /// Equality using the ER intrinsics. It compares WorkOrder and CallOrdinal plus every field
    /// that cyg checks, and it does not compare FlowIndex or SystemIndex.
    /// </summary>
    internal static bool cyh(CoreEngine.ExpressionOrigin @this, CoreEngine.ExpressionOrigin obj, Unit unitVar) => (@this.WorkOrder == obj.WorkOrder) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.CallOrdinal, obj.CallOrdinal) && string.Equals(@this.Kind, obj.Kind) && string.Equals(@this.Path, obj.Path) && string.Equals(@this.ScopePath, obj.ScopePath) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.BoundNames, obj.BoundNames) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.TargetField, obj.TargetField) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<GuardExpressions.ScalarType>>(@this.ExpectedScalarType, obj.ExpectedScalarType) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<CoreEngine.Tok>>(@this.FallbackToken, obj.FallbackToken) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<CoreEngine.Tok[]>(@this.Tokens, obj.Tokens);
    /// <summary>
    /// Compares two CallIoAddress cases field by field: item1, then the optional item2, then item3,
    /// then item4. The casts throw if either operand is a different case, so callers such as cyj
    /// must first confirm that both operands carry tag 3.
    /// </summary>
    internal static int cyi(CoreEngine.IoAddressOwner @this, CoreEngine.IoAddressOwner obj, Unit unitVar)
    {
        CoreEngine.IoAddressOwner.CallIoAddress left = (CoreEngine.IoAddressOwner.CallIoAddress)@this;
        CoreEngine.IoAddressOwner.CallIoAddress right = (CoreEngine.IoAddressOwner.CallIoAddress)obj;
        int result = left.item1.CompareTo(right.item1);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, left.item2, right.item2);
        if (result != 0)
        {
            return result;
        }
        result = left.item3.CompareTo(right.item3);
        if (result != 0)
        {
            return result;
        }
        return left.item4.CompareTo(right.item4);
    }
    internal static int cyj(CoreEngine.IoAddressOwner @this, CoreEngine.IoAddressOwner obj, Unit unitVar)
    {
        int result;
        // Only the Tag of @this is inspected. obj is cast to the same case, which assumes both
        // operands already have equal tags. Tag 0, the default branch, is VariableIoAddress.
        switch (@this.Tag)
        {
        case 1:
        {
            CoreEngine.IoAddressOwner.ObserveIoAddress left = (CoreEngine.IoAddressOwner.ObserveIoAddress)@this;
            CoreEngine.IoAddressOwner.ObserveIoAddress right = (CoreEngine.IoAddressOwner.ObserveIoAddress)obj;
            result = left.item1.CompareTo(right.item1);
            return result != 0 ? result : left.item2.CompareTo(right.item2);
        }
        case 2:
        {
            CoreEngine.IoAddressOwner.WorkIoAddress left = (CoreEngine.IoAddressOwner.WorkIoAddress)@this;
            CoreEngine.IoAddressOwner.WorkIoAddress right = (CoreEngine.IoAddressOwner.WorkIoAddress)obj;
            result = left.item1.CompareTo(right.item1);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, left.item2, right.item2);
            return result != 0 ? result : left.item3.CompareTo(right.item3);
        }
        case 3:
            // Tag 3 is the call case, and its four-field comparison is kept in cyi.
            return cyi(@this, obj, null);
        default:
        {
            CoreEngine.IoAddressOwner.VariableIoAddress left = (CoreEngine.IoAddressOwner.VariableIoAddress)@this;
            CoreEngine.IoAddressOwner.VariableIoAddress right = (CoreEngine.IoAddressOwner.VariableIoAddress)obj;
            result = left.item1.CompareTo(right.item1);
            return result != 0 ? result : left.item2.CompareTo(right.item2);
        }
        }
    }
    /// <summary>
    /// Same as cyi, but the caller's IComparer orders the optional item2.
    /// </summary>
    internal static int cyk(IComparer comp, CoreEngine.IoAddressOwner @this, CoreEngine.IoAddressOwner objTemp, Unit unitVar)
    {
        CoreEngine.IoAddressOwner.CallIoAddress left = (CoreEngine.IoAddressOwner.CallIoAddress)@this;
        CoreEngine.IoAddressOwner.CallIoAddress right = (CoreEngine.IoAddressOwner.CallIoAddress)objTemp;
        int result = left.item1.CompareTo(right.item1);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, left.item2, right.item2);
        if (result != 0)
        {
            return result;
        }
        result = left.item3.CompareTo(right.item3);
        if (result != 0)
        {
            return result;
        }
        return left.item4.CompareTo(right.item4);
    }
    internal static int cyl(IComparer comp, CoreEngine.IoAddressOwner @this, CoreEngine.IoAddressOwner objTemp, Unit unitVar)
    {
        int result;
        switch (@this.Tag)
        {
        case 1:
        {
            CoreEngine.IoAddressOwner.ObserveIoAddress left = (CoreEngine.IoAddressOwner.ObserveIoAddress)@this;
            CoreEngine.IoAddressOwner.ObserveIoAddress right = (CoreEngine.IoAddressOwner.ObserveIoAddress)objTemp;
            result = left.item1.CompareTo(right.item1);
            return result != 0 ? result : left.item2.CompareTo(right.item2);
        }
        case 2:
        {
            CoreEngine.IoAddressOwner.WorkIoAddress left = (CoreEngine.IoAddressOwner.WorkIoAddress)@this;
            CoreEngine.IoAddressOwner.WorkIoAddress right = (CoreEngine.IoAddressOwner.WorkIoAddress)objTemp;
            result = left.item1.CompareTo(right.item1);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, left.item2, right.item2);
            return result != 0 ? result : left.item3.CompareTo(right.item3);
        }
        case 3:
            return cyk(comp, @this, objTemp, null);
        default:
        {
            CoreEngine.IoAddressOwner.VariableIoAddress left = (CoreEngine.IoAddressOwner.VariableIoAddress)@this;
            CoreEngine.IoAddressOwner.VariableIoAddress right = (CoreEngine.IoAddressOwner.VariableIoAddress)objTemp;
            result = left.item1.CompareTo(right.item1);
            return result != 0 ? result : left.item2.CompareTo(right.item2);
        }
        }
    }
    /// <summary>
    /// Hashes an IoAddressOwner. num is seeded with the case tag (0 to 3), so two cases with equal
    /// items still hash differently. Items are then folded from last to first using the same step
    /// as cyf.
    /// </summary>
    internal static int cym(IEqualityComparer comp, CoreEngine.IoAddressOwner @this, Unit unitVar)
    {
        int num = 0;
        switch (@this.Tag)
        {
        case 0:
        {
            CoreEngine.IoAddressOwner.VariableIoAddress variableIoAddress = (CoreEngine.IoAddressOwner.VariableIoAddress)@this;
            num = 0;
            // For VariableIoAddress (1, 2): num = 0, then num = constant + 2, then num = constant
            // + 1 + (num << 6) + (num >> 2).
            num = -1640531527 + (variableIoAddress.item2 + ((num <<  6) + (num >>  2)));
            num = -1640531527 + (variableIoAddress.item1 + ((num <<  6) + (num >>  2)));
            break;
        }
        case 1:
        {
            CoreEngine.IoAddressOwner.ObserveIoAddress observeIoAddress = (CoreEngine.IoAddressOwner.ObserveIoAddress)@this;
            num = 1;
            num = -1640531527 + (observeIoAddress.item2 + ((num <<  6) + (num >>  2)));
            num = -1640531527 + (observeIoAddress.item1 + ((num <<  6) + (num >>  2)));
            break;
        }
        case 2:
        {
            CoreEngine.IoAddressOwner.WorkIoAddress workIoAddress = (CoreEngine.IoAddressOwner.WorkIoAddress)@this;
            num = 2;
            num = -1640531527 + (workIoAddress.item3 + ((num <<  6) + (num >>  2)));
            // The optional item2 is hashed through comp. The plain int items are added directly.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, workIoAddress.item2) + ((num <<  6) + (num >>  2)));
            num = -1640531527 + (workIoAddress.item1 + ((num <<  6) + (num >>  2)));
            break;
        }
        default:
        {
            CoreEngine.IoAddressOwner.CallIoAddress callIoAddress = (CoreEngine.IoAddressOwner.CallIoAddress)@this;
            num = 3;
            num = -1640531527 + (callIoAddress.item4 + ((num <<  6) + (num >>  2)));
            num = -1640531527 + (callIoAddress.item3 + ((num <<  6) + (num >>  2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, callIoAddress.item2) + ((num <<  6) + (num >>  2)));
            num = -1640531527 + (callIoAddress.item1 + ((num <<  6) + (num >>  2)));
            break;
        }
        }
        return num;
    }
    /// <summary>
    /// Equality between two IoAddressOwner values, assuming they share a tag. Plain ints are
    /// compared with ==, and the optional item2 of the work and call cases goes through comp.
    /// </summary>
    internal static bool cyn(CoreEngine.IoAddressOwner @this, CoreEngine.IoAddressOwner obj, IEqualityComparer comp, Unit unitVar)
    {
        switch (@this.Tag)
        {
        case 1:
        {
            CoreEngine.IoAddressOwner.ObserveIoAddress left = (CoreEngine.IoAddressOwner.ObserveIoAddress)@this;
            CoreEngine.IoAddressOwner.ObserveIoAddress right = (CoreEngine.IoAddressOwner.ObserveIoAddress)obj;
            return left.item1 == right.item1 && left.item2 == right.item2;
        }
        case 2:
        {
            CoreEngine.IoAddressOwner.WorkIoAddress left = (CoreEngine.IoAddressOwner.WorkIoAddress)@this;
            CoreEngine.IoAddressOwner.WorkIoAddress right = (CoreEngine.IoAddressOwner.WorkIoAddress)obj;
            return left.item1 == right.item1 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, left.item2, right.item2) && left.item3 == right.item3;
        }
        case 3:
        {
            CoreEngine.IoAddressOwner.CallIoAddress left = (CoreEngine.IoAddressOwner.CallIoAddress)@this;
            CoreEngine.IoAddressOwner.CallIoAddress right = (CoreEngine.IoAddressOwner.CallIoAddress)obj;
            return left.item1 == right.item1 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, left.item2, right.item2) && left.item3 == right.item3 && left.item4 == right.item4;
        }
        default:
        {
            CoreEngine.IoAddressOwner.VariableIoAddress left = (CoreEngine.IoAddressOwner.VariableIoAddress)@this;
            CoreEngine.IoAddressOwner.VariableIoAddress right = (CoreEngine.IoAddressOwner.VariableIoAddress)obj;
            return left.item1 == right.item1 && left.item2 == right.item2;
        }
        }
    }
    /// <summary>
    /// Same per-case equality as cyn, but the optional items use the ER equality intrinsic in place
    /// of a supplied comparer.
    /// </summary>
    internal static bool cyo(CoreEngine.IoAddressOwner @this, CoreEngine.IoAddressOwner obj, Unit unitVar)
    {
        switch (@this.Tag)
        {
        case 1:
        {
            CoreEngine.IoAddressOwner.ObserveIoAddress left = (CoreEngine.IoAddressOwner.ObserveIoAddress)@this;
            CoreEngine.IoAddressOwner.ObserveIoAddress right = (CoreEngine.IoAddressOwner.ObserveIoAddress)obj;
            return left.item1 == right.item1 && left.item2 == right.item2;
        }
        case 2:
        {
            CoreEngine.IoAddressOwner.WorkIoAddress left = (CoreEngine.IoAddressOwner.WorkIoAddress)@this;
            CoreEngine.IoAddressOwner.WorkIoAddress right = (CoreEngine.IoAddressOwner.WorkIoAddress)obj;
            return left.item1 == right.item1 && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(left.item2, right.item2) && left.item3 == right.item3;
        }
        case 3:
        {
            CoreEngine.IoAddressOwner.CallIoAddress left = (CoreEngine.IoAddressOwner.CallIoAddress)@this;
            CoreEngine.IoAddressOwner.CallIoAddress right = (CoreEngine.IoAddressOwner.CallIoAddress)obj;
            return left.item1 == right.item1 && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(left.item2, right.item2) && left.item3 == right.item3 && left.item4 == right.item4;
        }
        default:
        {
            CoreEngine.IoAddressOwner.VariableIoAddress left = (CoreEngine.IoAddressOwner.VariableIoAddress)@this;
            CoreEngine.IoAddressOwner.VariableIoAddress right = (CoreEngine.IoAddressOwner.VariableIoAddress)obj;
            return left.item1 == right.item1 && left.item2 == right.item2;
        }
        }
    }
    /// <summary>
    /// The table holds its SdfDocument keys weakly, so a context stays attached only for as long as
    /// its document is alive.
    /// </summary>
    internal static ConditionalWeakTable<SdfDocument, CoreEngine.SdfSourceContext> sdfContextTable => g.cgg.enk;
    /// <summary>
    /// Splits decimal literal text into a sign flag, integer digits with leading zeros removed, and
    /// fraction digits with trailing zeros removed. For example, "-007.50" gives (true, "7", "5").
    /// </summary>
    internal static Tuple<bool, string, string> cyu(string text)
    {
        // The sign is read from the first character only. TrimStart then removes any run of '+'
        // and '-' characters.
        bool negative = text.StartsWith("-", StringComparison.Ordinal);
        string[] parts = text.TrimStart(new char[] { '+', '-' }).Split(new char[] { '.' });
        string integerPart = parts[0].TrimStart(new char[] { '0' });
        // Only text with exactly one '.' keeps a fraction. With no dot, or with more than one, the
        // fraction is empty.
        string fractionPart = ((parts.Length == 2) ? parts[1].TrimEnd(new char[] { '0' }) : "");
        // A value whose digits all trim away is reported as not negative, so "-0.00" gives (false,
        // "", "") and compares equal to "0".
        return new Tuple<bool, string, string>(negative && (!(integerPart == "") || !(fractionPart == "")), integerPart, fractionPart);
    }
    /// <summary>
    /// Orders two decimal literal strings by value without parsing them. The result gives only a
    /// sign, because ordinal string comparison can return any magnitude. For example, "12.5"
    /// against "12.45" has equal integers, so the fractions are padded to "50" and "45" and the
    /// result is positive.
    /// </summary>
    internal static int compareNumericLiterals(string left, string right)
    {
        Tuple<bool, string, string> leftParts = CoreEngine.cyu(left);
        string leftInteger = leftParts.Item2;
        bool leftNegative = leftParts.Item1;
        string leftFraction = leftParts.Item3;
        Tuple<bool, string, string> rightParts = CoreEngine.cyu(right);
        string rightInteger = rightParts.Item2;
        bool rightNegative = rightParts.Item1;
        string rightFraction = rightParts.Item3;
        // When the signs differ, the non-negative operand is the greater one.
        if (leftNegative != rightNegative)
        {
            return (!leftNegative) ? 1 : -1;
        }
        int leftLength = leftInteger.Length;
        int rightLength = rightInteger.Length;
        // Leading zeros have already been removed, so more integer digits means a larger
        // magnitude. For example, "100" is greater than "99" because its length is 3 against 2.
        int lengthOrder = ((leftLength > rightLength) ? 1 : ((leftLength < rightLength) ? -1 : 0));
        int integerOrder;
        if (lengthOrder == 0)
        {
            // When the integer parts have equal length, ordinal order of the digit strings matches
            // numeric order.
            integerOrder = string.CompareOrdinal(leftInteger, rightInteger);
        }
        else
        {
            integerOrder = lengthOrder;
        }
        int result;
        if (integerOrder == 0)
        {
            int leftFractionLength = leftFraction.Length;
            int rightFractionLength = rightFraction.Length;
            // The shorter fraction is right-padded with '0' to the longer width so the two strings
            // line up digit by digit. For example, "5" and "45" become "50" and "45".
            int width = ((leftFractionLength < rightFractionLength) ? rightFractionLength : leftFractionLength);
            result = string.CompareOrdinal(leftFraction.PadRight(width, '0'), rightFraction.PadRight(width, '0'));
        }
        else
        {
            result = integerOrder;
        }
        // Up to this point the magnitudes were compared, so two negative values take the opposite
        // sign. For example, "-3" against "-12" gives -1 on magnitude and returns 1.
        return leftNegative ? (-result) : result;
    }
    /// <summary>
    /// True only when the text parses as a float under invariant culture and the parsed value is
    /// neither infinite nor NaN. Text such as "NaN" parses but returns false.
    /// </summary>
    internal static bool isFiniteFloat32Literal(string value)
    {
        float x;
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.IsFinite(x);
    }
    /// <summary>
    /// Applies CoreEngine.dn.dxf to each pair in the list. Order and count are kept, and an empty
    /// list gives an empty list.
    /// </summary>
    internal static FSharpList<Tuple<string, string>> callReferenceTokenKey(FSharpList<Tuple<string, string>> tokens) => ListModule.Map<Tuple<string, string>, Tuple<string, string>>(CoreEngine.dn.dxf, tokens);
    /// <summary>
    /// Returns None when no context is attached to sdf, and also when the context's map has no
    /// entry for the key (system, flow, work). A flow of None and a flow of Some are different
    /// keys.
    /// </summary>
    internal static FSharpOption<FSharpList<int>> tryCallProjectionOrigins(SdfDocument sdf, string system, FSharpOption<string> flow, string work) => CoreEngine.sdfContextTable.TryGetValue(sdf, out CoreEngine.SdfSourceContext value) ? MapModule.TryFind<Tuple<string, FSharpOption<string>, string>, FSharpList<int>>(new Tuple<string, FSharpOption<string>, string>(system, flow, work), value.CallProjectionOrigins) : null;
}
