/*
 * Supplies small F# function objects for the host self-test: projections over IrWork, predicates
 * over diagnostics and reason strings, a collector that flattens per-call unsupported reasons, and
 * thunks that run code generation, IR/ST equivalence verification and execution-plan compilation
 * against a captured project. The paired wrapper classes model curried application: an outer class
 * takes a string first, invokes its stored function with it, and wraps the returned closure in an
 * inner class whose Invoke forwards the next argument unchanged. Stateless functions expose one
 * shared static instance, while wrappers and thunks keep their captured function or project in a
 * public field set by the constructor. Every thunk discards its engine result and returns null,
 * the F# unit value, so calling it exercises the engine call and lets any exception reach the
 * caller.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using System.Net.Http;
using System.Net.Sockets;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Melronor.Rt;
using Melronor.Codegen;
using Melronor.PlcReverse;

namespace Melronor.Host;

public static partial class HostSelfTest {
    /// <summary>
    /// Projects an IrWork to its SourceName, so F# list functions that take a key selector can
    /// sort, group or compare works by name.
    /// </summary>
    [Serializable]
    internal sealed class SourceNameSelector : FSharpFunc<IrWork, string> {
        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over this constructor rather than into it;
        /// the same attribute sits on every constructor below.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SourceNameSelector() {
        }

        public override string Invoke(IrWork w) {
            return w.SourceName;
        }

        /// <summary>
        /// The selector holds no state, so one shared instance serves every call and no new closure
        /// is allocated per use.
        /// </summary>
        internal static readonly SourceNameSelector SourceNameSelectorInstance = new SourceNameSelector();
    }

    /// <summary>
    /// Projects an IrWork to its DeclarationOrder integer, usable as a sort key so works come out
    /// in declared order.
    /// </summary>
    [Serializable]
    internal sealed class DeclarationOrderSelector : FSharpFunc<IrWork, int> {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DeclarationOrderSelector() {
        }

        public override int Invoke(IrWork w) {
            return w.DeclarationOrder;
        }

        internal static readonly DeclarationOrderSelector DeclarationOrderSelectorInstance = new DeclarationOrderSelector();
    }

    /// <summary>
    /// Performs exactly the same projection as DeclarationOrderSelector; either instance yields the
    /// same key for the same IrWork.
    /// </summary>
    [Serializable]
    internal sealed class WorkDeclarationOrderSelector : FSharpFunc<IrWork, int> {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkDeclarationOrderSelector() {
        }

        public override int Invoke(IrWork w) {
            return w.DeclarationOrder;
        }

        internal static readonly WorkDeclarationOrderSelector WorkDeclarationOrderSelectorInstance = new WorkDeclarationOrderSelector();
    }

    /// <summary>
    /// Second stage of a two-string curried call: holds the closure produced by applying the first
    /// string and forwards the second string to it.
    /// </summary>
    [Serializable]
    internal sealed class ApplyStringFunc : FSharpFunc<string, string> {
        /// <summary>
        /// DebuggerBrowsable Never hides the captured closure from debugger variable views; the
        /// wrappers below mark their fields the same way.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ApplyStringFunc(FSharpFunc<string, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage of a two-string curried call. For a stored function f taking a and b,
    /// Invoke("a") applies f to "a" and returns a wrapper that, when invoked with "b", returns the
    /// result of f "a" "b".
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value) {
            // Applying the first argument here, not later, means OuterFunc runs once per first
            // string and the returned wrapper can be invoked repeatedly with different second
            // strings.
            FSharpFunc<string, string> clo = OuterFunc.Invoke(value);
            return new ApplyStringFunc(clo);
        }
    }

    /// <summary>
    /// Predicate that is true for a Diagnostic whose Severity is the error level, letting callers
    /// filter or test diagnostic lists for errors.
    /// </summary>
    [Serializable]
    internal sealed class IsErrorDiagnostic : FSharpFunc<Diagnostic, bool> {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IsErrorDiagnostic() {
        }

        public override bool Invoke(Diagnostic diagnostic) {
            // string.Equals is ordinal and case-sensitive, so "Error" or "ERROR" give false, and a
            // null Severity also gives false instead of throwing.
            return string.Equals(diagnostic.Severity, "error");
        }

        internal static readonly IsErrorDiagnostic IsErrorDiagnosticInstance = new IsErrorDiagnostic();
    }

    /// <summary>
    /// Second stage of a curried call whose last argument is a diagnostic list; forwards the list
    /// unchanged to the captured closure and returns its string.
    /// </summary>
    [Serializable]
    internal sealed class DiagnosticListStringFunc : FSharpFunc<FSharpList<Diagnostic>, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpList<Diagnostic>, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DiagnosticListStringFunc(FSharpFunc<FSharpList<Diagnostic>, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(FSharpList<Diagnostic> value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage for a string then a diagnostic list: applies the string to OuterFunc and wraps
    /// the resulting closure so the list can be supplied next.
    /// </summary>
    [Serializable]
    internal sealed class CurriedDiagnosticListFunc : FSharpFunc<string, FSharpFunc<FSharpList<Diagnostic>, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<FSharpList<Diagnostic>, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedDiagnosticListFunc(FSharpFunc<string, FSharpFunc<FSharpList<Diagnostic>, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<FSharpList<Diagnostic>, string> Invoke(string value) {
            FSharpFunc<FSharpList<Diagnostic>, string> clo = OuterFunc.Invoke(value);
            return new DiagnosticListStringFunc(clo);
        }
    }

    /// <summary>
    /// Second-stage forwarder for a two-string curried call, same shape as ApplyStringFunc but
    /// paired with StringPairFunc.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncInvoker : FSharpFunc<string, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncInvoker(FSharpFunc<string, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage pairing with StringFuncInvoker: Invoke applies the first string to OuterFunc and
    /// returns a StringFuncInvoker over the closure it gets back.
    /// </summary>
    [Serializable]
    internal sealed class StringPairFunc : FSharpFunc<string, FSharpFunc<string, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringPairFunc(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value) {
            FSharpFunc<string, string> clo = OuterFunc.Invoke(value);
            return new StringFuncInvoker(clo);
        }
    }

    /// <summary>
    /// Projects an IrCallSpec to its list of reasons why it cannot be executed; an empty list means
    /// the call reports no such reason.
    /// </summary>
    [Serializable]
    internal sealed class ExecutionUnsupportedReasonsSelector : FSharpFunc<IrCallSpec, FSharpList<string>> {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ExecutionUnsupportedReasonsSelector() {
        }

        public override FSharpList<string> Invoke(IrCallSpec call) {
            return call.ExecutionUnsupportedReasons;
        }

        internal static readonly ExecutionUnsupportedReasonsSelector ExecutionUnsupportedReasonsSelectorInstance = new ExecutionUnsupportedReasonsSelector();
    }

    /// <summary>
    /// Gathers every unsupported-execution reason from all call bindings of one IrWork into a
    /// single flat list.
    /// </summary>
    [Serializable]
    internal sealed class CallBindingReasonsCollector : FSharpFunc<IrWork, FSharpList<string>> {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CallBindingReasonsCollector() {
        }

        public override FSharpList<string> Invoke(IrWork work) {
            // Collect maps each IrCallSpec to its reason list and concatenates the lists in call
            // order; for bindings with reasons [r1], [] and [r2; r3] the result is [r1; r2; r3],
            // and a work with no bindings yields an empty list.
            return ListModule.Collect<IrCallSpec, string>(ExecutionUnsupportedReasonsSelector.ExecutionUnsupportedReasonsSelectorInstance, work.CallBindings);
        }

        internal static readonly CallBindingReasonsCollector CallBindingReasonsCollectorInstance = new CallBindingReasonsCollector();
    }

    /// <summary>
    /// Predicate that is true for every reason string except one fixed sentence about API observe,
    /// so passing it to a filter keeps all other reasons and drops only that one.
    /// </summary>
    [Serializable]
    internal sealed class IsNotUnsupportedObserveMessage : FSharpFunc<string, bool> {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IsNotUnsupportedObserveMessage() {
        }

        public override bool Invoke(string y) {
            // Comparison is ordinal and exact: the same sentence with different case, extra
            // spacing or trailing text still returns true and is kept, and a null string also
            // returns true.
            return !string.Equals("API observe is not the bound command Work; its result protocol is not executable in this profile", y);
        }

        internal static readonly IsNotUnsupportedObserveMessage IsNotUnsupportedObserveMessageInstance = new IsNotUnsupportedObserveMessage();
    }

    /// <summary>
    /// Second stage of a curried call whose final argument is a string list; forwards the list and
    /// returns the captured closure's string.
    /// </summary>
    [Serializable]
    internal sealed class StringListFormatFunc : FSharpFunc<FSharpList<string>, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpList<string>, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringListFormatFunc(FSharpFunc<FSharpList<string>, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(FSharpList<string> value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage for a string then a string list: applies the string to OuterFunc and wraps the
    /// resulting closure in a StringListFormatFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringListFunc : FSharpFunc<string, FSharpFunc<FSharpList<string>, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<FSharpList<string>, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedStringListFunc(FSharpFunc<string, FSharpFunc<FSharpList<string>, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<FSharpList<string>, string> Invoke(string value) {
            FSharpFunc<FSharpList<string>, string> clo = OuterFunc.Invoke(value);
            return new StringListFormatFunc(clo);
        }
    }

    /// <summary>
    /// Thunk that runs ST zone code generation for the captured project when invoked with unit.
    /// </summary>
    [Serializable]
    internal sealed class GenerateSt5ZoneAction : FSharpFunc<Unit, Unit> {
        public ControlProjectIr Project;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GenerateSt5ZoneAction(ControlProjectIr project) {
            this.Project = project;
        }

        public override Unit Invoke(Unit unitArg) {
            // The generated text is assigned but not read, and the profile identifier is a fixed
            // literal, so each invocation on the same project repeats the same generation call.
            string zoneText = CodegenEngine.generateSt5Zone(Project, "LS_XG5000_XGI_COMPACT/1");
            // null is how F# represents the unit value, so returning it satisfies FSharpFunc<Unit,
            // Unit> without producing data; an exception from the generation call skips this line
            // and propagates.
            return null;
        }
    }

    /// <summary>
    /// Thunk that runs the IR-versus-ST equivalence verification on the captured project and
    /// discards the resulting VerificationReport.
    /// </summary>
    [Serializable]
    internal sealed class VerifyIrEquivalenceAction : FSharpFunc<Unit, Unit> {
        public ControlProjectIr Project;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal VerifyIrEquivalenceAction(ControlProjectIr project) {
            this.Project = project;
        }

        public override Unit Invoke(Unit unitArg) {
            // All arguments besides the project are constants, an empty string-to-int map among
            // them, so the outcome depends only on Project; the report is not inspected, so only
            // completion or an exception is observable to the caller.
            VerificationReport report = RuntimeEngine.verifyIrAndStEquivalence(Project, 15, MapModule.Empty<string, int>(), true);
            return null;
        }
    }

    /// <summary>
    /// Thunk that compiles the captured project into an execution plan and discards the plan.
    /// </summary>
    [Serializable]
    internal sealed class CompileExecPlanAction : FSharpFunc<Unit, Unit> {
        public ControlProjectIr Project;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CompileExecPlanAction(ControlProjectIr project) {
            this.Project = project;
        }

        public override Unit Invoke(Unit unitArg) {
            // Passes an empty string-to-int map and null for the last argument; the plan is not
            // kept, so the call serves only to show whether compilation completes or throws.
            ExecPlan plan = RtEngine.compileIrToExecPlan(Project, MapModule.Empty<string, int>(), null);
            return null;
        }
    }

    /// <summary>
    /// Innermost stage of a three-argument curried action: forwards the third string to the
    /// captured closure and returns its unit result.
    /// </summary>
    [Serializable]
    internal sealed class StringUnitFunc : FSharpFunc<string, Unit> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, Unit> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringUnitFunc(FSharpFunc<string, Unit> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override Unit Invoke(string value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Middle stage: applies the second string to InnerFunc and wraps the returned closure in a
    /// StringUnitFunc so the third string can be supplied.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringUnitFunc : FSharpFunc<string, FSharpFunc<string, Unit>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, Unit>> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedStringUnitFunc(FSharpFunc<string, FSharpFunc<string, Unit>> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override FSharpFunc<string, Unit> Invoke(string value) {
            FSharpFunc<string, Unit> clo = InnerFunc.Invoke(value);
            return new StringUnitFunc(clo);
        }
    }

    /// <summary>
    /// Outermost stage of a string-string-string action. For a stored g, Invoke("a") returns a
    /// CurriedStringUnitFunc; invoking that with "b" returns a StringUnitFunc; invoking that with
    /// "c" runs g "a" "b" "c".
    /// </summary>
    [Serializable]
    internal sealed class StringPairUnitFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringPairUnitFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, Unit>> Invoke(string value) {
            // Each stage applies one argument immediately, so partially applied stages can be kept
            // and reused with different later arguments.
            FSharpFunc<string, FSharpFunc<string, Unit>> clo = OuterFunc.Invoke(value);
            return new CurriedStringUnitFunc(clo);
        }
    }

    /// <summary>
    /// Second-stage forwarder for another two-string curried call, paired with
    /// CurriedStringPairFunc.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncWrapper(FSharpFunc<string, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage: applies the first string to OuterFunc and returns a StringFuncWrapper over the
    /// resulting closure.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairFunc : FSharpFunc<string, FSharpFunc<string, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedStringPairFunc(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value) {
            FSharpFunc<string, string> clo = OuterFunc.Invoke(value);
            return new StringFuncWrapper(clo);
        }
    }

    /// <summary>
    /// Second stage whose argument is an optional DivergenceRecord; F# represents None as null
    /// here, and the value is forwarded as is so the captured closure decides how an absent record
    /// is rendered.
    /// </summary>
    [Serializable]
    internal sealed class DivergenceRecordFormatFunc : FSharpFunc<FSharpOption<DivergenceRecord>, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<DivergenceRecord>, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DivergenceRecordFormatFunc(FSharpFunc<FSharpOption<DivergenceRecord>, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(FSharpOption<DivergenceRecord> value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage for a string then an optional DivergenceRecord: applies the string and wraps the
    /// resulting closure in a DivergenceRecordFormatFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedDivergenceFormatFunc : FSharpFunc<string, FSharpFunc<FSharpOption<DivergenceRecord>, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<FSharpOption<DivergenceRecord>, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedDivergenceFormatFunc(FSharpFunc<string, FSharpFunc<FSharpOption<DivergenceRecord>, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<FSharpOption<DivergenceRecord>, string> Invoke(string value) {
            FSharpFunc<FSharpOption<DivergenceRecord>, string> clo = OuterFunc.Invoke(value);
            return new DivergenceRecordFormatFunc(clo);
        }
    }

    /// <summary>
    /// Second-stage forwarder for a two-string curried call, paired with CurriedStringAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter : FSharpFunc<string, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncAdapter(FSharpFunc<string, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage: applies the first string to OuterFunc and returns a StringFuncAdapter over the
    /// closure it receives.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value) {
            FSharpFunc<string, string> clo = OuterFunc.Invoke(value);
            return new StringFuncAdapter(clo);
        }
    }

    /// <summary>
    /// Second stage whose argument is a double; forwards it to the captured closure and returns the
    /// string it produces.
    /// </summary>
    [Serializable]
    internal sealed class DoubleFormatFunc : FSharpFunc<double, string> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DoubleFormatFunc(FSharpFunc<double, string> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(double value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage for a string then a double: applies the string and wraps the resulting closure
    /// in a DoubleFormatFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedDoubleFormatFunc : FSharpFunc<string, FSharpFunc<double, string>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<double, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedDoubleFormatFunc(FSharpFunc<string, FSharpFunc<double, string>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<double, string> Invoke(string value) {
            FSharpFunc<double, string> clo = OuterFunc.Invoke(value);
            return new DoubleFormatFunc(clo);
        }
    }

    /// <summary>
    /// Second stage of a string-then-int action; forwards the integer to the captured closure and
    /// returns its unit result.
    /// </summary>
    [Serializable]
    internal sealed class IntUnitFunc : FSharpFunc<int, Unit> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, Unit> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntUnitFunc(FSharpFunc<int, Unit> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override Unit Invoke(int value) {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// First stage for a string then an int: applies the string to OuterFunc and returns an
    /// IntUnitFunc so the integer can be supplied next.
    /// </summary>
    [Serializable]
    internal sealed class CurriedIntUnitFunc : FSharpFunc<string, FSharpFunc<int, Unit>> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, Unit>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedIntUnitFunc(FSharpFunc<string, FSharpFunc<int, Unit>> outerFunc) {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, Unit> Invoke(string value) {
            FSharpFunc<int, Unit> clo = OuterFunc.Invoke(value);
            return new IntUnitFunc(clo);
        }
    }

    /// <summary>
    /// Another int-to-unit forwarder, behaving the same as IntUnitFunc: it passes the integer to
    /// the captured closure and returns its unit result.
    /// </summary>
    [Serializable]
    internal sealed class IntUnitAdapter : FSharpFunc<int, Unit> {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, Unit> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntUnitAdapter(FSharpFunc<int, Unit> innerFunc) {
            this.InnerFunc = innerFunc;
        }

        public override Unit Invoke(int value) {
            return InnerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed partial class CurriedIntUnitFactory : FSharpFunc<string, FSharpFunc<int, Unit>> {
        /// <summary>
        /// Curried function from a string to an int-consuming action, kept for this class's
        /// string-then-int application.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, Unit>> Inner;

        /// <summary>
        /// Stores the supplied function as is; no argument is applied at construction time.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CurriedIntUnitFactory(FSharpFunc<string, FSharpFunc<int, Unit>> inner) {
            this.Inner = inner;
        }
    }
}
