/*
 * Defines the plan records the Ds2V2 emitter builds before it writes output. A CallPlan describes
 * one device and API call with optional addresses, a contact flag, an optional sensing time, raw
 * keys and a comment. A WorkPlan groups CallPlans under a work name, with optional when and while
 * expressions and an optional duration. A LinkPlan joins a source work to a target work through
 * operator text, and a FlowPlan gathers works, links and string pairs under a flow name. Each
 * record stores its constructor arguments in internal fields, exposes them through getters and
 * prints itself with F#'s %+A formatter. CallPlan and LinkPlan provide F#-style structural
 * equality, hashing and a total ordering, while WorkPlan provides equality and hashing only.
 */
namespace Melronor.PlcReverse.Exporters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public static partial class Ds2V2Emitter
    {
        internal sealed partial class CallPlan : IEquatable<CallPlan>, IStructuralEquatable, IComparable<CallPlan>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// These getters return the backing fields exactly as the constructor stored them and
            /// compute nothing. [DebuggerNonUserCode] makes the debugger step over them.
            /// </summary>
            internal bool ContactNc
            {
                [DebuggerNonUserCode]
                get
                {
                    return ContactNcFlag;
                }
            }

            internal FSharpOption<int> SensingMs
            {
                [DebuggerNonUserCode]
                get
                {
                    return SensingMsValue;
                }
            }

            internal FSharpList<string> RawKeys
            {
                [DebuggerNonUserCode]
                get
                {
                    return RawKeyList;
                }
            }

            internal FSharpOption<string> Comment
            {
                [DebuggerNonUserCode]
                get
                {
                    return CommentText;
                }
            }

            /// <summary>
            /// DynamicDependency keeps this type's public and non-public fields and properties when
            /// the app is trimmed. The reflection-based %+A formatting in ToString reads those
            /// members.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CallPlan))]
            internal CallPlan(string devName, string apiName, FSharpOption<string> outAddr, FSharpOption<string> inAddr, bool contactNc, FSharpOption<int> sensingMs, FSharpList<string> rawKeys, FSharpOption<string> comment)
            {
                // Arguments are stored without validation, so null names and null lists are kept
                // as given. Any FSharpOption argument that is None arrives as a null reference,
                // because that is how F# represents None.
                this.DevName2 = devName;
                this.ApiName2 = apiName;
                this.OutAddr2 = outAddr;
                this.InAddr2 = inAddr;
                this.ContactNcFlag = contactNc;
                this.SensingMsValue = sensingMs;
                this.RawKeyList = rawKeys;
                this.CommentText = comment;
            }

            public override string ToString()
            {
                // "%+A" is F#'s structured printer in its verbose form. It renders every field by
                // reflection, so the output follows whatever the fields hold rather than a
                // hand-written format.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CallPlan, string>>(new PrintfFormat<FSharpFunc<CallPlan, string>, Unit, string, string, CallPlan>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders plans field by field: DevName2 first, then ApiName2, then OutAddr2, and
            /// finally Ds2V2Emitter.CompareCallPlanRest for the remaining fields. The first nonzero
            /// result wins. For example, two plans with equal device names but API names "Adv" and
            /// "Ret" are decided at the ApiName2 step.
            /// </summary>
            public int CompareTo(CallPlan obj)
            {
                // Null handling makes a null argument rank below any instance. The method returns
                // 1 when obj is null, and it returns 0 only when both sides are null.
                if (this != null)
                {
                    if (obj != null)
                    {
                        // CompareOrdinal compares UTF-16 code units without culture rules, so "Z"
                        // sorts before "a" and a null string sorts before any non-null one.
                        int num = string.CompareOrdinal(this.DevName2, obj.DevName2);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(this.ApiName2, obj.ApiName2);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        // The address options are compared through F#'s generic comparer. None
                        // sorts before any Some, and two Some values compare by their inner
                        // strings.
                        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.OutAddr2, obj.OutAddr2);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }
                        // Only when the first three fields tie does the comparison reach this
                        // static helper. The trailing null is passed straight through as the
                        // helper's last argument.
                        return Ds2V2Emitter.CompareCallPlanRest(this, obj, null);
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The cast accepts null, which then yields 1 through the typed overload. An object of
            /// any other type throws InvalidCastException instead of returning a result.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((CallPlan)obj);
            }

            /// <summary>
            /// Follows the same field order as the typed CompareTo, but threads the caller's
            /// comparer into the option comparison and into CompareCallPlanRestWithComparer. The
            /// two name strings are still compared ordinally whatever comp is.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                CallPlan callPlan = (CallPlan)obj;
                if (this != null)
                {
                    if (callPlan != null)
                    {
                        int num = string.CompareOrdinal(this.DevName2, callPlan.DevName2);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(this.ApiName2, callPlan.ApiName2);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.OutAddr2, callPlan.OutAddr2);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }
                        return Ds2V2Emitter.CompareCallPlanRestWithComparer(comp, this, callPlan, null);
                    }
                    return 1;
                }
                if (callPlan != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hashing is delegated entirely to Ds2V2Emitter.ComputeCallPlanHash, which receives
            /// the caller's comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return Ds2V2Emitter.ComputeCallPlanHash(comp, this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // Uses F#'s GenericEqualityComparer, so the default hash follows the same
                // comparer-based path as GetHashCode(IEqualityComparer).
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The comparer-aware equality defers to Ds2V2Emitter.CallPlansEqual once both sides
            /// are known to be non-null.
            /// </summary>
            internal bool Equals(CallPlan obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return Ds2V2Emitter.CallPlansEqual(this, obj, comp, null);
                    }
                    return false;
                }
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // The "as" cast turns both null and objects of other types into false, with no
                // exception.
                CallPlan callPlan = obj as CallPlan;
                if (callPlan != null)
                {
                    return this.Equals(callPlan, comp);
                }
                return false;
            }

            /// <summary>
            /// Returns true only if all eight fields match. The cheap string checks run first, and
            /// the first mismatch returns false. Option, list and comment fields use F#'s ER
            /// equality.
            /// </summary>
            public bool Equals(CallPlan obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // string.Equals is ordinal and case-sensitive, so "Cyl1" and "cyl1" make
                        // two plans unequal.
                        if (string.Equals(this.DevName2, obj.DevName2))
                        {
                            if (string.Equals(this.ApiName2, obj.ApiName2))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.OutAddr2, obj.OutAddr2))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.InAddr2, obj.InAddr2))
                                    {
                                        if (this.ContactNcFlag == obj.ContactNcFlag)
                                        {
                                            // None equals only None. Some 100 equals Some 100, but
                                            // Some 100 never equals None.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this.SensingMsValue, obj.SensingMsValue))
                                            {
                                                // The raw key lists are compared element by element
                                                // in order, so ["a"; "b"] and ["b"; "a"] are
                                                // unequal.
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.RawKeyList, obj.RawKeyList))
                                                {
                                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.CommentText, obj.CommentText);
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                // Reached only when this is null, in which case equality holds only against
                // another null.
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                CallPlan callPlan = obj as CallPlan;
                if (callPlan != null)
                {
                    return this.Equals(callPlan);
                }
                return false;
            }
        }

        /// <summary>
        /// CompilationMapping(RecordType) marks the class as an F# record, so F# reflection and the
        /// %+A printer treat its fields as record fields.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class WorkPlan : IEquatable<WorkPlan>, IStructuralEquatable
        {
            /// <summary>
            /// DebuggerBrowsable(Never) hides the raw fields in debugger views, so only the getters
            /// appear.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string WorkName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string RawIdValue;

            /// <summary>
            /// The when and while expressions are optional strings, and None is held as null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> WhenExpr;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> WhileExpr;

            /// <summary>
            /// The duration is an optional integer in milliseconds, as the getter name states. No
            /// unit conversion takes place in this type.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<int> DurationMsValue;

            /// <summary>
            /// A mutable List&lt;CallPlan&gt; that is shared, not copied, with whoever passed it to
            /// the constructor.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal List<CallPlan> CallList;

            internal string Name
            {
                [DebuggerNonUserCode]
                get
                {
                    return WorkName;
                }
            }

            internal string RawId
            {
                [DebuggerNonUserCode]
                get
                {
                    return RawIdValue;
                }
            }

            internal FSharpOption<string> WhenExprOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return WhenExpr;
                }
            }

            internal FSharpOption<string> WhileExprOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return WhileExpr;
                }
            }

            internal FSharpOption<int> DurationMs
            {
                [DebuggerNonUserCode]
                get
                {
                    return DurationMsValue;
                }
            }

            /// <summary>
            /// Returns the stored list itself. Adding or removing calls through it changes this
            /// plan in place, along with its hash and equality, for every holder of the plan.
            /// </summary>
            internal List<CallPlan> Calls
            {
                [DebuggerNonUserCode]
                get
                {
                    return CallList;
                }
            }

            /// <summary>
            /// Stores the six arguments unchecked, and the calls list reference is kept as given.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkPlan))]
            internal WorkPlan(string name, string rawId, FSharpOption<string> whenExprOpt, FSharpOption<string> whileExprOpt, FSharpOption<int> durationMs, List<CallPlan> calls)
            {
                this.WorkName = name;
                this.RawIdValue = rawId;
                this.WhenExpr = whenExprOpt;
                this.WhileExpr = whileExprOpt;
                this.DurationMsValue = durationMs;
                this.CallList = calls;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkPlan, string>>(new PrintfFormat<FSharpFunc<WorkPlan, string>, Unit, string, string, WorkPlan>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds the six field hashes into one value in reverse declaration order: CallList,
            /// DurationMsValue, WhileExpr, WhenExpr, RawIdValue, then WorkName. Each step adds the
            /// field hash and the shifted running value to a fixed constant. A null reference
            /// contributes 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    // Worked step: num starts at 0, so (0 << 6) + (0 >> 2) is 0, and num becomes
                    // -1640531527 plus the list hash. The next field then mixes in num << 6 and
                    // the sign-preserving num >> 2 of that result. The additions wrap on overflow
                    // under C#'s default unchecked arithmetic.
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<List<CallPlan>>(comp, this.CallList) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.DurationMsValue) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.WhileExpr) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.WhenExpr) + ((num << 6) + (num >> 2)));
                    int num2 = -1640531527;
                    string text = this.RawIdValue;
                    int num3;
                    // A null RawIdValue contributes 0 instead of throwing, and WorkName below is
                    // handled the same way.
                    if (text == null)
                    {
                        num3 = 0;
                    }
                    else
                    {
                        // String hashes come from string.GetHashCode. On .NET Core and later these
                        // differ from process to process, so the combined value is not stable
                        // across runs.
                        num3 = ((object) text).GetHashCode();
                    }
                    num = num2 + (num3 + ((num << 6) + (num >> 2)));
                    int num4 = -1640531527;
                    text = this.WorkName;
                    int num5;
                    if (text == null)
                    {
                        num5 = 0;
                    }
                    else
                    {
                        num5 = ((object) text).GetHashCode();
                    }
                    num = num4 + (num5 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Checks fields in declaration order. Both strings are compared ordinally whatever
            /// comp is, and only the options and the calls list go through comp.
            /// </summary>
            internal bool Equals(WorkPlan obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.WorkName, obj.WorkName))
                        {
                            if (string.Equals(this.RawIdValue, obj.RawIdValue))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.WhenExpr, obj.WhenExpr))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.WhileExpr, obj.WhileExpr))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.DurationMsValue, obj.DurationMsValue))
                                        {
                                            // The calls list is the last check and runs only when
                                            // every earlier field matched.
                                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<List<CallPlan>>(comp, this.CallList, obj.CallList);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                WorkPlan workPlan = obj as WorkPlan;
                if (workPlan != null)
                {
                    return this.Equals(workPlan, comp);
                }
                return false;
            }

            /// <summary>
            /// Follows the same order as the comparer-aware overload, but uses F#'s ER equality for
            /// the options and the list.
            /// </summary>
            public bool Equals(WorkPlan obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.WorkName, obj.WorkName))
                        {
                            if (string.Equals(this.RawIdValue, obj.RawIdValue))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.WhenExpr, obj.WhenExpr))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.WhileExpr, obj.WhileExpr))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this.DurationMsValue, obj.DurationMsValue))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<List<CallPlan>>(this.CallList, obj.CallList);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                WorkPlan workPlan = obj as WorkPlan;
                if (workPlan != null)
                {
                    return this.Equals(workPlan);
                }
                return false;
            }
        }

        /// <summary>
        /// A record ordered by source work, then operator text, then target work. Every field is a
        /// string, so equality, hashing and ordering all depend on ordinal text alone.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class LinkPlan : IEquatable<LinkPlan>, IStructuralEquatable, IComparable<LinkPlan>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string SrcWorkName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string OpTextValue;

            /// <summary>
            /// The target work name is stored as plain text and is not resolved to a WorkPlan here.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string TgtWorkName;

            internal string SrcWork
            {
                [DebuggerNonUserCode]
                get
                {
                    return SrcWorkName;
                }
            }

            internal string OpText
            {
                [DebuggerNonUserCode]
                get
                {
                    return OpTextValue;
                }
            }

            internal string TgtWork
            {
                [DebuggerNonUserCode]
                get
                {
                    return TgtWorkName;
                }
            }

            /// <summary>
            /// Stores the three strings as given, and null values are accepted.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LinkPlan))]
            internal LinkPlan(string srcWork, string opText, string tgtWork)
            {
                this.SrcWorkName = srcWork;
                this.OpTextValue = opText;
                this.TgtWorkName = tgtWork;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LinkPlan, string>>(new PrintfFormat<FSharpFunc<LinkPlan, string>, Unit, string, string, LinkPlan>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Lexicographic ordinal ordering by source, then operator, then target. For example,
            /// ("A", "-&gt;", "B") against ("A", "-&gt;", "C") ties on the first two fields, and
            /// CompareOrdinal("B", "C") is negative, so the first link sorts first.
            /// </summary>
            public int CompareTo(LinkPlan obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = string.CompareOrdinal(this.SrcWorkName, obj.SrcWorkName);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(this.OpTextValue, obj.OpTextValue);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        // The last field's ordinal result is returned directly, so 0 here means
                        // all three strings match.
                        return string.CompareOrdinal(this.TgtWorkName, obj.TgtWorkName);
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            public int CompareTo(object obj)
            {
                return this.CompareTo((LinkPlan)obj);
            }

            /// <summary>
            /// The comparer is ignored because each field is a string compared ordinally. The
            /// result therefore always matches the typed CompareTo.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                LinkPlan linkPlan = (LinkPlan)obj;
                if (this != null)
                {
                    if (linkPlan != null)
                    {
                        int num = string.CompareOrdinal(this.SrcWorkName, linkPlan.SrcWorkName);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(this.OpTextValue, linkPlan.OpTextValue);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        return string.CompareOrdinal(this.TgtWorkName, linkPlan.TgtWorkName);
                    }
                    return 1;
                }
                if (linkPlan != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Combines the fields in reverse order (TgtWorkName, OpTextValue, then SrcWorkName)
            /// with the same add-and-shift step as WorkPlan. Null strings count as 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num2 = -1640531527;
                    string text = this.TgtWorkName;
                    int num3;
                    if (text == null)
                    {
                        num3 = 0;
                    }
                    else
                    {
                        num3 = ((object) text).GetHashCode();
                    }
                    num = num2 + (num3 + ((num << 6) + (num >> 2)));
                    int num4 = -1640531527;
                    text = this.OpTextValue;
                    int num5;
                    if (text == null)
                    {
                        num5 = 0;
                    }
                    else
                    {
                        num5 = ((object) text).GetHashCode();
                    }
                    num = num4 + (num5 + ((num << 6) + (num >> 2)));
                    int num6 = -1640531527;
                    text = this.SrcWorkName;
                    int num7;
                    if (text == null)
                    {
                        num7 = 0;
                    }
                    else
                    {
                        num7 = ((object) text).GetHashCode();
                    }
                    num = num6 + (num7 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// comp goes unused here because all three fields are strings compared with ordinal
            /// string.Equals. Two null fields count as equal.
            /// </summary>
            internal bool Equals(LinkPlan obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.SrcWorkName, obj.SrcWorkName))
                        {
                            if (string.Equals(this.OpTextValue, obj.OpTextValue))
                            {
                                return string.Equals(this.TgtWorkName, obj.TgtWorkName);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                LinkPlan linkPlan = obj as LinkPlan;
                if (linkPlan != null)
                {
                    return this.Equals(linkPlan, comp);
                }
                return false;
            }

            /// <summary>
            /// Matches the comparer-aware overload field for field, so both equality paths always
            /// agree.
            /// </summary>
            public bool Equals(LinkPlan obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.SrcWorkName, obj.SrcWorkName))
                        {
                            if (string.Equals(this.OpTextValue, obj.OpTextValue))
                            {
                                return string.Equals(this.TgtWorkName, obj.TgtWorkName);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                LinkPlan linkPlan = obj as LinkPlan;
                if (linkPlan != null)
                {
                    return this.Equals(linkPlan);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed partial class FlowPlan : IEquatable<FlowPlan>, IStructuralEquatable
        {
            /// <summary>
            /// The flow's name, returned as is by the Name getter.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string FlowName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal List<WorkPlan> WorkPlanList;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal List<LinkPlan> LinkPlanList;

            /// <summary>
            /// A list of string pairs stored as Tuple&lt;string, string&gt;.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal List<Tuple<string, string>> EndpointPairs;

            internal string Name
            {
                [DebuggerNonUserCode]
                get
                {
                    return FlowName;
                }
            }

            /// <summary>
            /// Returns the stored work list without copying it, so changes made through this getter
            /// alter the flow itself.
            /// </summary>
            internal List<WorkPlan> Works
            {
                [DebuggerNonUserCode]
                get
                {
                    return WorkPlanList;
                }
            }

            internal List<LinkPlan> Links
            {
                [DebuggerNonUserCode]
                get
                {
                    return LinkPlanList;
                }
            }
        }
    }
}
