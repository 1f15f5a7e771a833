/*
 * Holds the record types behind the Ds2V2 exporter: the result returned to callers, a record of
 * two optional coil conditions and a duration, and internal per-device and per-call plans. Each
 * record takes all its values through one constructor and exposes them through getter-only
 * properties. Equality and hashing go field by field in a fixed order, and the coil record also
 * orders that way. A mismatch on an early field ends the check, so the order decides which fields
 * are read. The result, coil and device records render themselves with F# structured printing.
 */
namespace Melronor.PlcReverse.Exporters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using RevIr = Melronor.PlcReverse.Ir;
    using Melronor.Core;
    using Melronor.PlcReverse.Ir;

    public static partial class Ds2V2Emitter
    {
        public sealed partial class Ds2V2EmitResult : IEquatable<Ds2V2EmitResult>, IStructuralEquatable
        {
            /// <summary>
            /// The CompilationMapping index is this property's position among the record's fields,
            /// which F# reflection and %+A printing use to order them, so a new field needs an
            /// index of its own.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string ControllerName
            {
                get
                {
                    return this.controllerName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public int DeviceCount
            {
                get
                {
                    return this.deviceCount;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public int FlowCount
            {
                get
                {
                    return this.flowCount;
                }
            }

            /// <summary>
            /// WorkCount reads the coilCount field, which the constructor fills from its workCount
            /// argument, so a search for the property name will not find where the field is set.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public int WorkCount
            {
                get
                {
                    return this.coilCount;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public int CallCount
            {
                get
                {
                    return this.callCount;
                }
            }

            /// <summary>
            /// ObserveCount reads the arrowCount field, which is set from the constructor's
            /// observeCount argument.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public int ObserveCount
            {
                get
                {
                    return this.arrowCount;
                }
            }

            /// <summary>
            /// An F# list, so its contents cannot change after construction. Adding an item builds
            /// a new list and leaves this result as it was.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public FSharpList<Diagnostic> Diagnostics
            {
                get
                {
                    return this.diagnostics;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public FSharpList<string> Errors
            {
                get
                {
                    return this.errors;
                }
            }

            /// <summary>
            /// Warnings reads the unresolvedNames field, which the constructor fills from its
            /// warnings argument.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public FSharpList<string> Warnings
            {
                get
                {
                    return this.unresolvedNames;
                }
            }

            /// <summary>
            /// F# represents None as null, so C# callers should test with
            /// FSharpOption&lt;SdfDocument&gt;.get_IsSome before reading Value, which fails on
            /// None.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public FSharpOption<SdfDocument> ParsedSdfOpt
            {
                get
                {
                    return this.parsedSdfOpt;
                }
            }

            /// <summary>
            /// Returns the same Dictionary instance that was passed to the constructor, not a copy,
            /// so an entry added through any reference is seen by every holder of this result.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public Dictionary<string, string> RemappedCallPathByKey
            {
                get
                {
                    return this.nameMap;
                }
            }

            /// <summary>
            /// DynamicDependency tells the .NET trimmer to keep every public and non-public field
            /// and property of this type whenever the constructor is kept. Reflection-based
            /// printing then still finds them in trimmed builds. The arguments are positional, and
            /// several are stored under different field names.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Ds2V2EmitResult))]
            public Ds2V2EmitResult(string ds2Text, string projectName, string controllerName, int deviceCount, int flowCount, int workCount, int callCount, int observeCount, FSharpList<Diagnostic> diagnostics, FSharpList<string> errors, FSharpList<string> warnings, FSharpOption<SdfDocument> parsedSdfOpt, Dictionary<string, string> remappedCallPathByKey)
            {
                // Each argument is stored as given: nothing is validated or copied, so null
                // strings and the caller's own collections end up in the record unchanged.
                this.ds2Text = ds2Text;
                this.projectName = projectName;
                this.controllerName = controllerName;
                this.deviceCount = deviceCount;
                this.flowCount = flowCount;
                // workCount goes into coilCount and observeCount into arrowCount, the fields read
                // back by WorkCount and ObserveCount.
                this.coilCount = workCount;
                this.callCount = callCount;
                this.arrowCount = observeCount;
                this.diagnostics = diagnostics;
                this.errors = errors;
                // warnings is stored as unresolvedNames and remappedCallPathByKey as nameMap, the
                // fields behind Warnings and RemappedCallPathByKey.
                this.unresolvedNames = warnings;
                this.parsedSdfOpt = parsedSdfOpt;
                this.nameMap = remappedCallPathByKey;
            }
            public override string ToString()
            {
                // %+A lays out the record's mapped fields with their names through F# printf. The
                // result is a debug rendering, not the emitted DS2 text held in ds2Text.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Ds2V2EmitResult, string>>(new PrintfFormat<FSharpFunc<Ds2V2EmitResult, string>, Unit, string, string, Ds2V2EmitResult>("%+A")).Invoke(this);
            }

            /// <summary>
            /// The whole hash comes from ComputeEmitResultHash with the given comparer.
            /// GetHashCode() below passes F#'s generic equality comparer, so both routes give the
            /// same value when that comparer is used.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                    return ComputeEmitResultHash(comp, this, null);
                return 0;
            }
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// string.Equals here is ordinal and null-tolerant, so two null names count as equal.
            /// The method checks ds2Text, projectName and controllerName, then deviceCount and
            /// flowCount, and returns false at the first mismatch. Only when all five match does
            /// EqualsEmitResultWithComparer decide the result using comp.
            /// </summary>
            public bool Equals(Ds2V2EmitResult obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.ds2Text, obj.ds2Text))
                        {
                            if (string.Equals(this.projectName, obj.projectName))
                            {
                                if (string.Equals(this.controllerName, obj.controllerName))
                                {
                                    if (this.deviceCount == obj.deviceCount)
                                    {
                                        if (this.flowCount == obj.flowCount)
                                            return EqualsEmitResultWithComparer(this, obj, comp, null);
                                        else
                                            return false;
                                    }
                                    else
                                        return false;
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                return obj == null;
            }
            /// <summary>
            /// An argument that is null or not a Ds2V2EmitResult gives false before comp is
            /// consulted.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var other = obj as Ds2V2EmitResult;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// This overload tests only the three strings itself, ordinally. Once they match, it
            /// returns whatever EqualsEmitResult says. It does not test deviceCount and flowCount
            /// inline as the comparer overload does.
            /// </summary>
            public bool Equals(Ds2V2EmitResult obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.ds2Text, obj.ds2Text))
                        {
                            if (string.Equals(this.projectName, obj.projectName))
                            {
                                if (string.Equals(this.controllerName, obj.controllerName))
                                    return EqualsEmitResult(this, obj, null);
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                return obj == null;
            }
            /// <summary>
            /// The as-cast turns null and foreign types into false, so this override never throws
            /// on a wrong argument type.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                var other = obj as Ds2V2EmitResult;
                if (other != null)
                {
                    return Equals(other);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Record of two optional CoilCondition values and an optional int, any of which may be
        /// None. Equality, hashing and ordering all use all three fields, and it is marked
        /// Serializable.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RevIdeaCoilInfo : IEquatable<RevIdeaCoilInfo>, IStructuralEquatable, IComparable<RevIdeaCoilInfo>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Readonly and set only by the constructor. A None option is stored as null.
            /// </summary>
            internal readonly FSharpOption<RevIr.CoilCondition> whenCondOpt;
            internal readonly FSharpOption<RevIr.CoilCondition> whileCondOpt;
            internal readonly FSharpOption<int> durationMsOpt;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public FSharpOption<RevIr.CoilCondition> WhenCondOpt
            {
                get
                {
                    return this.whenCondOpt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public FSharpOption<RevIr.CoilCondition> WhileCondOpt
            {
                get
                {
                    return this.whileCondOpt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public FSharpOption<int> DurationMsOpt
            {
                get
                {
                    return this.durationMsOpt;
                }
            }

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RevIdeaCoilInfo))]
            public RevIdeaCoilInfo(FSharpOption<RevIr.CoilCondition> whenCondOpt, FSharpOption<RevIr.CoilCondition> whileCondOpt, FSharpOption<int> durationMsOpt)
            {
                this.whenCondOpt = whenCondOpt;
                this.whileCondOpt = whileCondOpt;
                this.durationMsOpt = durationMsOpt;
            }
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RevIdeaCoilInfo, string>>(new PrintfFormat<FSharpFunc<RevIdeaCoilInfo, string>, Unit, string, string, RevIdeaCoilInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders lexicographically on whenCondOpt, then whileCondOpt, then durationMsOpt,
            /// returning the first nonzero result. For example, with equal conditions and durations
            /// Some 100 and Some 250, the third comparison is negative, so the first record sorts
            /// earlier. Under F# generic comparison None, being null, sorts before any Some. A null
            /// obj gives 1, so a null record sorts before any real one.
            /// </summary>
            public int CompareTo(RevIdeaCoilInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(LanguagePrimitives.GenericComparer, this.whenCondOpt, obj.whenCondOpt);
                        bool cond;
                        // cond ends up true exactly when num is nonzero. The nested branches only
                        // test num against zero to decide whether this field settles the order.
                        if (num < 0)
                            cond = true;
                        else
                        {
                            if (num > 0)
                                cond = true;
                            else
                                cond = false;
                        }
                        if (cond)
                            return num;
                        // Reached only when the two whenCondOpt values compare equal, so
                        // whileCondOpt breaks the tie.
                        int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(LanguagePrimitives.GenericComparer, this.whileCondOpt, obj.whileCondOpt);
                        bool cond2;
                        if (num2 < 0)
                            cond2 = true;
                        else
                        {
                            if (num2 > 0)
                                cond2 = true;
                            else
                                cond2 = false;
                        }
                        if (cond2)
                            return num2;
                        else
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.durationMsOpt, obj.durationMsOpt);
                    }
                    else
                        return 1;
                }
                if (obj != null)
                    return -1;
                return 0;
            }
            /// <summary>
            /// The explicit cast throws InvalidCastException for an argument of another type. A
            /// null argument casts to null and gives 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((RevIdeaCoilInfo)obj);
            }
            /// <summary>
            /// Same field order and null handling as CompareTo(RevIdeaCoilInfo), but each field
            /// goes through the supplied comparer instead of F#'s generic comparer. The caller's
            /// comparer therefore governs how the nested condition values are ordered.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var obj2 = (RevIdeaCoilInfo)obj;
                if (this != null)
                {
                    if (obj2 != null)
                    {
                        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(comp, this.whenCondOpt, obj2.whenCondOpt);
                        bool cond;
                        if (num < 0)
                            cond = true;
                        else
                        {
                            if (num > 0)
                                cond = true;
                            else
                                cond = false;
                        }
                        if (cond)
                            return num;
                        int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(comp, this.whileCondOpt, obj2.whileCondOpt);
                        bool cond2;
                        if (num2 < 0)
                            cond2 = true;
                        else
                        {
                            if (num2 > 0)
                                cond2 = true;
                            else
                                cond2 = false;
                        }
                        if (cond2)
                            return num2;
                        else
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, this.durationMsOpt, obj2.durationMsOpt);
                    }
                    else
                        return 1;
                }
                if (obj2 != null)
                    return -1;
                return 0;
            }
            /// <summary>
            /// Folds the three field hashes into num, starting from 0, in reverse declaration
            /// order: durationMsOpt, whileCondOpt, then whenCondOpt. Each step sets num to the
            /// constant plus the field hash plus num shifted left 6 and arithmetically right 2,
            /// wrapping on int overflow. With durationMsOpt None its hash is 0, so after the first
            /// step num is exactly -1640531527. The next step mixes that into whileCondOpt's hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    var num = 0;
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.durationMsOpt) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(comp, this.whileCondOpt) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(comp, this.whenCondOpt) + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Compares the fields in declaration order through comp and stops at the first
            /// difference. This matches the comparer-based hash, so records equal here also hash
            /// alike under the same comparer.
            /// </summary>
            public bool Equals(RevIdeaCoilInfo obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(comp, this.whenCondOpt, obj.whenCondOpt))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<RevIr.CoilCondition>>(comp, this.whileCondOpt, obj.whileCondOpt))
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.durationMsOpt, obj.durationMsOpt);
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                return obj == null;
            }
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var other = obj as RevIdeaCoilInfo;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Same field order as the comparer overload, but it uses F# generic equality with
            /// equivalence-relation semantics rather than a caller-supplied comparer.
            /// </summary>
            public bool Equals(RevIdeaCoilInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<RevIr.CoilCondition>>(this.whenCondOpt, obj.whenCondOpt))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<RevIr.CoilCondition>>(this.whileCondOpt, obj.whileCondOpt))
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this.durationMsOpt, obj.durationMsOpt);
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                return obj == null;
            }
            public override sealed bool Equals(object obj)
            {
                var other = obj as RevIdeaCoilInfo;
                if (other != null)
                {
                    return Equals(other);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Internal record of a device name, a List&lt;string&gt; of api names and an optional pair
        /// of strings. It supports equality and hashing but not ordering.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class DevicePlan : IEquatable<DevicePlan>, IStructuralEquatable
        {
            internal readonly string name;
            /// <summary>
            /// The List is held by reference. Items added to it after construction show up in this
            /// plan and in every other holder of the same list.
            /// </summary>
            internal readonly List<string> apis;
            /// <summary>
            /// An F# option of a string tuple; None is stored as null.
            /// </summary>
            internal readonly FSharpOption<Tuple<string, string>> pair;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Name
            {
                get
                {
                    return this.name;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal List<string> Apis
            {
                get
                {
                    return this.apis;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpOption<Tuple<string, string>> Pair
            {
                get
                {
                    return this.pair;
                }
            }

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DevicePlan))]
            internal DevicePlan(string name, List<string> apis, FSharpOption<Tuple<string, string>> pair)
            {
                this.name = name;
                this.apis = apis;
                this.pair = pair;
            }
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DevicePlan, string>>(new PrintfFormat<FSharpFunc<DevicePlan, string>, Unit, string, string, DevicePlan>("%+A")).Invoke(this);
            }
            /// <summary>
            /// Hashes pair, then apis, then name, with the same shift-and-add step as the coil
            /// record. The name is hashed with string.GetHashCode whatever comp is, and a null name
            /// contributes 0. Hashing apis falls back to List's own GetHashCode, which reflects the
            /// list instance rather than its items.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    var num = 0;
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Tuple<string, string>>>(comp, this.pair) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<List<string>>(comp, this.apis) + ((num << 6) + (num >> 2)));
                    var num2 = -1640531527;
                    var text = this.name;
                    int num3;
                    if (text == null)
                    {
                        num3 = 0;
                    }
                    else
                    {
                        num3 = text.GetHashCode();
                    }
                    num = num2 + (num3 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Names are compared ordinally first, then apis, then pair. List&lt;string&gt; has no
            /// structural equality, so comparing apis reduces to List's own Equals, which is
            /// reference identity. Two plans built with separate lists holding the same api names
            /// are therefore unequal.
            /// </summary>
            internal bool Equals(DevicePlan obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.name, obj.name))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<List<string>>(comp, this.apis, obj.apis))
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Tuple<string, string>>>(comp, this.pair, obj.pair);
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                return obj == null;
            }
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var other = obj as DevicePlan;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Same order and the same reference identity for apis as the comparer overload, using
            /// F# generic equality without a caller-supplied comparer.
            /// </summary>
            public bool Equals(DevicePlan obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.name, obj.name))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<List<string>>(this.apis, obj.apis))
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Tuple<string, string>>>(this.pair, obj.pair);
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                return obj == null;
            }
            /// <summary>
            /// The as-cast makes null and other types return false rather than throw.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                var other = obj as DevicePlan;
                if (other != null)
                {
                    return Equals(other);
                }
                else
                {
                    return false;
                }
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed partial class CallPlan : IEquatable<CallPlan>, IStructuralEquatable, IComparable<CallPlan>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields carry a 2 suffix. The properties DevName, ApiName, OutAddr and
            /// InAddr return them unchanged.
            /// </summary>
            internal readonly string DevName2;
            internal readonly string ApiName2;
            /// <summary>
            /// OutAddr2 and InAddr2 are F# options, so an absent address is stored as null and must
            /// be tested for IsSome before Value is read.
            /// </summary>
            internal readonly FSharpOption<string> OutAddr2;
            internal readonly FSharpOption<string> InAddr2;
            /// <summary>
            /// These four fields have no property here. Being internal, they can be read directly
            /// by field name anywhere in the assembly.
            /// </summary>
            internal readonly bool ContactNcFlag;
            internal readonly FSharpOption<int> SensingMsValue;
            internal readonly FSharpList<string> RawKeyList;
            internal readonly FSharpOption<string> CommentText;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string DevName
            {
                get
                {
                    return this.DevName2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string ApiName
            {
                get
                {
                    return this.ApiName2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpOption<string> OutAddr
            {
                get
                {
                    return this.OutAddr2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal FSharpOption<string> InAddr
            {
                get
                {
                    return this.InAddr2;
                }
            }
        }
    }
}
