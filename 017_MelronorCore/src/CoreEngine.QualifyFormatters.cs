/*
 * Provides small F# function objects (FSharpFunc subclasses) nested in CoreEngine.
 * QualifyMemberName prefixes member names with an instance name unless a name already starts with
 * a given prefix. A set of two-step adapters each applies one string to a curried formatter and
 * wraps the partly applied result. There are also singleton int-to-string converters that ignore
 * the current culture, and a two-argument function that renumbers a WorkDecl. QualifyMemberName
 * builds its formatter from "%s.%s" and passes it through QualifyFormatCurried and then
 * QualifyFormatApplied before both strings are applied. Each FormatCurriedN has the same shape and
 * hands its partial result to a matching FormatAppliedN.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Numerics;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Second stage of the qualifier chain. It holds the formatter after the first string has
        /// been applied and returns the final string when given the second. It adds no behaviour of
        /// its own, so its result is exactly what clo2 returns. The Serializable mark lets it
        /// travel inside a serialized object graph, so whatever clo2 refers to must be serializable
        /// too.
        /// </summary>
        [global::System.Serializable]
        internal sealed class QualifyFormatApplied : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            /// <summary>
            /// clo2 is the partly applied formatter built by QualifyFormatCurried.Invoke. It is
            /// hidden from debugger variable views so that only the wrapper appears there.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal QualifyFormatApplied(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
                // The value is stored as given. A null clo2 is not rejected here and would only
                // fail once Invoke runs.
                this.clo2 = clo2;
            }
            public override string Invoke(string arg20) {
                // Forwards arg20 unchanged to fill the remaining slot. For example, if the first
                // "%s" slot was filled with "Line", passing "Start" returns "Line.Start".
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// First stage of the qualifier chain. It takes a curried two-string formatter and, on each
        /// call, applies only the first argument, leaving the second for QualifyFormatApplied.
        /// </summary>
        [global::System.Serializable]
        internal sealed class QualifyFormatCurried : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal QualifyFormatCurried(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Builds a new QualifyFormatApplied on every call. The same QualifyFormatCurried can
            /// therefore be applied to different first arguments, and the results share nothing
            /// beyond clo1.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                // Applying the first argument fills the first "%s" slot. The second slot stays
                // open in the returned clo2.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.QualifyFormatApplied(clo2);
            }
        }

        /// <summary>
        /// Qualifies a member name with an instance name unless the name already carries the given
        /// prefix. Both strings are fixed at construction, so one instance can serve any number of
        /// names for the same instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class QualifyMemberName : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            /// <summary>
            /// instSysName becomes the text before the dot in every qualified result.
            /// </summary>
            public string instSysName;
            /// <summary>
            /// Any name that starts with sysBracketPrefix is treated as already qualified and
            /// returned as is.
            /// </summary>
            public string sysBracketPrefix;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal QualifyMemberName(string instSysName, string sysBracketPrefix) {
                this.instSysName = instSysName;
                this.sysBracketPrefix = sysBracketPrefix;
            }
            public override string Invoke(string m) {
                // Ordinal comparison matches the prefix character by character, independent of
                // culture or casing rules. m must not be null, because calling StartsWith on a
                // null reference throws NullReferenceException.
                if (m.StartsWith(this.sysBracketPrefix, global::System.StringComparison.Ordinal)) {
                    return m;
                }
                // Builds a curried formatter from "%s.%s". It takes the instance name first and
                // the member name second, and joins them with a single dot and nothing else.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("%s.%s"));
                // InvokeFast supplies both arguments. Because the wrapper is not an optimized
                // two-argument closure, the arguments are applied one after the other, first
                // through QualifyFormatCurried and then through QualifyFormatApplied. Example:
                // instSysName "Line" with m "Start" gives "Line.Start". An m that starts with the
                // prefix never reaches this line.
                return global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new global::Melronor.Core.CoreEngine.QualifyFormatCurried(clo), this.instSysName, m);
            }
        }

        /// <summary>
        /// Same two-step shape as QualifyFormatCurried, except that the partial result is handed to
        /// FormatApplied1.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried1(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Only the first string is consumed here. The second is left to the FormatApplied1
            /// wrapper returned below.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied1(clo2);
            }
        }

        /// <summary>
        /// Converts an int to text using the invariant culture, so the output does not change with
        /// the current culture of the thread.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToInvariantString1 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            /// <summary>
            /// Shared singleton. The type has no fields, so a single instance can be reused by
            /// every caller and thread.
            /// </summary>
            internal static readonly global::Melronor.Core.CoreEngine.IntToInvariantString1 Instance = new global::Melronor.Core.CoreEngine.IntToInvariantString1();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToInvariantString1() {
            }
            public override string Invoke(int value) {
                // Boxing to IFormattable and passing a null format selects the general format. For
                // example, -1234 becomes "-1234" and 0 becomes "0", with no group separators and
                // always an ASCII minus sign.
                return ((global::System.IFormattable)(object)value).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adapter of the same kind as FormatCurried1, but its partial result is wrapped in
        /// FormatApplied2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                // clo1 is invoked on every call, so any work it does on the first argument is
                // repeated each time this adapter is applied.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied2(clo2);
            }
        }

        /// <summary>
        /// Same adapter shape again. The partial result goes to FormatApplied3.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried3(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied3(clo2);
            }
        }

        /// <summary>
        /// Same conversion as IntToInvariantString1: invariant culture and general format, so 42
        /// yields "42" in any locale.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToInvariantString2 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            internal static readonly global::Melronor.Core.CoreEngine.IntToInvariantString2 Instance = new global::Melronor.Core.CoreEngine.IntToInvariantString2();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToInvariantString2() {
            }
            public override string Invoke(int value) {
                return ((global::System.IFormattable)(object)value).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied4.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried4(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                // A fresh wrapper is created per call, so earlier results never see later first
                // arguments.
                return new global::Melronor.Core.CoreEngine.FormatApplied4(clo2);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied5.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried5(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied5(clo2);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied6.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried6(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied6(clo2);
            }
        }

        /// <summary>
        /// Invariant-culture int converter with the same output as the others in this file. For
        /// example, 7 becomes "7".
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToInvariantString3 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            internal static readonly global::Melronor.Core.CoreEngine.IntToInvariantString3 Instance = new global::Melronor.Core.CoreEngine.IntToInvariantString3();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToInvariantString3() {
            }
            public override string Invoke(int value) {
                return ((global::System.IFormattable)(object)value).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied7.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried7 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried7(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied7(clo2);
            }
        }

        /// <summary>
        /// Invariant-culture int converter, shared through its static Instance field.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToInvariantString4 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            internal static readonly global::Melronor.Core.CoreEngine.IntToInvariantString4 Instance = new global::Melronor.Core.CoreEngine.IntToInvariantString4();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToInvariantString4() {
            }
            public override string Invoke(int value) {
                return ((global::System.IFormattable)(object)value).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied8.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried8 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried8(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied8(clo2);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied9.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried9 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried9(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied9(clo2);
            }
        }

        /// <summary>
        /// Invariant-culture int converter. Int32.MinValue becomes "-2147483648" without overflow,
        /// because no arithmetic is done.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToInvariantString5 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            internal static readonly global::Melronor.Core.CoreEngine.IntToInvariantString5 Instance = new global::Melronor.Core.CoreEngine.IntToInvariantString5();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToInvariantString5() {
            }
            public override string Invoke(int value) {
                return ((global::System.IFormattable)(object)value).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied10.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried10 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried10(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied10(clo2);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied11.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried11 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried11(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied11(clo2);
            }
        }

        /// <summary>
        /// Adapter that applies one string through clo1 and wraps the result in FormatApplied12.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FormatCurried12 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FormatCurried12(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
                this.clo1 = clo1;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new global::Melronor.Core.CoreEngine.FormatApplied12(clo2);
            }
        }

        /// <summary>
        /// Invariant-culture int converter. A null format and InvariantCulture keep its output
        /// identical to the other converters.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToInvariantString6 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            internal static readonly global::Melronor.Core.CoreEngine.IntToInvariantString6 Instance = new global::Melronor.Core.CoreEngine.IntToInvariantString6();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToInvariantString6() {
            }
            public override string Invoke(int value) {
                return ((global::System.IFormattable)(object)value).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Function of an index and a WorkDecl. Because it derives from the optimized two-argument
        /// closure base, a caller using InvokeFast passes both values in a single call instead of
        /// through an intermediate one-argument function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RenumberWork : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Core.WorkDecl, global::Melronor.Core.WorkDecl> {
            /// <summary>
            /// Stateless singleton reused for every renumbering.
            /// </summary>
            internal static readonly global::Melronor.Core.CoreEngine.RenumberWork Instance = new global::Melronor.Core.CoreEngine.RenumberWork();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RenumberWork() {
            }
            /// <summary>
            /// Returns a copy of uw whose third constructor value is replaced by idx. Every other
            /// value is passed through from uw, and uw itself is not modified. Example: applying it
            /// with 0, 1 and 2 to three declarations yields three new WorkDecl objects carrying 0,
            /// 1 and 2 in that position.
            /// </summary>
            public override global::Melronor.Core.WorkDecl Invoke(int idx, global::Melronor.Core.WorkDecl uw) {
                // Arguments follow the order of the WorkDecl constructor. If that constructor
                // reorders parameters of the same type, this call will still compile but values
                // will land in the wrong slots, so it must be kept in step.
                return new global::Melronor.Core.WorkDecl(uw.Uid, uw.Name, idx, uw.Dimensions, uw.InitialFinished, uw.DurationMs, uw.DurationRaw, uw.Action, uw.Sensing, uw.WhenExpr, uw.SkipWhenExpr, uw.WhileExpr, uw.Interlocks, uw.TokenOps, uw.Calls, uw.IoSpecs, uw.CallSpecs, uw.CallBindings, uw.RequiredCapability, uw.CandidatePool, uw.MintedIds);
            }
        }
    }
}
