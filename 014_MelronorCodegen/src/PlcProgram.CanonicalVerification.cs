/*
 * Holds two immutable record types and a few F# function objects used over TypedPlcIr.PlcVarSpec
 * entries. CanonicalWorkSymbolSet stores sixteen symbol values for one work, and
 * CanonicalStVerificationProgram stores ST text, a lowered bundle and string-keyed maps, including
 * maps to work symbol sets. Both records are filled only by their constructors and expose
 * read-only properties. Their equality and ordering methods check a few leading fields inline and
 * pass the remaining fields to PlcProgram helpers such as WorkSymbolSetsEqual and
 * CompareStVerificationPrograms. The function objects select a var spec's ownerWorkId or test its
 * role2 and displayLabel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Immutable record of twelve strings and four FSharpOption&lt;string&gt; values, where None is
    /// represented as null. It is sealed and its fields are readonly, so an instance cannot change
    /// after construction and its hash stays stable when it is used as a map value or key.
    /// </summary>
    [System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class CanonicalWorkSymbolSet : IEquatable<CanonicalWorkSymbolSet>, System.Collections.IStructuralEquatable, IComparable<CanonicalWorkSymbolSet>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal so PlcProgram helpers can read them directly. Each property
        /// below just returns its field.
        /// </summary>
        internal readonly string GoingValue;
        internal readonly string FinishValue;
        internal readonly string PhaseValue;
        internal readonly string PhaseNextValue;
        internal readonly string OutputIntentValue;
        internal readonly string LogicalOutputValue;
        internal readonly string TokenRootValue;
        /// <summary>
        /// Optional values such as this one may be None. Code reading them must test for None
        /// rather than expect an empty string.
        /// </summary>
        internal readonly Microsoft.FSharp.Core.FSharpOption<string> TokenSpecOptValue;
        internal readonly string ElapsedMsValue;
        internal readonly string ElapsedClrValue;
        internal readonly string ExecIdValue;
        internal readonly string StartSigValue;
        internal readonly string StartedAcceptedValue;
        internal readonly Microsoft.FSharp.Core.FSharpOption<string> WantedOptValue;
        internal readonly Microsoft.FSharp.Core.FSharpOption<string> PulseExpOptValue;
        internal readonly Microsoft.FSharp.Core.FSharpOption<string> TailActiveOptValue;
        public string Going => GoingValue;
        public string Finish => FinishValue;
        public string Phase => PhaseValue;
        public string PhaseNext => PhaseNextValue;
        public string OutputIntent => OutputIntentValue;
        public string LogicalOutput => LogicalOutputValue;
        public string TokenRoot => TokenRootValue;
        public Microsoft.FSharp.Core.FSharpOption<string> TokenSpecOpt => TokenSpecOptValue;
        public string ElapsedMs => ElapsedMsValue;
        public string ElapsedClr => ElapsedClrValue;
        public string ExecId => ExecIdValue;
        public string StartSig => StartSigValue;
        public string StartedAccepted => StartedAcceptedValue;
        public Microsoft.FSharp.Core.FSharpOption<string> WantedOpt => WantedOptValue;
        public Microsoft.FSharp.Core.FSharpOption<string> PulseExpOpt => PulseExpOptValue;
        public Microsoft.FSharp.Core.FSharpOption<string> TailActiveOpt => TailActiveOptValue;
        /// <summary>
        /// Tells the trimmer to keep all fields and properties of this type, so reflection-based
        /// printing and comparison still find them after trimming.
        /// </summary>
        [DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CanonicalWorkSymbolSet))]
        public CanonicalWorkSymbolSet(string going, string finish, string phase, string phaseNext, string outputIntent, string logicalOutput, string tokenRoot, Microsoft.FSharp.Core.FSharpOption<string> tokenSpecOpt, string elapsedMs, string elapsedClr, string execId, string startSig, string startedAccepted, Microsoft.FSharp.Core.FSharpOption<string> wantedOpt, Microsoft.FSharp.Core.FSharpOption<string> pulseExpOpt, Microsoft.FSharp.Core.FSharpOption<string> tailActiveOpt)
        {
            // Arguments are stored exactly as passed, with no checks. A null string is kept and
            // later compares as null: CompareOrdinal puts null before any string, and
            // string.Equals(null, null) is true.
            this.GoingValue = going;
            this.FinishValue = finish;
            this.PhaseValue = phase;
            this.PhaseNextValue = phaseNext;
            this.OutputIntentValue = outputIntent;
            this.LogicalOutputValue = logicalOutput;
            this.TokenRootValue = tokenRoot;
            this.TokenSpecOptValue = tokenSpecOpt;
            this.ElapsedMsValue = elapsedMs;
            this.ElapsedClrValue = elapsedClr;
            this.ExecIdValue = execId;
            this.StartSigValue = startSig;
            this.StartedAcceptedValue = startedAccepted;
            this.WantedOptValue = wantedOpt;
            this.PulseExpOptValue = pulseExpOpt;
            this.TailActiveOptValue = tailActiveOpt;
        }

        /// <summary>
        /// Uses F# "%+A" structured formatting, which prints every field by name. The text grows
        /// with every field and option and is meant for display, not for parsing.
        /// </summary>
        public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CanonicalWorkSymbolSet, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CanonicalWorkSymbolSet, string>, Microsoft.FSharp.Core.Unit, string, string, CanonicalWorkSymbolSet>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by Going, then by Finish, both compared ordinally, then passes the remaining
        /// fields to CompareWorkSymbolsPartC. For example, with Going "A" against "B" it returns a
        /// negative value at once, whatever the other fields hold. Ordinal order puts "Z" before
        /// "a".
        /// </summary>
        public int CompareTo(CanonicalWorkSymbolSet obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    int a;
                    // The raw CompareOrdinal value is returned, not a clamped -1 or 1. Callers
                    // must test only the sign.
                    a = string.CompareOrdinal(this.GoingValue, (obj.GoingValue));
                    if (a < 0)
                    {
                        return a;
                    }
                    else if (a > 0)
                    {
                        return a;
                    }
                    else
                    {
                        int c_ = string.CompareOrdinal(this.FinishValue, (obj.FinishValue));
                        if (c_ < 0)
                        {
                            return c_;
                        }
                        else if (c_ > 0)
                        {
                            return c_;
                        }
                        else
                        {
                            // Reached only when Going and Finish are ordinally equal, so the
                            // helper decides the order by the later fields.
                            return PlcProgram.CompareWorkSymbolsPartC(this, obj, null);
                        }
                    }
                }
                else
                {
                    // A null argument sorts before any instance, so a non-null receiver compares
                    // greater.
                    return 1;
                }
            }
            else if (obj is not null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type. A null argument
        /// casts to null and yields 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((CanonicalWorkSymbolSet)obj);

        /// <summary>
        /// Same field order as the typed CompareTo. The supplied comparer is passed only to the
        /// helper for the later fields. Going and Finish are always compared ordinally, so a custom
        /// comparer cannot change their order.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            CanonicalWorkSymbolSet a = (CanonicalWorkSymbolSet)obj;
            if (this is not null)
            {
                if ((CanonicalWorkSymbolSet)obj is not null)
                {
                    int b;
                    b = string.CompareOrdinal(this.GoingValue, a.GoingValue);
                    if (b < 0)
                    {
                        return b;
                    }
                    else if (b > 0)
                    {
                        return b;
                    }
                    else
                    {
                        int c;
                        c = string.CompareOrdinal(this.FinishValue, a.FinishValue);
                        if (c < 0)
                        {
                            return c;
                        }
                        else if (c > 0)
                        {
                            return c;
                        }
                        else
                        {
                            return PlcProgram.CompareWorkSymbolsPartCWithComparer(comp, this, a, null);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((CanonicalWorkSymbolSet)obj is not null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The whole hash comes from GetWorkSymbolHashCode with the caller's comparer. No field is
        /// hashed in this method itself.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this is not null)
            {
                return PlcProgram.GetWorkSymbolHashCode(comp, this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so the default hash goes through the same helper
        /// as the structural hash.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares seven strings, Going through TokenRoot, one by one in declaration order and
        /// returns false at the first mismatch. Only when all seven match does
        /// WorkSymbolSetsEqualWithComparer decide, using comp. The comparer plays no part in the
        /// seven inline string checks.
        /// </summary>
        public bool Equals(CanonicalWorkSymbolSet obj, System.Collections.IEqualityComparer comp)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    // Static string.Equals is ordinal and case-sensitive and treats two nulls as
                    // equal. So "Go" and "go" differ here.
                    if (string.Equals(this.GoingValue, obj.GoingValue))
                    {
                        if (string.Equals(this.FinishValue, obj.FinishValue))
                        {
                            if (string.Equals(this.PhaseValue, obj.PhaseValue))
                            {
                                if (string.Equals(this.PhaseNextValue, obj.PhaseNextValue))
                                {
                                    if (string.Equals(this.OutputIntentValue, obj.OutputIntentValue))
                                    {
                                        if (string.Equals(this.LogicalOutputValue, obj.LogicalOutputValue))
                                        {
                                            if (string.Equals(this.TokenRootValue, obj.TokenRootValue))
                                            {
                                                return PlcProgram.WorkSymbolSetsEqualWithComparer(this, obj, comp, null);
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (obj is not null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false for null and for any other type, because the type test fails on null.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is CanonicalWorkSymbolSet)
            {
                return Equals((CanonicalWorkSymbolSet)obj, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks six strings inline, Going through LogicalOutput, without TokenRoot, and then lets
        /// WorkSymbolSetsEqual decide. Unlike the comparer overload above, TokenRoot is not tested
        /// in this method, so any TokenRoot check here depends on that helper.
        /// </summary>
        public bool Equals(CanonicalWorkSymbolSet obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (string.Equals(this.GoingValue, obj.GoingValue))
                    {
                        if (string.Equals(this.FinishValue, obj.FinishValue))
                        {
                            if (string.Equals(this.PhaseValue, obj.PhaseValue))
                            {
                                if (string.Equals(this.PhaseNextValue, obj.PhaseNextValue))
                                {
                                    if (string.Equals(this.OutputIntentValue, obj.OutputIntentValue))
                                    {
                                        if (string.Equals(this.LogicalOutputValue, obj.LogicalOutputValue))
                                        {
                                            // Reached only after all six inline strings match
                                            // ordinally. The helper's answer is returned
                                            // unchanged.
                                            return PlcProgram.WorkSymbolSetsEqual(this, obj, null);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (obj is not null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Routes to the typed Equals. Null and values of other types give false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is CanonicalWorkSymbolSet)
            {
                return Equals((CanonicalWorkSymbolSet)obj);
            }
            else
            {
                return false;
            }
        }
    }


    /// <summary>
    /// Immutable record for one ST verification program. It holds the ST text, a hash string, a
    /// lowered PLC bundle, a flag, and string-keyed maps from works and calls to their symbols. The
    /// constructor stores each argument without checks.
    /// </summary>
    [System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class CanonicalStVerificationProgram : IEquatable<CanonicalStVerificationProgram>, System.Collections.IStructuralEquatable, IComparable<CanonicalStVerificationProgram>, IComparable, System.Collections.IStructuralComparable
    {
        internal readonly string StTextValue;
        /// <summary>
        /// Stored as given. Nothing in this type computes it from StText or checks it against
        /// StText.
        /// </summary>
        internal readonly string StSha256Value;
        internal readonly TypedPlcIr.LoweredPlcBundle BundleValue;
        /// <summary>
        /// Plain flag copied from the constructor. Equality and ordering on it are left to the
        /// PlcProgram helpers.
        /// </summary>
        internal readonly bool HasOriginFlowValue;
        /// <summary>
        /// FSharpMap values are immutable, so sharing these maps between programs cannot let one
        /// program change another's entries.
        /// </summary>
        internal readonly Microsoft.FSharp.Collections.FSharpMap<string, string> WorkSidsValue;
        /// <summary>
        /// Values are CanonicalWorkSymbolSet records, keyed by string.
        /// </summary>
        internal readonly Microsoft.FSharp.Collections.FSharpMap<string, PlcProgram.CanonicalWorkSymbolSet> WorkSymbolsValue;
        internal readonly Microsoft.FSharp.Collections.FSharpMap<string, string> CmdStartByWorkIdValue;
        /// <summary>
        /// Each key maps to an F# list, which keeps its element order. Two lists holding the same
        /// symbols in different orders are therefore different values.
        /// </summary>
        internal readonly Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<string>> CallInputSymsByCallIdValue;
        /// <summary>
        /// None when the program has no such symbol.
        /// </summary>
        internal readonly Microsoft.FSharp.Core.FSharpOption<string> ExitCountSymOptValue;
        public string StText => StTextValue;
        public string StSha256 => StSha256Value;
        public TypedPlcIr.LoweredPlcBundle Bundle => BundleValue;
        public bool HasOriginFlow => HasOriginFlowValue;
        public Microsoft.FSharp.Collections.FSharpMap<string, string> WorkSids => WorkSidsValue;
        public Microsoft.FSharp.Collections.FSharpMap<string, PlcProgram.CanonicalWorkSymbolSet> WorkSymbols => WorkSymbolsValue;
        public Microsoft.FSharp.Collections.FSharpMap<string, string> CmdStartByWorkId => CmdStartByWorkIdValue;
        public Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<string>> CallInputSymsByCallId => CallInputSymsByCallIdValue;
        public Microsoft.FSharp.Core.FSharpOption<string> ExitCountSymOpt => ExitCountSymOptValue;
        [DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CanonicalStVerificationProgram))]
        public CanonicalStVerificationProgram(string stText, string stSha256, TypedPlcIr.LoweredPlcBundle bundle, bool hasOriginFlow, Microsoft.FSharp.Collections.FSharpMap<string, string> workSids, Microsoft.FSharp.Collections.FSharpMap<string, PlcProgram.CanonicalWorkSymbolSet> workSymbols, Microsoft.FSharp.Collections.FSharpMap<string, string> cmdStartByWorkId, Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<string>> callInputSymsByCallId, Microsoft.FSharp.Core.FSharpOption<string> exitCountSymOpt)
        {
            this.StTextValue = stText;
            this.StSha256Value = stSha256;
            this.BundleValue = bundle;
            this.HasOriginFlowValue = hasOriginFlow;
            this.WorkSidsValue = workSids;
            this.WorkSymbolsValue = workSymbols;
            this.CmdStartByWorkIdValue = cmdStartByWorkId;
            this.CallInputSymsByCallIdValue = callInputSymsByCallId;
            this.ExitCountSymOptValue = exitCountSymOpt;
        }

        /// <summary>
        /// Prints every field with "%+A", including the full ST text and all maps, so the result
        /// can be very large.
        /// </summary>
        public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CanonicalStVerificationProgram, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CanonicalStVerificationProgram, string>, Microsoft.FSharp.Core.Unit, string, string, CanonicalStVerificationProgram>("%+A")).Invoke(this);

        /// <summary>
        /// Once the argument is non-null, ordering is decided entirely by
        /// CompareStVerificationPrograms. A null argument sorts first and gives 1.
        /// </summary>
        public int CompareTo(CanonicalStVerificationProgram obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    return PlcProgram.CompareStVerificationPrograms(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else if (obj is not null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public int CompareTo(object obj) => CompareTo((CanonicalStVerificationProgram)obj);

        /// <summary>
        /// Casts before any test, so an argument of another type throws InvalidCastException. The
        /// comparer goes unchanged to CompareStVerificationProgramsWithComparer.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            CanonicalStVerificationProgram a = (CanonicalStVerificationProgram)obj;
            if (this is not null)
            {
                if ((CanonicalStVerificationProgram)obj is not null)
                {
                    return PlcProgram.CompareStVerificationProgramsWithComparer(comp, this, a, null);
                }
                else
                {
                    return 1;
                }
            }
            else if ((CanonicalStVerificationProgram)obj is not null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The hash comes wholly from GetStVerificationProgramHash with the given comparer.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this is not null)
            {
                return PlcProgram.GetStVerificationProgramHash(comp, this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Routes through the F# generic equality comparer into the structural hash above.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Tests StText ordinally first, so programs with different text are unequal without
        /// reaching the helper. When the text matches, StVerificationProgramsEqualWithComparer
        /// compares the remaining fields using comp.
        /// </summary>
        public bool Equals(CanonicalStVerificationProgram obj, System.Collections.IEqualityComparer comp)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (string.Equals(this.StTextValue, obj.StTextValue))
                    {
                        return PlcProgram.StVerificationProgramsEqualWithComparer(this, obj, comp, null);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (obj is not null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false for null and other types. Otherwise it defers to the typed comparer
        /// overload.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is CanonicalStVerificationProgram)
            {
                return this.Equals((CanonicalStVerificationProgram)obj, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The typed overload passes obj straight to StVerificationProgramsEqual, null included,
        /// with no inline StText check. The helper's result is the answer.
        /// </summary>
        public bool Equals(CanonicalStVerificationProgram obj)
        {
            if (this is not null)
            {
                return PlcProgram.StVerificationProgramsEqual(this, obj, null);
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// Values that are not this type, and null, give false before the typed Equals is called.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is CanonicalStVerificationProgram)
            {
                return Equals((CanonicalStVerificationProgram)obj);
            }
            else
            {
                return false;
            }
        }
    }


    /// <summary>
    /// F# function object that maps a PlcVarSpec to its ownerWorkId field, whatever the class name
    /// suggests.
    /// </summary>
    [System.Serializable]
    internal sealed class PlcVarNameSelector : Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, string>
    {
        /// <summary>
        /// Returns ownerWorkId as stored, which may be null or empty. VarNameNonEmptyPredicate is
        /// the test for that case.
        /// </summary>
        public override string Invoke(TypedPlcIr.PlcVarSpec v) => v.ownerWorkId;

        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly PlcVarNameSelector NameSelectorInstance = new PlcVarNameSelector();
    }

    /// <summary>
    /// F# predicate that is true only when a spec's ownerWorkId is neither null nor empty.
    /// </summary>
    [System.Serializable]
    internal sealed class VarNameNonEmptyPredicate : Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
        public override bool Invoke(TypedPlcIr.PlcVarSpec v) => !string.IsNullOrEmpty(v.ownerWorkId);

        /// <summary>
        /// Stateless, so a single shared instance is kept.
        /// </summary>
        internal static readonly VarNameNonEmptyPredicate NonEmptyNameInstance = new VarNameNonEmptyPredicate();
    }

    /// <summary>
    /// Predicate that captures a role string and matches specs whose role2 is ordinally equal to
    /// it. A null captured role matches only a null role2.
    /// </summary>
    [System.Serializable]
    internal sealed class RoleMatchFilter : Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
        /// <summary>
        /// Set once by the constructor. Each distinct role needs its own filter instance.
        /// </summary>
        public readonly string role;
        public override bool Invoke(TypedPlcIr.PlcVarSpec v) => string.Equals(v.role2, this.role);

        internal RoleMatchFilter(string role)
        {
            this.role = role;
        }
    }

    /// <summary>
    /// Applies exactly the same test as RoleMatchFilter: an ordinal match of role2 against the
    /// captured role.
    /// </summary>
    [System.Serializable]
    internal sealed class OptionalRoleMatchFilter : Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
        public readonly string role;
        public override bool Invoke(TypedPlcIr.PlcVarSpec v) => string.Equals(v.role2, this.role);

        internal OptionalRoleMatchFilter(string role)
        {
            this.role = role;
        }
    }

    /// <summary>
    /// Matches only specs whose role2 is exactly "PULSE_STATE" and whose displayLabel ends with the
    /// fixed suffix below. The label is read only after the role matches.
    /// </summary>
    [System.Serializable]
    internal sealed class PulseExpiryCompletePredicate : Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
        public override bool Invoke(TypedPlcIr.PlcVarSpec v)
        {
            if (string.Equals(v.role2, "PULSE_STATE"))
            {
                // Ordinal EndsWith compares exact characters with no culture rules. A label that
                // differs in spacing or in the separator character does not match.
                return v.displayLabel.EndsWith(" · 펄스 만료 완료", StringComparison.Ordinal);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stateless, so one shared instance is kept.
        /// </summary>
        internal static readonly PulseExpiryCompletePredicate PulseExpiryInstance = new PulseExpiryCompletePredicate();
    }

    [System.Serializable]
    internal sealed partial class TailExtensionFilter : Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
        /// <summary>
        /// The constructor takes no arguments and stores nothing.
        /// </summary>
        internal TailExtensionFilter()
        {
        }
    }
}
