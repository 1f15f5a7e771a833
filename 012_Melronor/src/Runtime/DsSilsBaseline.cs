/*
 * Compares a PLC's state after each scan with a baseline model and reports the first divergence
 * found as a message and a JSON record. A baseline is one of two kinds. A plant machine is stepped
 * alongside the PLC, and its output channel values are checked against bound PLC symbols. A
 * pure-logic model, built by BuildBaselineHandle, replays the project IR through RuntimeEngine and
 * checks each work's phase against its GOING and FINISH symbols. stepAndCompare chooses the path
 * by handle case, and each call advances the model once, so scans must arrive in order starting at
 * 0. The small function classes at the end supply the filters, folds, selectors and finders handed
 * to F# list operations.
 */
namespace Melronor.Runtime
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text.Json.Nodes;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Melronor.Core;
    using Melronor.Ir;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    internal static partial class DsSilsBaseline {
        /// <summary>
        /// Continues ordering two output ports after the caller has already compared plantChannel
        /// into n. A positive n is returned at once, and zero, the only other value the caller
        /// passes, moves on to plcSymbol by ordinal comparison. After that come valueType,
        /// safeValue and releaseValue with the generic F# comparer. The first nonzero result
        /// decides: for channels "A" and "A" and symbols "x" and "y", the result is negative from
        /// plcSymbol and the value fields are never examined.
        /// </summary>
        internal static int ComparePortFields(BaselineOutputPort @this, BaselineOutputPort obj, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            // The generic comparer is fetched once and shared by the three value comparisons
            // below, since this overload takes no comparer argument.
            IComparer comp = LanguagePrimitives.GenericComparer;
            // Ordinal comparison works on UTF-16 code units, so "Q1" sorts before "q1" in every
            // culture.
            var num = string.CompareOrdinal(@this.plcSymbol, obj.plcSymbol);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            // The three value fields are packed into tuples on both sides and compared item by
            // item; when all three tie, the last comparison returns 0.
            var tupledArg = new Tuple<PlantPortType, PlantValue, PlantValue>(@this.valueType, @this.safeValue, @this.releaseValue);
            var tupledArg2 = new Tuple<PlantPortType, PlantValue, PlantValue>(obj.valueType, obj.safeValue, obj.releaseValue);
            num = tupledArg.Item1.CompareTo(tupledArg2.Item1, comp);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            num = tupledArg.Item2.CompareTo(tupledArg2.Item2, comp);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            return tupledArg.Item3.CompareTo(tupledArg2.Item3, comp);
        }

        /// <summary>
        /// Orders two ports field by field with a caller-supplied comparer, for the
        /// IStructuralComparable overload. plantChannel and plcSymbol are compared by ordinal
        /// string comparison, then valueType, safeValue and releaseValue through comp. The field
        /// order is the same as CompareTo(BaselineOutputPort) followed by ComparePortFields.
        /// </summary>
        internal static int ComparePortFieldsWith(IComparer comp, BaselineOutputPort @this, BaselineOutputPort objTemp, Unit unitVar) {
            var num = string.CompareOrdinal(@this.plantChannel, objTemp.plantChannel);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            num = string.CompareOrdinal(@this.plcSymbol, objTemp.plcSymbol);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            // Only the last three fields go through comp; the two strings use ordinal comparison
            // whatever comparer is passed.
            var tupledArg = new Tuple<PlantPortType, PlantValue, PlantValue>(@this.valueType, @this.safeValue, @this.releaseValue);
            var tupledArg2 = new Tuple<PlantPortType, PlantValue, PlantValue>(objTemp.valueType, objTemp.safeValue, objTemp.releaseValue);
            num = tupledArg.Item1.CompareTo(tupledArg2.Item1, comp);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            num = tupledArg.Item2.CompareTo(tupledArg2.Item2, comp);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            return tupledArg.Item3.CompareTo(tupledArg2.Item3, comp);
        }

        /// <summary>
        /// Orders two pure-logic handles by ir, then entryWorkId (ordinal), then workSymbols, then
        /// the state cell, stopping at the first difference. A null obj sorts before any handle, so
        /// the result is 1. Because the state cell takes part, the order of two handles can change
        /// after either one is stepped.
        /// </summary>
        internal static int ComparePureLogicHandles(PureLogicBaselineHandle @this, PureLogicBaselineHandle obj, Unit unitVar) {
            if (obj != null) {
                var tupledArg = new Tuple<ControlProjectIr, string, FSharpList<Tuple<IrWork, string, string>>, FSharpRef<ScanState>>(@this.ir, @this.entryWorkId, @this.workSymbols, @this.stateRef);
                var tupledArg2 = new Tuple<ControlProjectIr, string, FSharpList<Tuple<IrWork, string, string>>, FSharpRef<ScanState>>(obj.ir, obj.entryWorkId, obj.workSymbols, obj.stateRef);
                // The IR, the symbol list and the state cell use the generic comparer; entryWorkId
                // alone is compared ordinally.
                IComparer comp = LanguagePrimitives.GenericComparer;
                var num = tupledArg.Item1.CompareTo(tupledArg2.Item1, comp);
                if (num < 0) {
                    return num;
                }
                if (num > 0) {
                    return num;
                }
                num = string.CompareOrdinal(tupledArg.Item2, tupledArg2.Item2);
                if (num < 0) {
                    return num;
                }
                if (num > 0) {
                    return num;
                }
                num = tupledArg.Item3.CompareTo(tupledArg2.Item3, comp);
                if (num < 0) {
                    return num;
                }
                if (num > 0) {
                    return num;
                }
                // The last item is the FSharpRef state cell, which decides only when the IR, the
                // entry work and the symbol list are all equal.
                return tupledArg.Item4.CompareTo(tupledArg2.Item4, comp);
            }
            return 1;
        }

        /// <summary>
        /// The PLC's value for an output port after the scan, typed as the port declares; none when
        /// the symbol is absent or its value does not convert.
        /// </summary>
        internal static FSharpOption<PlantValue> observedPlcValue(FSharpMap<string, ScalarValue> stAfter, BaselineOutputPort op)
        {
            // A missing symbol gives None at once. Otherwise scalarOptToPlant converts the value
            // using the port's declared type, so a symbol holding the wrong kind of scalar also
            // yields None. DivergentOutputFinder then treats that port as not comparable rather
            // than divergent.
            FSharpOption<ScalarValue> found = MapModule.TryFind(op.plcSymbol, stAfter);
            return found == null ? null : scalarOptToPlant(op.valueType, found.Value);
        }

        /// <summary>
        /// Converts a PLC scalar to a plant value of port type dt, returning None when the kinds do
        /// not fit. Int32 ports accept only IntegerValue. Float32 ports accept RealValue as it is
        /// and LRealValue narrowed to float. Every other port type accepts only BooleanValue. For
        /// example, an Int32 port reading RealValue 3.0 gives None, and a Float32 port reading
        /// LRealValue 0.1 gives the nearest float to 0.1.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {1, 1})]
        internal static FSharpOption<PlantValue> scalarOptToPlant(PlantPortType dt, ScalarValue sv) {
            if (dt.IsPlantInt32Type)
            {
                if (sv.IsIntegerValue)
                {
                    ScalarValue.IntegerValue v = (ScalarValue.IntegerValue)sv;
                    int i = v.Item;
                    return FSharpOption<PlantValue>.Some(PlantValue.NewPlantInt32(i));
                }
                return null;
            }

            if (dt.IsPlantFloat32Type)
            {
                if (sv.IsRealValue)
                {
                    ScalarValue.RealValue v = (ScalarValue.RealValue)sv;
                    float f = v.Item;
                    return FSharpOption<PlantValue>.Some(PlantValue.NewPlantFloat32(f));
                }

                if (sv.IsLRealValue)
                {
                    ScalarValue.LRealValue v = (ScalarValue.LRealValue)sv;
                    double d = v.Item;
                    // The cast rounds the double to single precision, and values beyond float
                    // range become infinity. plantValEquals then finds them unequal to every model
                    // value, infinity included, because infinity minus infinity is NaN.
                    return FSharpOption<PlantValue>.Some(PlantValue.NewPlantFloat32((float)d));
                }
                return null;
            }

            // Reached for any port type other than Int32 and Float32, so the boolean case is
            // picked by elimination rather than by testing dt.
            if (sv.IsBooleanValue)
            {
                ScalarValue.BooleanValue v = (ScalarValue.BooleanValue)sv;
                bool b = v.Item;
                return FSharpOption<PlantValue>.Some(PlantValue.NewPlantBool(b));
            }
            return null;
        }

        /// <summary>
        /// Compares two plant values of the same case: Int32 and Bool exactly, Float32 within an
        /// absolute tolerance of 1e-5. Values of different cases, such as PlantInt32 1 and
        /// PlantFloat32 1.0, are never equal. With this tolerance, 2.0 and 2.000004 count as equal
        /// while 2.0 and 2.0001 do not. A NaN equals nothing, not even itself, because the
        /// tolerance test is false for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {1, 1})]
        internal static bool plantValEquals(PlantValue a, PlantValue b) {
            if (a is PlantValue.PlantInt32 plantInt32){
            if (b is PlantValue.PlantInt32 plantInt322){
            int i = plantInt322.Item;
            int j = plantInt32.Item;
                return j == i;}}
            if (a is PlantValue.PlantFloat32 plantFloat32){
            if (b is PlantValue.PlantFloat32 plantFloat322){
            float f = plantFloat322.Item;
            float g = plantFloat32.Item;
                // The tolerance is absolute, not relative. Near 100000 the gap between adjacent
                // floats is already larger than 1e-5, so there the test is effectively exact.
                return Math.Abs(g - f) <= 1e-05f;}}
            if (a is PlantValue.PlantBool plantBool) {
            if (b is PlantValue.PlantBool plantBool2){
            bool b2 = plantBool2.Item;
            bool b3 = plantBool.Item;
                return b3 == b2;}}
            return false;
        }

        /// <summary>
        /// Renders a plant value for divergence messages and JSON. Integers use invariant culture,
        /// and floats use G7, so at most seven significant digits appear (0.1f gives "0.1").
        /// Booleans become lower-case "true" or "false", the same text used for pure-logic phase
        /// mismatches.
        /// </summary>
        internal static string formatPlantVal(PlantValue _arg1) {
            if (_arg1 is PlantValue.PlantInt32 plantInt32){
            int n = plantInt32.Item;
            return n.ToString(CultureInfo.InvariantCulture);
            }
            if (_arg1 is PlantValue.PlantFloat32 plantFloat32){
            float r = plantFloat32.Item;
            return r.ToString("G7", CultureInfo.InvariantCulture);
            }
            // Any value that is neither Int32 nor Float32 is cast to PlantBool; the cast throws
            // InvalidCastException for any other case.
            var plantBool = (PlantValue.PlantBool)_arg1;
            if (plantBool.Item) {
            return "true";
            }
            return "false";
        }

        /// <summary>
        /// Builds a pure-logic baseline from the projected IR when nothing ties the project to a
        /// plant. That requires an IO plan with no channels, no addressed input variable, no work
        /// with call bindings, at least one work, and an entry work whose system kind is
        /// ActiveSystem. Any other project yields the error
        /// DS_SILS_BASELINE_NOT_RUN:NO_PLANT_BOUND. So does any project where some work lacks a
        /// GOING or FINISH variable, and the result does not tell the two reasons apart.
        /// </summary>
        internal static FSharpResult<BaselineHandle, string> BuildBaselineHandle(ControlProjectIr projectedIr, FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> variables, IoBindingPlanV2 ioPlan, IrWork entryWork, Unit unitVar) {
            // Both scans cover the whole lists before the combined test. InputAddressFilter
            // ignores the command, mode, valid and resume roles, so only other addressed inputs
            // rule out the pure-logic path.
            bool hasAddressedInputs = ListModule.Exists<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>(InputAddressFilter.Instance, variables);
            bool hasCallBindings = ListModule.Exists<IrWork>(CallBindingFilter.Instance, projectedIr.Works);
            // The whole conjunction is negated: the error returns as soon as any one of the five
            // conditions fails.
            if (!(ioPlan.Channels.IsEmpty && !hasAddressedInputs && !hasCallBindings && !projectedIr.Works.IsEmpty
                  && entryWork.SystemKind.Equals(global::Melronor.Core.SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer))) {
                return FSharpResult<BaselineHandle, string>.NewError("DS_SILS_BASELINE_NOT_RUN:NO_PLANT_BOUND");
            }
            // Folds the works into (work, GOING name, FINISH name) triples, starting from Some of
            // an empty list. WorkSymbolFolder turns the accumulator into None at the first work
            // lacking both variables, and later steps keep it None. One unmatched work therefore
            // rejects the whole project.
            FSharpOption<FSharpList<Tuple<IrWork, string, string>>> folded = ListModule.Fold<IrWork, FSharpOption<FSharpList<Tuple<IrWork, string, string>>>>(
                new WorkSymbolFolder(variables),
                FSharpOption<FSharpList<Tuple<IrWork, string, string>>>.Some(FSharpList<Tuple<IrWork, string, string>>.Empty),
                projectedIr.Works);
            if (folded == null) {
                return FSharpResult<BaselineHandle, string>.NewError("DS_SILS_BASELINE_NOT_RUN:NO_PLANT_BOUND");
            }
            // The folder prepends with Cons, so its list comes out reversed; reversing restores
            // the order of projectedIr.Works. That is the order in which PhaseDivergenceFinder
            // reports divergences. For works [A; B] the fold yields [B; A], and this line gives
            // [A; B].
            var workSymbols = ListModule.Reverse<Tuple<IrWork, string, string>>(folded.Value);
            // The first scan state comes from the IR with an empty string-to-int map and false.
            // The ref cell created around it below is where every later step stores its state.
            var initialState = RuntimeEngine.initScanStateWithOriginBoot(projectedIr, MapModule.Empty<string, int>(), false);
            // The handle keeps the entry work's id rather than the work itself;
            // StepPureLogicAndCompare starts that work by id on scan 0.
            return FSharpResult<BaselineHandle, string>.NewOk(BaselineHandle.NewPureLogicBaseline(new PureLogicBaselineHandle(projectedIr, entryWork.Id, workSymbols, new FSharpRef<ScanState>(initialState))));
        }

        /// <summary>
        /// Reads a PLC symbol as a bit: true only when the symbol is present and holds BooleanValue
        /// true. A missing symbol, or one of another scalar kind such as IntegerValue 1, counts as
        /// false. An unwritten GOING or FINISH symbol therefore matches an expected false.
        /// </summary>
        internal static bool IsTrueInState(FSharpMap<string, ScalarValue> stAfter, string sym) {
            var found = MapModule.TryFind<string, ScalarValue>(sym, stAfter);
            if (found != null) {
            var sV = found.Value;
            if (sV.IsBooleanValue) {
            ScalarValue.BooleanValue v = (ScalarValue.BooleanValue)sV;
            bool b = v.Item;
            return b;
            }
            }
            return false;
        }

        /// <summary>
        /// Advances the pure-logic model by one scan and compares each work's phase with the GOING
        /// and FINISH symbols the PLC holds after the same scan. The handle must be the pure-logic
        /// case, or the cast throws InvalidCastException; stepAndCompare checks the case before
        /// calling. Returns (None, None) when every work matches, otherwise the text and JSON for
        /// the first mismatching work.
        /// </summary>
        internal static Tuple<FSharpOption<string>, FSharpOption<JsonObject>> StepPureLogicAndCompare(BaselineHandle handle, long scan, long plcPeriodNs, XilsDivergenceSourceMap.XilsSourceMapData srcMap, FSharpMap<string, ScalarValue> stAfter, JsonObject prevInputsJson, JsonObject prevOutputsJson, Unit unitVar) {
            var pureLogic = ((BaselineHandle.PureLogicBaseline)handle).item;
            FSharpSet<string> startWorks;
            // Only scan 0 starts the entry work. Later scans pass an empty start set, so the model
            // evolves from its own state. Calling with scan 0 a second time would start the entry
            // work again.
            if (scan == 0L) {
                startWorks = SetModule.Singleton<string>(pureLogic.entryWorkId);
            } else {
                startWorks = SetModule.Empty<string>();
            }

            // stepScan1 receives the state currently held in the shared cell; only the first item
            // of its result, the next state, is used.
            var stepped = RuntimeEngine.stepScan1(pureLogic.ir, pureLogic.stateRef.contents, startWorks, true);
            ScanState nextState = stepped.Item1;
            // The new state is stored before comparing. The model therefore advances even when
            // this scan reports a divergence, and the next call continues from here.
            pureLogic.stateRef.contents = nextState;
            // TryPick walks workSymbols in IR work order and stops at the first work whose phase
            // bits disagree with the PLC, so at most one divergence is reported per scan.
            var divergenceOpt = ListModule.TryPick<Tuple<IrWork, string, string>, Tuple<IrWork, string, bool, bool>>(new PhaseDivergenceFinder(stAfter, nextState), pureLogic.workSymbols);
            if (divergenceOpt == null) {
                return new Tuple<FSharpOption<string>, FSharpOption<JsonObject>>(null, null);
            }
            var d = divergenceOpt;
            // Item3 is the bit expected from the model phase and Item4 the bit the PLC wrote; both
            // are rendered as "true" or "false".
            IrWork work = d.Value.Item1;
            var writtenTrue = d.Value.Item4;
            var expectedTrue = d.Value.Item3;
            var symbol = d.Value.Item2;
            var expectedText = (expectedTrue ? "true" : "false");
            var observedText = (writtenTrue ? "true" : "false");
            // The work is mapped to a source location through the source map. The JSON carries the
            // scan time in nanoseconds as scan times plcPeriodNs in long arithmetic: scan 3 with a
            // 10,000,000 ns period gives 30,000,000.
            var route = XilsDivergenceSourceMap.resolveWork(srcMap, work);
            var json = XilsDivergenceSourceMap.buildFirstDivergenceFromLocation(route, "DS_SILS_WORK_STATE_DIVERGENCE", scan, (scan * plcPeriodNs), symbol, expectedText, observedText, prevInputsJson, prevOutputsJson, FSharpList<string>.Empty);
            // An example message reads "DS_SILS_WORK_STATE_DIVERGENCE at scan 3 on W1_GOING
            // (Sys.W1): expected=true observed=false". It gives the symbol, the work's qualified
            // id in parentheses and the two bits.
            var message = string.Format(CultureInfo.InvariantCulture, "DS_SILS_WORK_STATE_DIVERGENCE at scan {0} on {1} ({2}): expected={3} observed={4}", scan, symbol, work.QualifiedId, expectedText, observedText);
            return new Tuple<FSharpOption<string>, FSharpOption<JsonObject>>(FSharpOption<string>.Some(message), FSharpOption<JsonObject>.Some(json));
        }

        /// <summary>
        /// Advances the plant machine by one scan and compares its output channel values with the
        /// PLC symbols bound to them. Scan 0 only reads the machine's current state; each later
        /// scan calls Step(null) once. A fault in the frame is reported before any output is
        /// compared. Otherwise the first divergent port in plant.outputs order is reported, and
        /// (None, None) means every port matched or could not be compared. A pure-logic handle
        /// makes the cast throw.
        /// </summary>
        internal static Tuple<FSharpOption<string>, FSharpOption<JsonObject>> StepPlantAndCompare(BaselineHandle handle, long scan, long plcPeriodNs, XilsDivergenceSourceMap.XilsSourceMapData srcMap, FSharpMap<string, ScalarValue> stAfter, JsonObject prevInputsJson, JsonObject prevOutputsJson, Unit unitVar) {
            var plant = ((BaselineHandle.PlantBaseline)handle).item;
            SilsFrame frame;
            if (scan == 0L) {
                frame = plant.machine.ReadState();
            } else {
                frame = plant.machine.Step(null);
            }

            // frameFault is an option. A present fault ends the comparison for this scan, and the
            // frame's output values are not examined.
            var fault = frame.frameFault;
            if (fault != null) {
                var faultText = fault.Value;
                // A fault has no source location, so the unmappable variant is used. Its symbol is
                // "MODEL_BASELINE", its expected text "NO_FAULT", and its observed text the fault
                // text.
                var faultJson = XilsDivergenceSourceMap.buildUnmappableFirstDivergence("DS_SILS_BASELINE_FAULT", "DS_SILS_BASELINE_FAULT", scan, (scan * plcPeriodNs), "MODEL_BASELINE", "NO_FAULT", faultText, prevInputsJson, prevOutputsJson, FSharpList<string>.Empty);
                var faultMessage = string.Format(CultureInfo.InvariantCulture, "DS_SILS_BASELINE_FAULT at scan {0}: {1}", scan, faultText);
                return new Tuple<FSharpOption<string>, FSharpOption<JsonObject>>(FSharpOption<string>.Some(faultMessage), FSharpOption<JsonObject>.Some(faultJson));
            }

            // DivergentOutputFinder checks each port in list order. It passes over ports whose
            // values are equal, missing on either side, or excused as a safe/release pair.
            var divergenceOpt = ListModule.TryPick<BaselineOutputPort, Tuple<BaselineOutputPort, PlantValue, PlantValue>>(new DivergentOutputFinder(stAfter, frame), plant.outputs);
            if (divergenceOpt == null) {
                return new Tuple<FSharpOption<string>, FSharpOption<JsonObject>>(null, null);
            }
            BaselineOutputPort op = divergenceOpt.Value.Item1;
            PlantValue expected = divergenceOpt.Value.Item2;
            PlantValue observed = divergenceOpt.Value.Item3;
            var expectedText = formatPlantVal(expected);
            var observedText = formatPlantVal(observed);
            // The route is resolved from a two-item list: the plant channel first, then the PLC
            // symbol.
            var route = XilsDivergenceSourceMap.resolveOutputChannel(srcMap, FSharpList<string>.Cons(op.plantChannel, FSharpList<string>.Cons(op.plcSymbol, FSharpList<string>.Empty)));
            var json = XilsDivergenceSourceMap.buildFirstDivergenceFromLocation(route, "DS_SILS_OUTPUT_DIVERGENCE", scan, (scan * plcPeriodNs), op.plcSymbol, expectedText, observedText, prevInputsJson, prevOutputsJson, FSharpList<string>.Empty);
            // For a float port, an example message reads "DS_SILS_OUTPUT_DIVERGENCE at scan 5 on
            // Q_SPEED (speed): expected=1.5 observed=0". It gives the PLC symbol, the plant
            // channel in parentheses, and the values as formatPlantVal renders them.
            var message = string.Format(CultureInfo.InvariantCulture, "DS_SILS_OUTPUT_DIVERGENCE at scan {0} on {1} ({2}): expected={3} observed={4}", scan, op.plcSymbol, op.plantChannel, expectedText, observedText);
            return new Tuple<FSharpOption<string>, FSharpOption<JsonObject>>(FSharpOption<string>.Some(message), FSharpOption<JsonObject>.Some(json));
        }

        /// <summary>
        /// Runs once per PLC scan. A PlantBaseline handle goes to StepPlantAndCompare and any other
        /// handle to StepPureLogicAndCompare, with the arguments passed through unchanged. Both
        /// paths treat scan 0 as the start and advance their model once per call, so calls must
        /// come in scan order from 0 without repeats. The result pairs an optional message with an
        /// optional JSON object, and the two are either both None or both Some.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {1, 1, 1, 1, 1, 1, 1})]
        internal static Tuple<FSharpOption<string>, FSharpOption<JsonObject>> stepAndCompare(BaselineHandle handle, long scan, long plcPeriodNs, XilsDivergenceSourceMap.XilsSourceMapData srcMap, FSharpMap<string, ScalarValue> stAfter, JsonObject prevInputsJson, JsonObject prevOutputsJson) {
            if (handle is BaselineHandle.PlantBaseline) {
                return StepPlantAndCompare(handle, scan, plcPeriodNs, srcMap, stAfter, prevInputsJson, prevOutputsJson, null);
            }
            return StepPureLogicAndCompare(handle, scan, plcPeriodNs, srcMap, stAfter, prevInputsJson, prevOutputsJson, null);
        }

        /// <summary>
        /// One PLC output checked against a plant channel. It holds the channel, the PLC symbol,
        /// the port's value type, and a safe and a release value that DivergentOutputFinder uses to
        /// excuse one pattern of mismatch. Equality, hashing and ordering are structural over all
        /// five fields.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class BaselineOutputPort : IEquatable<BaselineOutputPort>, global::System.Collections.IStructuralEquatable, global::System.IComparable<BaselineOutputPort>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            internal readonly string plantChannel;
            internal readonly string plcSymbol;
            internal readonly PlantPortType valueType;
            internal readonly PlantValue safeValue;
            internal readonly PlantValue releaseValue;
            /// <summary>
            /// Fields are stored as given; nothing here checks that safeValue and releaseValue have
            /// the case valueType declares.
            /// </summary>
            internal BaselineOutputPort(string plantChannel, string plcSymbol, PlantPortType valueType, PlantValue safeValue, PlantValue releaseValue)
            {
                this.plantChannel = plantChannel;
                this.plcSymbol = plcSymbol;
                this.valueType = valueType;
                this.safeValue = safeValue;
                this.releaseValue = releaseValue;
            }

            internal string PlantChannel => this.plantChannel;
            internal string PlcSymbol => this.plcSymbol;
            internal PlantPortType ValueType => this.valueType;
            internal PlantValue SafeValue => this.safeValue;
            internal PlantValue ReleaseValue => this.releaseValue;

            /// <summary>
            /// Formats the record through the F# "%+A" structured printer rather than listing
            /// fields by hand.
            /// </summary>
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BaselineOutputPort, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<BaselineOutputPort, string>, Unit, string, string, BaselineOutputPort>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by plantChannel first, using ordinal comparison. A negative result returns at
            /// once. Zero or positive goes to ComparePortFields, which returns a positive result
            /// unchanged and otherwise breaks the tie on the remaining fields. A null argument
            /// sorts first, giving 1.
            /// </summary>
            public int CompareTo(BaselineOutputPort obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = string.CompareOrdinal(this.plantChannel, obj.plantChannel);
                        if (num < 0)
                        {
                            return num;
                        }
                        else
                        {
                            return DsSilsBaseline.ComparePortFields(this, obj, num, null);
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            /// <summary>
            /// The cast throws InvalidCastException when obj is not a port. A null obj passes the
            /// cast and compares as less than this, giving 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((BaselineOutputPort)obj);
            }

            /// <summary>
            /// Structural comparison with the caller's comparer. ComparePortFieldsWith checks all
            /// five fields in the same order as the typed overload and passes comp for the value
            /// fields only.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var objTemp = (BaselineOutputPort)obj;
                if (this != null)
                {
                    if (objTemp != null)
                    {
                        return DsSilsBaseline.ComparePortFieldsWith(comp, this, objTemp, null);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (objTemp != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            /// <summary>
            /// Mixes the field hashes from last to first, releaseValue through plantChannel. Each
            /// step adds the fixed constant, the field's hash, and num shifted left by 6 plus num
            /// shifted right by 2. Null strings hash as 0. Every field compared by Equals enters
            /// the hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    var num = 0;
                    num = -1640531527 + (this.releaseValue.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + (this.safeValue.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + (this.valueType.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + ((this.plcSymbol == null ? 0 : this.plcSymbol.GetHashCode()) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + ((this.plantChannel == null ? 0 : this.plantChannel.GetHashCode()) + (((num << 6) + (num >> 2))));
                    return num;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Uses the generic F# equality comparer, so it agrees with
            /// GetHashCode(IEqualityComparer) called with that comparer.
            /// </summary>
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field-by-field equality with comp, stopping at the first difference. Strings are
            /// compared by ordinal string.Equals and the three value fields through comp.
            /// </summary>
            internal bool Equals(BaselineOutputPort obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.plantChannel, obj.plantChannel))
                        {
                            if (string.Equals(this.plcSymbol, obj.plcSymbol))
                            {
                                if (this.valueType.Equals((object)obj.valueType, comp))
                                {
                                    if (this.safeValue.Equals((object)obj.safeValue, comp))
                                    {
                                        return this.releaseValue.Equals((object)obj.releaseValue, comp);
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
                    return obj == null;
                }
            }

            /// <summary>
            /// Any object that is not a BaselineOutputPort, null included, is unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var tmpObj = this;
                BaselineOutputPort y = obj as BaselineOutputPort;
                if (y != null)
                {
                    return tmpObj.Equals(y, comp);
                }
                return false;
            }

            /// <summary>
            /// Same field order as the comparer overload, but each value field uses its own Equals.
            /// For plant values that is exact equality, unlike plantValEquals, which allows a
            /// tolerance for floats.
            /// </summary>
            public bool Equals(BaselineOutputPort obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.plantChannel, obj.plantChannel))
                        {
                            if (string.Equals(this.plcSymbol, obj.plcSymbol))
                            {
                                if (this.valueType.Equals(obj.valueType))
                                {
                                    if (this.safeValue.Equals(obj.safeValue))
                                    {
                                        return this.releaseValue.Equals(obj.releaseValue);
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
                    return obj == null;
                }
            }

            public override sealed bool Equals(object obj)
            {
                BaselineOutputPort y = obj as BaselineOutputPort;
                if (y != null)
                {
                    return this.Equals(y);
                }
                return false;
            }
        }

        /// <summary>
        /// State for the plant path. It holds the machine that StepPlantAndCompare reads or steps
        /// once per scan, a SilsProgram, and the output ports to compare in list order. Unlike the
        /// other two records here, it supports equality and hashing but no ordering.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class PlantBaselineHandle : IEquatable<PlantBaselineHandle>, global::System.Collections.IStructuralEquatable
        {
            internal readonly SilsRuntime.Machine machine;
            internal readonly SilsProgram program;
            internal readonly FSharpList<BaselineOutputPort> outputs;
            internal PlantBaselineHandle(SilsRuntime.Machine machine, SilsProgram program, FSharpList<BaselineOutputPort> outputs)
            {
                this.machine = machine;
                this.program = program;
                this.outputs = outputs;
            }

            internal SilsRuntime.Machine Machine => this.machine;
            internal SilsProgram Program => this.program;
            internal FSharpList<BaselineOutputPort> Outputs => this.outputs;

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantBaselineHandle, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PlantBaselineHandle, string>, Unit, string, string, PlantBaselineHandle>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Mixes outputs, then program, then machine, with the same shift-and-add steps as the
            /// port record; the machine goes through the generic F# hash with comp.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    var num = 0;
                    num = -1640531527 + (this.outputs.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + (this.program.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<SilsRuntime.Machine>(comp, this.machine) + (((num << 6) + (num >> 2))));
                    return num;
                }
                else
                {
                    return 0;
                }
            }

            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equal when machine (generic equality with comp), program and outputs all match,
            /// checked in that order.
            /// </summary>
            internal bool Equals(PlantBaselineHandle obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<SilsRuntime.Machine>(comp, this.machine, obj.machine))
                        {
                            if (this.program.Equals((object)obj.program, comp))
                            {
                                return this.outputs.Equals((object)obj.outputs, comp);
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
                    return obj == null;
                }
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                var tmpObj = this;
                PlantBaselineHandle y = obj as PlantBaselineHandle;
                if (y != null)
                {
                    return tmpObj.Equals(y, comp);
                }
                return false;
            }

            /// <summary>
            /// Uses equality-relation semantics for the machine and the output list, under which a
            /// NaN float equals itself; plantValEquals treats NaN as unequal.
            /// </summary>
            public bool Equals(PlantBaselineHandle obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<SilsRuntime.Machine>(this.machine, obj.machine))
                        {
                            if (this.program.Equals(obj.program))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<BaselineOutputPort>>(this.outputs, obj.outputs);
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
                    return obj == null;
                }
            }

            public override sealed bool Equals(object obj)
            {
                PlantBaselineHandle y = obj as PlantBaselineHandle;
                if (y != null)
                {
                    return this.Equals(y);
                }
                return false;
            }
        }

        /// <summary>
        /// State for the pure-logic path. It holds the IR being replayed, the entry work's id, the
        /// (work, GOING symbol, FINISH symbol) triples in IR work order, and a mutable cell with
        /// the current scan state. The fields are readonly, but every StepPureLogicAndCompare call
        /// replaces the cell's contents. Anyone holding this handle or the same cell sees each
        /// step.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class PureLogicBaselineHandle : IEquatable<PureLogicBaselineHandle>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PureLogicBaselineHandle>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            internal readonly ControlProjectIr ir;
            internal readonly string entryWorkId;
            internal readonly FSharpList<Tuple<IrWork, string, string>> workSymbols;
            internal readonly FSharpRef<ScanState> stateRef;
            internal PureLogicBaselineHandle(ControlProjectIr ir, string entryWorkId, FSharpList<Tuple<IrWork, string, string>> workSymbols, FSharpRef<ScanState> stateRef)
            {
                this.ir = ir;
                this.entryWorkId = entryWorkId;
                this.workSymbols = workSymbols;
                this.stateRef = stateRef;
            }

            internal ControlProjectIr Ir => this.ir;
            internal string EntryWorkId => this.entryWorkId;
            internal FSharpList<Tuple<IrWork, string, string>> WorkSymbols => this.workSymbols;
            internal FSharpRef<ScanState> StateRef => this.stateRef;

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PureLogicBaselineHandle, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PureLogicBaselineHandle, string>, Unit, string, string, PureLogicBaselineHandle>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Delegates to ComparePureLogicHandles, which also handles a null argument by
            /// returning 1.
            /// </summary>
            public int CompareTo(PureLogicBaselineHandle obj)
            {
                if (this != null)
                {
                    return DsSilsBaseline.ComparePureLogicHandles(this, obj, null);
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            public int CompareTo(object obj)
            {
                return this.CompareTo((PureLogicBaselineHandle)obj);
            }

            /// <summary>
            /// Same ordering as ComparePureLogicHandles, except that the IR, the symbol list and
            /// the state cell go through the given comparer; entryWorkId stays ordinal.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var objTemp = (PureLogicBaselineHandle)obj;
                if (this != null)
                {
                    if (objTemp != null)
                    {
                        var tupledArg = new Tuple<ControlProjectIr, string, FSharpList<Tuple<IrWork, string, string>>, FSharpRef<ScanState>>(this.ir, this.entryWorkId, this.workSymbols, this.stateRef);
                        var tupledArg2 = new Tuple<ControlProjectIr, string, FSharpList<Tuple<IrWork, string, string>>, FSharpRef<ScanState>>(objTemp.ir, objTemp.entryWorkId, objTemp.workSymbols, objTemp.stateRef);
                        var num = tupledArg.Item1.CompareTo(tupledArg2.Item1, comp);
                        if (num < 0)
                        {
                            return num;
                        }
                        else if (num > 0)
                        {
                            return num;
                        }
                        else
                        {
                            num = string.CompareOrdinal(tupledArg.Item2, tupledArg2.Item2);
                            if (num < 0)
                            {
                                return num;
                            }
                            else if (num > 0)
                            {
                                return num;
                            }
                            else
                            {
                                num = tupledArg.Item3.CompareTo(tupledArg2.Item3, comp);
                                if (num < 0)
                                {
                                    return num;
                                }
                                else if (num > 0)
                                {
                                    return num;
                                }
                                else
                                {
                                    return tupledArg.Item4.CompareTo(tupledArg2.Item4, comp);
                                }
                            }
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (objTemp != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            /// <summary>
            /// Hashes stateRef, workSymbols, entryWorkId and ir in that order, with the same mixing
            /// as the port record. Because stateRef takes part, a handle's hash depends on the scan
            /// state in the cell at the moment of the call.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    var num = 0;
                    num = -1640531527 + (this.stateRef.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + (this.workSymbols.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + ((this.entryWorkId == null ? 0 : this.entryWorkId.GetHashCode()) + (((num << 6) + (num >> 2))));
                    num = -1640531527 + (this.ir.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    return num;
                }
                else
                {
                    return 0;
                }
            }

            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The tuples only pair the fields. Comparison runs through ir, entryWorkId,
            /// workSymbols and the state cell, stopping at the first difference.
            /// </summary>
            internal bool Equals(PureLogicBaselineHandle obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        var tupledArg = new Tuple<ControlProjectIr, string, FSharpList<Tuple<IrWork, string, string>>, FSharpRef<ScanState>>(this.ir, this.entryWorkId, this.workSymbols, this.stateRef);
                        var tupledArg2 = new Tuple<ControlProjectIr, string, FSharpList<Tuple<IrWork, string, string>>, FSharpRef<ScanState>>(obj.ir, obj.entryWorkId, obj.workSymbols, obj.stateRef);
                        if (tupledArg.Item1.Equals((object)tupledArg2.Item1, comp))
                        {
                            if (string.Equals(tupledArg.Item2, tupledArg2.Item2))
                            {
                                if (tupledArg.Item3.Equals((object)tupledArg2.Item3, comp))
                                {
                                    return tupledArg.Item4.Equals((object)tupledArg2.Item4, comp);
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
                    return obj == null;
                }
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                var tmpObj = this;
                PureLogicBaselineHandle y = obj as PureLogicBaselineHandle;
                if (y != null)
                {
                    return tmpObj.Equals(y, comp);
                }
                return false;
            }

            /// <summary>
            /// Uses equality-relation semantics for the symbol list and the state cell, while ir
            /// uses its own Equals.
            /// </summary>
            public bool Equals(PureLogicBaselineHandle obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (this.ir.Equals(obj.ir))
                        {
                            if (string.Equals(this.entryWorkId, obj.entryWorkId))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<IrWork, string, string>>>(this.workSymbols, obj.workSymbols))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpRef<ScanState>>(this.stateRef, obj.stateRef);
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
                    return obj == null;
                }
            }

            public override sealed bool Equals(object obj)
            {
                PureLogicBaselineHandle y = obj as PureLogicBaselineHandle;
                if (y != null)
                {
                    return this.Equals(y);
                }
                return false;
            }
        }

        /// <summary>
        /// Union of the two baseline kinds, with Tag 0 for PlantBaseline and Tag 1 for
        /// PureLogicBaseline. stepAndCompare tests the case, and each step function casts to the
        /// case it expects.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        internal abstract class BaselineHandle : IEquatable<BaselineHandle>, global::System.Collections.IStructuralEquatable
        {
            internal BaselineHandle()
            {
            }

            internal static BaselineHandle NewPlantBaseline(PlantBaselineHandle item)
            {
                return new PlantBaseline(item);
            }

            internal bool IsPlantBaseline => this is PlantBaseline;

            internal static BaselineHandle NewPureLogicBaseline(PureLogicBaselineHandle item)
            {
                return new PureLogicBaseline(item);
            }

            internal bool IsPureLogicBaseline => this is PureLogicBaseline;

            /// <summary>
            /// Derived from the runtime type: 1 for PureLogicBaseline and 0 otherwise.
            /// </summary>
            internal int Tag => this is PureLogicBaseline ? 1 : 0;

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BaselineHandle, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<BaselineHandle, string>, Unit, string, string, BaselineHandle>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Seeds the mix with the tag, 0 or 1, before adding the payload's hash, so the case
            /// itself takes part in the hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var num = 0;
                if (this is PlantBaseline plantBaseline)
                {
                    num = 0;
                    num = -1640531527 + (plantBaseline.item.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                    return num;
                }
                // Anything that is not PlantBaseline is cast to PureLogicBaseline.
                var pureLogicBaseline = (PureLogicBaseline)this;
                num = 1;
                num = -1640531527 + (pureLogicBaseline.item.GetHashCode(comp) + (((num << 6) + (num >> 2))));
                return num;
            }

            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tags are compared first, so the cast of obj below is to the same case as this.
            /// </summary>
            internal bool Equals(BaselineHandle obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                if (this.Tag != obj.Tag)
                {
                    return false;
                }
                if (this is PlantBaseline plantBaseline)
                {
                    return plantBaseline.item.Equals(((PlantBaseline)obj).item, comp);
                }
                return ((PureLogicBaseline)this).item.Equals(((PureLogicBaseline)obj).item, comp);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                BaselineHandle y = obj as BaselineHandle;
                if (y != null)
                {
                    return this.Equals(y, comp);
                }
                return false;
            }

            public bool Equals(BaselineHandle obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (this.Tag != obj.Tag)
                {
                    return false;
                }
                if (this is PlantBaseline plantBaseline)
                {
                    return plantBaseline.item.Equals(((PlantBaseline)obj).item);
                }
                return ((PureLogicBaseline)this).item.Equals(((PureLogicBaseline)obj).item);
            }

            public override sealed bool Equals(object obj)
            {
                BaselineHandle y = obj as BaselineHandle;
                if (y != null)
                {
                    return this.Equals(y);
                }
                return false;
            }

            /// <summary>
            /// Case holding a plant baseline; StepPlantAndCompare reads its payload.
            /// </summary>
            internal class PlantBaseline : BaselineHandle
            {
                internal readonly PlantBaselineHandle item;

                internal PlantBaseline(PlantBaselineHandle item)
                {
                    this.item = item;
                }

                internal PlantBaselineHandle Item => this.item;
            }

            /// <summary>
            /// Case holding a pure-logic baseline such as the one BuildBaselineHandle returns.
            /// </summary>
            internal class PureLogicBaseline : BaselineHandle
            {
                internal readonly PureLogicBaselineHandle item;

                internal PureLogicBaseline(PureLogicBaselineHandle item)
                {
                    this.item = item;
                }

                internal PureLogicBaselineHandle Item => this.item;
            }
        }

        /// <summary>
        /// Predicate for BuildBaselineHandle: true for an input variable with a present, non-blank
        /// address, unless its role is COMMAND_INPUT, MODE_INPUT, INPUT_VALID or LATCH_RESUME_TOK.
        /// All tests are case-sensitive, so direction "Input" does not count. For example, an input
        /// with role SENSOR and address "%IX0.0" matches. The same address with role MODE_INPUT
        /// does not, and neither does an address of only spaces.
        /// </summary>
        internal sealed class InputAddressFilter : FSharpFunc<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec, bool>
        {
            /// <summary>
            /// Holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly InputAddressFilter Instance = new InputAddressFilter();

            internal InputAddressFilter()
            {
            }

            public override bool Invoke(global::Melronor.Codegen.TypedPlcIr.PlcVarSpec v)
            {
                if (string.Equals(v.Direction, "input") && !string.Equals(v.Role, "COMMAND_INPUT") && !string.Equals(v.Role, "MODE_INPUT") && !string.Equals(v.Role, "INPUT_VALID") && !string.Equals(v.Role, "LATCH_RESUME_TOK"))
                {
                    var address = v.AddressOpt;
                    if (address == null)
                    {
                        return false;
                    }
                    return !string.IsNullOrWhiteSpace(address.Value);
                }
                return false;
            }
        }

        /// <summary>
        /// True for a work with at least one call binding; any such work keeps BuildBaselineHandle
        /// from creating a pure-logic baseline.
        /// </summary>
        internal sealed class CallBindingFilter : FSharpFunc<IrWork, bool>
        {
            internal static readonly CallBindingFilter Instance = new CallBindingFilter();

            internal CallBindingFilter()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return !w.CallBindings.IsEmpty;
            }
        }

        /// <summary>
        /// Finds the GOING variable owned by the captured work. The role must be exactly "GOING"
        /// and OwnerWorkId must equal work.Id, both compared ordinally and case-sensitively.
        /// ListModule.TryFind keeps only the first match, so a second GOING variable for the same
        /// work is never consulted.
        /// </summary>
        internal sealed class GoingWorkMatcher : FSharpFunc<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec, bool>
        {
            public IrWork work;

            internal GoingWorkMatcher(IrWork work)
            {
                this.work = work;
            }

            public override bool Invoke(global::Melronor.Codegen.TypedPlcIr.PlcVarSpec v)
            {
                if (string.Equals(v.Role, "GOING"))
                {
                    return string.Equals(v.OwnerWorkId, work.Id);
                }
                return false;
            }
        }

        /// <summary>
        /// Counterpart of GoingWorkMatcher for the FINISH role, with the same exact-match and
        /// first-match rules.
        /// </summary>
        internal sealed class FinishWorkMatcher : FSharpFunc<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec, bool>
        {
            public IrWork work;

            internal FinishWorkMatcher(IrWork work)
            {
                this.work = work;
            }

            public override bool Invoke(global::Melronor.Codegen.TypedPlcIr.PlcVarSpec v)
            {
                if (string.Equals(v.Role, "FINISH"))
                {
                    return string.Equals(v.OwnerWorkId, work.Id);
                }
                return false;
            }
        }

        /// <summary>
        /// Fold step that builds the (work, GOING name, FINISH name) list. Once the accumulator is
        /// None it stays None, and a work lacking either variable turns Some into None. The fold
        /// therefore succeeds only if every work has both. Each step searches the whole variable
        /// list twice, so the cost grows with works times variables.
        /// </summary>
        internal sealed class WorkSymbolFolder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<FSharpOption<FSharpList<Tuple<IrWork, string, string>>>, IrWork, FSharpOption<FSharpList<Tuple<IrWork, string, string>>>>
        {
            public FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> variables;

            internal WorkSymbolFolder(FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> variables)
            {
                this.variables = variables;
            }

            public override FSharpOption<FSharpList<Tuple<IrWork, string, string>>> Invoke(FSharpOption<FSharpList<Tuple<IrWork, string, string>>> accOpt, IrWork w)
            {
                if (accOpt == null)
                {
                    return null;
                }
                var acc = accOpt.Value;
                var goingVar = ListModule.TryFind<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>(new GoingWorkMatcher(w), variables);
                var finishVar = ListModule.TryFind<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>(new FinishWorkMatcher(w), variables);
                if (goingVar != null && finishVar != null)
                {
                    return FSharpOption<FSharpList<Tuple<IrWork, string, string>>>.Some(FSharpList<Tuple<IrWork, string, string>>.Cons(new Tuple<IrWork, string, string>(w, goingVar.Value.Name, finishVar.Value.Name), acc));
                }
                return null;
            }
        }

        /// <summary>
        /// Maps a channel binding to its optional plant channel name. A binding without one gives
        /// None, so with List.choose only bound channel names remain.
        /// </summary>
        internal sealed class PlantChannelSelector : FSharpFunc<IoChannelBindingV2, FSharpOption<string>>
        {
            internal static readonly PlantChannelSelector Instance = new PlantChannelSelector();

            internal PlantChannelSelector()
            {
            }

            public override FSharpOption<string> Invoke(IoChannelBindingV2 ch)
            {
                return ch.PlantChannel;
            }
        }

        /// <summary>
        /// True when a plant port's channel is in the captured set of bound plant channel names,
        /// matched as exact strings.
        /// </summary>
        internal sealed class BoundPortFilter : FSharpFunc<PlantPort, bool>
        {
            public FSharpSet<string> boundPlantChannels;

            internal BoundPortFilter(FSharpSet<string> boundPlantChannels)
            {
                this.boundPlantChannels = boundPlantChannels;
            }

            public override bool Invoke(PlantPort pt)
            {
                return boundPlantChannels.Contains(pt.Channel);
            }
        }

        /// <summary>
        /// True when at least one of a plant program's ports is on a bound channel; an empty port
        /// list gives false.
        /// </summary>
        internal sealed class BoundProgramFilter : FSharpFunc<PlantProgram, bool>
        {
            public FSharpSet<string> boundPlantChannels;

            internal BoundProgramFilter(FSharpSet<string> boundPlantChannels)
            {
                this.boundPlantChannels = boundPlantChannels;
            }

            public override bool Invoke(PlantProgram p)
            {
                return ListModule.Exists<PlantPort>(new BoundPortFilter(boundPlantChannels), p.Ports);
            }
        }

        /// <summary>
        /// Keeps only output-direction bindings that name a plant channel, pairing the channel name
        /// with the binding. Input bindings and unbound outputs give None.
        /// </summary>
        internal sealed class OutputBindingSelector : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, IoChannelBindingV2>>>
        {
            internal static readonly OutputBindingSelector Instance = new OutputBindingSelector();

            internal OutputBindingSelector()
            {
            }

            public override FSharpOption<Tuple<string, IoChannelBindingV2>> Invoke(IoChannelBindingV2 ch)
            {
                var plantChannel = ch.PlantChannel;
                if (ch.Direction.IsIoDirOutput && plantChannel != null)
                {
                    return FSharpOption<Tuple<string, IoChannelBindingV2>>.Some(new Tuple<string, IoChannelBindingV2>(plantChannel.Value, ch));
                }
                return null;
            }
        }

        /// <summary>
        /// Compares one work's model phase with the PLC bits. GOING is expected true exactly when
        /// the phase is Going, and FINISH exactly when it is Finish; any other phase expects both
        /// false. GOING is checked first, so when both differ only GOING is reported. For example,
        /// phase Finish with GOING true and FINISH true reports GOING, expected false, written
        /// true.
        /// </summary>
        internal sealed class PhaseDivergenceFinder : FSharpFunc<Tuple<IrWork, string, string>, FSharpOption<Tuple<IrWork, string, bool, bool>>>
        {
            public FSharpMap<string, ScalarValue> stAfter;
            public ScanState nextState;

            internal PhaseDivergenceFinder(FSharpMap<string, ScalarValue> stAfter, ScanState nextState)
            {
                this.stAfter = stAfter;
                this.nextState = nextState;
            }

            public override FSharpOption<Tuple<IrWork, string, bool, bool>> Invoke(Tuple<IrWork, string, string> tupledArg)
            {
                IrWork work = tupledArg.Item1;
                string goingSymbol = tupledArg.Item2;
                string finishSymbol = tupledArg.Item3;
                // Looks the work up by id in the stepped state's works map; the F# map indexer
                // throws KeyNotFoundException if there is no entry for that id.
                var phase = nextState.works[work.Id].phaseValue;
                bool expectGoing = phase.Equals(global::Melronor.Core.Phase.Going, LanguagePrimitives.GenericEqualityComparer);
                bool expectFinish = phase.Equals(global::Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
                bool writtenGoing = DsSilsBaseline.IsTrueInState(stAfter, goingSymbol);
                bool writtenFinish = DsSilsBaseline.IsTrueInState(stAfter, finishSymbol);
                if (expectGoing != writtenGoing)
                {
                    return FSharpOption<Tuple<IrWork, string, bool, bool>>.Some(new Tuple<IrWork, string, bool, bool>(work, goingSymbol, expectGoing, writtenGoing));
                }
                if (expectFinish != writtenFinish)
                {
                    return FSharpOption<Tuple<IrWork, string, bool, bool>>.Some(new Tuple<IrWork, string, bool, bool>(work, finishSymbol, expectFinish, writtenFinish));
                }
                return null;
            }
        }

        /// <summary>
        /// Decides whether one output port diverges between the model frame and the PLC. The port
        /// is skipped when the frame has no value for its channel or the PLC value is missing or of
        /// the wrong kind. It is also skipped when the two values are equal by plantValEquals. The
        /// last skip is when the channel has no WriterMap entry while the model shows the safe
        /// value and the PLC the release value. With safe false and release true, model false
        /// against PLC true diverges only if WriterMap has the channel.
        /// </summary>
        internal sealed class DivergentOutputFinder : FSharpFunc<BaselineOutputPort, FSharpOption<Tuple<BaselineOutputPort, PlantValue, PlantValue>>>
        {
            public FSharpMap<string, ScalarValue> stAfter;
            public SilsFrame mFrame;

            internal DivergentOutputFinder(FSharpMap<string, ScalarValue> stAfter, SilsFrame mFrame)
            {
                this.stAfter = stAfter;
                this.mFrame = mFrame;
            }

            public override FSharpOption<Tuple<BaselineOutputPort, PlantValue, PlantValue>> Invoke(BaselineOutputPort op)
            {
                PlantValue modelValue;
                // TryGetValue leaves modelValue at its default when the channel is absent;
                // hasModelValue guards every later use.
                bool hasModelValue = mFrame.frameControl.OutputValues.TryGetValue(op.plantChannel, out modelValue);
                var observedOpt = DsSilsBaseline.observedPlcValue(stAfter, op);
                if (hasModelValue && observedOpt != null)
                {
                    PlantValue observed = observedOpt.Value;
                    if (DsSilsBaseline.plantValEquals(modelValue, observed))
                    {
                        return null;
                    }
                    // All three conditions must hold for the exemption; if the channel has a
                    // WriterMap entry, any unequal pair is reported.
                    if (!mFrame.frameControl.WriterMap.ContainsKey(op.plantChannel) && DsSilsBaseline.plantValEquals(modelValue, op.safeValue) && DsSilsBaseline.plantValEquals(observed, op.releaseValue))
                    {
                        return null;
                    }
                    return FSharpOption<Tuple<BaselineOutputPort, PlantValue, PlantValue>>.Some(new Tuple<BaselineOutputPort, PlantValue, PlantValue>(op, modelValue, observed));
                }
                return null;
            }
        }
    }
}
