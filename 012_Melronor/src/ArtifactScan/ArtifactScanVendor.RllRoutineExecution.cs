/*
 * Runs Logix RLL ladder logic and the TIA network pins wired into it. ParseRllNodes turns ladder
 * text into instruction and branch nodes, using a cursor that it shares with SkipWhitespace and
 * with its own recursive calls. execRllRoutine then runs the rungs of a routine in order, and the
 * rungs read and write tags in dictionaries that are changed in place, through ResolveOperand and
 * WriteTag. ReadBoolPin and WritePinAndPropagate carry values between network pins and the symbols
 * wired to them. LockstepDivergence values get a field-by-field ordering and a matching hash,
 * scalarEquals compares floating values within a tolerance, and the small closure classes apply
 * curried printf formatters that build fault messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        /// <summary>
        /// Reads a BOOL input of a network part. An unwired pin yields defaultVal and never touches
        /// the environments. A wired pin is resolved by ResolveTiaWireSource with a BOOL type hint,
        /// and an error from that resolver is returned unchanged. A result that is not boolean
        /// becomes a TypeMismatchFault that names the pin.
        /// </summary>
        internal static FSharpResult<bool, ArtifactScanFault> ReadBoolPin(Dictionary<string, ScalarValue> globalEnv, Dictionary<string, ScalarValue> localEnv, bool isGlobalScope, TiaFlgNetUnit u, Dictionary<Tuple<int, string>, ScalarValue> pinOutVals, int partUid, string pinName, bool defaultVal)
        {
            FSharpOption<TiaWireSrc> tiaWireSrcOption = MapModule.TryFind<Tuple<int, string>, TiaWireSrc>(new Tuple<int, string>(partUid, pinName), u.PinSourceMap);
            TiaWireSrc tiaWireSrc;
            // An F# option arrives as null when it is None, so null here means PinSourceMap has no
            // source for this pin.
            if (!(tiaWireSrcOption == null))
            {
                tiaWireSrc = tiaWireSrcOption.Value;
            }
            else
            {
                return FSharpResult<bool, ArtifactScanFault>.NewOk(defaultVal);
            }
            FSharpResult<ScalarValue, ArtifactScanFault> fSharpResult = ArtifactScanVendor.ResolveTiaWireSource(globalEnv, localEnv, isGlobalScope, u, pinOutVals, tiaWireSrc, FSharpOption<string>.Some("BOOL"));
            FSharpResult<bool, ArtifactScanFault> error;
            if (!fSharpResult.IsError)
            {
                if (!fSharpResult.ResultValue.IsBooleanValue)
                {
                    ScalarValue scalarValue = fSharpResult.ResultValue;
                    FSharpFunc<string, FSharpFunc<ScalarValue, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<ScalarValue, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<ScalarValue, string>>, Unit, string, string, Tuple<string, ScalarValue>>("TIA pin %s must be BOOL, got %A"));
                    // StringToScalarFormatFactory adapts the curried printf result, so InvokeFast
                    // can apply the pin name and then the value in a single call.
                    return FSharpResult<bool, ArtifactScanFault>.NewError(ArtifactScanFault.NewTypeMismatchFault(FSharpFunc<string, ScalarValue>.InvokeFast<string>(new ArtifactScanVendor.StringToScalarFormatFactory(fSharpFunc), pinName, scalarValue)));
                }
                else
                {
                    ScalarValue.BooleanValue booleanValue = (ScalarValue.BooleanValue)fSharpResult.ResultValue;
                    return FSharpResult<bool, ArtifactScanFault>.NewOk(booleanValue.Item);
                }
            }
            else
            {
                error = FSharpResult<bool, ArtifactScanFault>.NewError(fSharpResult.ErrorValue);
            }
            return error;
        }

        /// <summary>
        /// Stores sv as the output of pin (partUid, pinName), then pushes the same value to each
        /// sink that IdentSinkMap lists for that pin. Only sinks whose access spec is a TiaSymbol
        /// are assigned, through AssignTiaSymbol. A sink with no spec, or with another kind of
        /// spec, is skipped without any error.
        /// </summary>
        internal static void WritePinAndPropagate(Dictionary<string, ScalarValue> globalEnv, FSharpMap<string, string> globalTypes, Dictionary<string, ScalarValue> localEnv, FSharpMap<string, string> localTypes, bool isGlobalScope, FSharpOption<List<string>> writtenOpt, TiaFlgNetUnit u, Dictionary<Tuple<int, string>, ScalarValue> pinOutVals, int partUid, string pinName, ScalarValue sv)
        {
            // This write happens first and always, so parts that read this pin through pinOutVals
            // see the value even when no symbol sink exists. A second write to the same pin
            // overwrites the first.
            pinOutVals[new Tuple<int, string>(partUid, pinName)] = sv;
            FSharpOption<FSharpList<int>> pinListOption = MapModule.TryFind<Tuple<int, string>, FSharpList<int>>(new Tuple<int, string>(partUid, pinName), u.IdentSinkMap);
            if (pinListOption == null)
            {
                return;
            }
            FSharpList<int> pinList = pinListOption.Value;
            FSharpList<int> pinList_ = pinList;
            for (; ; )
            {
                // An F# list cell with a null tail is the empty list, which ends the walk, and
                // HeadOrDefault is read only after that check.
                FSharpList<int> fSharpList = pinList_.TailOrNull;
                if (fSharpList == null)
                {
                    break;
                }
                int item = pinList_.HeadOrDefault;
                FSharpOption<TiaAccessSpec> tiaAccessSpecOption = MapModule.TryFind<int, TiaAccessSpec>(item, u.AccessSpecs);
                if (tiaAccessSpecOption != null)
                {
                    FSharpOption<TiaAccessSpec> fSharpOption = tiaAccessSpecOption;
                    if (fSharpOption.Value.IsTiaSymbol)
                    {
                        var tiaSymbol = fSharpOption.Value;
                        string sym = ((ArtifactScanVendor.TiaAccessSpec.TiaSymbol)tiaSymbol)._symName;
                        ArtifactScanVendor.AssignTiaSymbol(globalEnv, globalTypes, localEnv, localTypes, isGlobalScope, writtenOpt, sym, sv);
                    }
                }
                pinList_ = fSharpList;
            }
        }

        /// <summary>
        /// Moves the shared cursor past whitespace and semicolons, so ';' acts only as a separator
        /// and the parser never sees it. The cursor is left on the first other character, or at n.
        /// </summary>
        internal static void SkipWhitespace(string s, int n, FSharpRef<int> pos, Unit unitVar0)
        {
            while (pos.contents < n && (char.IsWhiteSpace(s[pos.contents]) || s[pos.contents] == ';'))
            {
                pos.contents = pos.contents + 1;
            }
        }

        /// <summary>
        /// Parses one sequence of nodes starting at pos, sharing that cursor with recursive calls
        /// for branches. It stops at end of input, ',' or ']' without consuming them, so the caller
        /// that opened a branch decides what they mean. Example: "XIC(A)[OTE(B),OTE(C)]" gives
        /// RInstr("XIC",["A"]) and then RBranch([[RInstr("OTE",["B"])],[RInstr("OTE",["C"])]]).
        /// </summary>
        internal static FSharpList<RllNode> ParseRllNodes(string s, int n, FSharpRef<int> pos, Unit unitVar0)
        {
            var nodes = new List<RllNode>();
            bool doneLoop = true;
            while (pos.contents < n && doneLoop)
            {
                ArtifactScanVendor.SkipWhitespace(s, n, pos, null);
                if (pos.contents >= n || s[pos.contents] == ',' || s[pos.contents] == ']')
                {
                    doneLoop = false;
                }
                else
                {
                    // '[' opens a branch. Each leg is parsed as its own sequence, legs are
                    // separated by ',' and the branch closes at ']'. If a leg is cut off by end of
                    // input, the branch keeps the legs read so far.
                    if (s[pos.contents] == '[')
                    {
                        pos.contents = pos.contents + 1;
                        var branches = new List<FSharpList<RllNode>>();
                        bool doneBranch = true;
                        while (pos.contents < n && doneBranch)
                        {
                            // A leg may itself hold brackets, and each nested branch recurses
                            // through this call.
                            branches.Add(ArtifactScanVendor.ParseRllNodes(s, n, pos, null));
                            ArtifactScanVendor.SkipWhitespace(s, n, pos, null);
                            if (pos.contents < n && s[pos.contents] == ',')
                            {
                                pos.contents = pos.contents + 1;
                            }
                            else if (pos.contents < n && s[pos.contents] == ']')
                            {
                                pos.contents = pos.contents + 1;
                                doneBranch = false;
                            }
                            else
                            {
                                doneBranch = false;
                            }
                        }
                        nodes.Add(RllNode.NewRBranch(SeqModule.ToList(branches)));
                    }
                    else
                    {
                        int startMnem = pos.contents;
                        // A mnemonic runs up to the first delimiter or whitespace. The whitespace
                        // skip that follows still lets "OTE (B)" attach its argument list to
                        // "OTE".
                        while (pos.contents < n && s[pos.contents] != '(' && s[pos.contents] != '[' && s[pos.contents] != ',' && s[pos.contents] != ']' && s[pos.contents] != ';' && !char.IsWhiteSpace(s[pos.contents]))
                        {
                            pos.contents = pos.contents + 1;
                        }
                        string mnem = s.Substring(startMnem, pos.contents - startMnem).Trim();
                        ArtifactScanVendor.SkipWhitespace(s, n, pos, null);
                        var args = new List<string>();
                        if (pos.contents < n && s[pos.contents] == '(')
                        {
                            pos.contents = pos.contents + 1;
                            // depth counts open parentheses and brackets, so a comma inside a
                            // nested call or an array subscript does not split arguments. For
                            // "MOV(Arr[1],B)", '[' raises depth to 2, ']' lowers it to 1, and the
                            // ',' at depth 1 gives ["Arr[1]","B"].
                            int depth = 1;
                            int argStart = pos.contents;
                            while (pos.contents < n && depth > 0)
                            {
                                char ch = s[pos.contents];
                                if (ch == '(' || ch == '[')
                                {
                                    depth = depth + 1;
                                    pos.contents = pos.contents + 1;
                                }
                                else if (ch == ']')
                                {
                                    // A ']' lowers depth but never below 1, so a bracket alone
                                    // cannot close the argument list and only ')' can bring depth
                                    // to 0.
                                    int tmp = depth - 1;
                                    int num;
                                    if (1 < tmp)
                                    {
                                        num = tmp;
                                    }
                                    else
                                    {
                                        num = 1;
                                    }
                                    depth = num;
                                    pos.contents = pos.contents + 1;
                                }
                                else if (ch == ')')
                                {
                                    depth = depth - 1;
                                    // At depth 0 the last argument is kept only if it is
                                    // non-empty, so "NOP()" has no arguments and "X(A,)" gives
                                    // ["A"]. A comma split keeps empty text, so "X(,B)" gives
                                    // ["","B"].
                                    if (depth == 0)
                                    {
                                        string arg = s.Substring(argStart, pos.contents - argStart).Trim();
                                        if (!string.Equals(arg, ""))
                                        {
                                            args.Add(arg);
                                        }
                                    }
                                    pos.contents = pos.contents + 1;
                                }
                                else if (ch == ',' && depth == 1)
                                {
                                    args.Add(s.Substring(argStart, pos.contents - argStart).Trim());
                                    pos.contents = pos.contents + 1;
                                    argStart = pos.contents;
                                }
                                else
                                {
                                    pos.contents = pos.contents + 1;
                                }
                            }
                        }
                        // An empty mnemonic, as when the node starts with '(', adds no node, and
                        // its argument text is consumed and dropped.
                        if (!string.Equals(mnem, ""))
                        {
                            nodes.Add(RllNode.NewRInstr(mnem, SeqModule.ToList(args)));
                        }
                    }
                }
            }
            return SeqModule.ToList(nodes);
        }

        /// <summary>
        /// These three properties read through to the regexes in
        /// PlantFeatures.VariableDeclarationPatterns under other names. Each get returns whatever
        /// that property returns at the time of the call.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex physicalPointPattern
        {
            get
            {
                return PlantFeatures.VariableDeclarationPatterns.LocalSlotDataPattern;
            }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex invalidSubscriptPointPattern
        {
            get
            {
                return PlantFeatures.VariableDeclarationPatterns.LocalSlotArrayPattern;
            }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex physicalBitPointPattern
        {
            get
            {
                return PlantFeatures.VariableDeclarationPatterns.LocalSlotIndexPattern;
            }
        }

        /// <summary>
        /// Resolves operand text to a value. A trimmed exact match in env comes first, then the
        /// text is parsed as a literal typed by dtHintOpt, and anything else is a
        /// MissingSymbolFault. Because env is checked first, a tag whose name also parses as a
        /// literal shadows that literal. Inside an AOI the message also names the owning AOI.
        /// </summary>
        internal static FSharpResult<ScalarValue, ArtifactScanFault> ResolveOperand(Dictionary<string, ScalarValue> env, bool isInsideAoi, string aoiOwnerName, FSharpOption<string> dtHintOpt, string rawOp)
        {
            string op = rawOp.Trim();
            ScalarValue sv = null;
            if (env.TryGetValue(op, out sv))
            {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(sv);
            }
            FSharpOption<ScalarValue> parsed = parseTypedLiteral(dtHintOpt, MapModule.Empty<string, int>(), op);
            if (!(parsed == null))
            {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(parsed.Value);
            }
            string msg;
            if (isInsideAoi)
            {
                FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AOI scope violation: undeclared tag '%s' inside AOI '%s'"));
                // AoiTagScopeFormatter adapts the curried printf, so InvokeFast applies the tag
                // name and then the AOI name.
                msg = FSharpFunc<string, string>.InvokeFast<string>(new ArtifactScanVendor.AoiTagScopeFormatter(fSharpFunc), op, aoiOwnerName);
            }
            else
            {
                msg = string.Concat("Undefined Logix RLL tag: ", op);
            }
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault(msg));
        }

        /// <summary>
        /// Writes sv to a tag that already exists, coerced to the declared type from envTypes. A
        /// tag missing from env is a MissingSymbolFault, so writes never create tags. The trimmed
        /// name is used for the check, the store and the log. Every successful write is appended to
        /// writtenOpt when one is given, so a tag written twice appears twice.
        /// </summary>
        internal static FSharpResult<Unit, ArtifactScanFault> WriteTag(Dictionary<string, ScalarValue> env, FSharpMap<string, string> envTypes, bool isInsideAoi, string aoiOwnerName, FSharpOption<List<string>> writtenOpt, string tag, ScalarValue sv)
        {
            string fullTag = tag.Trim();
            if (!env.ContainsKey(fullTag))
            {
                string msg;
                if (isInsideAoi)
                {
                    FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AOI scope violation: undeclared output tag '%s' inside AOI '%s'"));
                    msg = FSharpFunc<string, string>.InvokeFast<string>(new ArtifactScanVendor.AoiOutputScopeFormatter(fSharpFunc), fullTag, aoiOwnerName);
                }
                else
                {
                    msg = string.Concat("Undefined Logix RLL target tag: ", fullTag);
                }
                return FSharpResult<Unit, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault(msg));
            }
            // TryFind yields None when envTypes has no entry for the tag, and coerceToType then
            // gets no declared type.
            env[fullTag] = coerceToType(MapModule.TryFind<string, string>(fullTag, envTypes), sv);
            if (!(writtenOpt == null))
            {
                FSharpOption<List<string>> fSharpOption = writtenOpt;
                fSharpOption.Value.Add(fullTag);
            }
            return FSharpResult<Unit, ArtifactScanFault>.NewOk(null);
        }

        /// <summary>
        /// Runs the rungs in order against the shared env and passes one fault cell to every
        /// ExecRllRung call. The loop checks that cell before each rung, so the first fault stops
        /// the routine and later rungs never run. Returns that fault, or null (None) when all rungs
        /// finish. Tag writes made before the fault are not undone here.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
        internal static FSharpOption<ArtifactScanFault> execRllRoutine(FSharpMap<string, RllAoiDef> aoiDefs, FSharpMap<string, FSharpList<FSharpList<RllNode>>> routines, Dictionary<string, ScalarValue> env, FSharpMap<string, string> envTypes, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> aoiInstances, bool isInsideAoi, string aoiOwnerName, FSharpOption<List<string>> writtenOpt, FSharpList<FSharpList<RllNode>> rungs)
        {
            FSharpRef<FSharpOption<ArtifactScanFault>> fault = new FSharpRef<FSharpOption<ArtifactScanFault>>(null);
            FSharpList<FSharpList<RllNode>> rungs_ = rungs;
            // An empty F# list has a null tail, so this test also ends the loop after the last
            // rung.
            while (fault.contents == null && rungs_.TailOrNull != null)
            {
                FSharpList<RllNode> rung = rungs_.Head;
                rungs_ = rungs_.Tail;
                ArtifactScanVendor.ExecRllRung(aoiDefs, routines, env, envTypes, aoiInstances, isInsideAoi, aoiOwnerName, writtenOpt, fault, true, rung);
            }
            return fault.contents;
        }

        /// <summary>
        /// Orders divergences by ScanIndexValue, then RoutineName, ExpectedValue, ActualValue and
        /// Description. Strings are compared ordinally, so case matters and culture plays no part.
        /// The first non-zero result decides, and 0 means all five fields match.
        /// </summary>
        internal static int CompareDivergenceStructural(LockstepDivergence @this, LockstepDivergence obj, Unit unitVar)
        {
            int num = Operators.Compare(@this.ScanIndexValue, obj.ScanIndexValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int comparer = string.CompareOrdinal(@this.RoutineName, obj.RoutineName);
            if (comparer < 0)
            {
                return comparer;
            }
            if (comparer > 0)
            {
                return comparer;
            }
            int num1 = string.CompareOrdinal(@this.ExpectedValue, obj.ExpectedValue);
            if (num1 < 0)
            {
                return num1;
            }
            if (num1 > 0)
            {
                return num1;
            }
            int comparer1 = string.CompareOrdinal(@this.ActualValue, obj.ActualValue);
            if (comparer1 < 0)
            {
                return comparer1;
            }
            if (comparer1 > 0)
            {
                return comparer1;
            }
            return string.CompareOrdinal(@this.Description, obj.Description);
        }

        /// <summary>
        /// Uses the same key order and the same comparisons as CompareDivergenceStructural, so both
        /// give the same sign for any pair.
        /// </summary>
        internal static int CompareDivergenceFast(LockstepDivergence @this, LockstepDivergence objTemp, Unit unitVar)
        {
            int num = Operators.Compare(@this.ScanIndexValue, objTemp.ScanIndexValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int comparer = string.CompareOrdinal(@this.RoutineName, objTemp.RoutineName);
            if (comparer < 0)
            {
                return comparer;
            }
            if (comparer > 0)
            {
                return comparer;
            }
            int num1 = string.CompareOrdinal(@this.ExpectedValue, objTemp.ExpectedValue);
            if (num1 < 0)
            {
                return num1;
            }
            if (num1 > 0)
            {
                return num1;
            }
            int comparer1 = string.CompareOrdinal(@this.ActualValue, objTemp.ActualValue);
            if (comparer1 < 0)
            {
                return comparer1;
            }
            if (comparer1 > 0)
            {
                return comparer1;
            }
            return string.CompareOrdinal(@this.Description, objTemp.Description);
        }

        /// <summary>
        /// Folds the same five fields that the comparisons use, so divergences that compare equal
        /// also hash equal. Each step computes C + (fieldHash + (prev &lt;&lt; 6) + (prev &gt;&gt;
        /// 2)) with the constant below. It starts from 0 and takes Description, ActualValue,
        /// ExpectedValue and RoutineName in that order, and a null string adds 0.
        /// </summary>
        internal static int ComputeDivergenceHash(LockstepDivergence @this, Unit unitVar)
        {
            int num = 0;
            int num1 = -1640531527;
            string str = @this.Description;
            int hashCode = num1 + ((str != null ? str.GetHashCode() : 0) + (num << 6) + (num >> 2));
            int num2 = -1640531527;
            str = @this.ActualValue;
            int hashCode1 = num2 + ((str != null ? str.GetHashCode() : 0) + (hashCode << 6) + (hashCode >> 2));
            int num3 = -1640531527;
            str = @this.ExpectedValue;
            int hashCode2 = num3 + ((str != null ? str.GetHashCode() : 0) + (hashCode1 << 6) + (hashCode1 >> 2));
            int num4 = -1640531527;
            str = @this.RoutineName;
            int hashCode3 = num4 + ((str != null ? str.GetHashCode() : 0) + (hashCode2 << 6) + (hashCode2 >> 2));
            // The 64-bit scan index is folded to 32 bits by XOR of its low and high halves before
            // the last step. For example, 2^32 + 1 folds to 1 ^ 1 = 0.
            long ticks = @this.ScanIndexValue;
            return (-1640531527) + (((int)ticks ^ (int)(ticks >> 32)) + ((hashCode3 << 6) + (hashCode3 >> 2)));
        }

        /// <summary>
        /// Treats a tag as an internal helper when it equals one of four exact names or starts with
        /// "DUMMY_", "PLC_BRANCH_" or "Local:". Every match is ordinal and case-sensitive, so
        /// "dummy_X", and "DUMMY" without its underscore, are not helpers.
        /// </summary>
        internal static bool isInternalHelperSymbol(string k)
        {
            return string.Equals(k, "_ON") ||
                   string.Equals(k, "SYS_ALWAYS_ON") ||
                   string.Equals(k, "SYS_ALWAYS_OFF") ||
                   string.Equals(k, "XGI_BOOT_SEED_DONE") ||
                   k.StartsWith("DUMMY_", StringComparison.Ordinal) ||
                   k.StartsWith("PLC_BRANCH_", StringComparison.Ordinal) ||
                   k.StartsWith("Local:", StringComparison.Ordinal);
        }

        /// <summary>
        /// Compares floating values with absolute tolerances: REAL against REAL, or REAL against
        /// LREAL, within 1e-5, and LREAL against LREAL within 1e-9. Every other pairing uses F#
        /// structural equality. Example: REAL 1.0 and LREAL 1.000005 differ by 5e-6 and are equal,
        /// while LREAL 1.0 and LREAL 1.000001 differ by 1e-6 and are not.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static bool scalarEquals(ScalarValue a, ScalarValue b)
        {
            switch (a.Tag)
            {
                case ScalarValue.Tags.RealValue:
                {
                    var realA = (ScalarValue.RealValue)a;
                    switch (b.Tag)
                    {
                        case ScalarValue.Tags.RealValue:
                        {
                            float item = ((ScalarValue.RealValue)b).Item;
                            // The tolerance is absolute, so near 1e6, where floats are 0.0625
                            // apart, the test is in effect exact. A NaN on either side makes the
                            // comparison false.
                            return MathF.Abs(realA.Item - item) <= 1E-05f;
                        }
                        case ScalarValue.Tags.LRealValue:
                        {
                            double item = ((ScalarValue.LRealValue)b).Item;
                            // The REAL is widened to double before the subtraction, so mixed pairs
                            // use the same 1e-5 bound in either argument order.
                            return Math.Abs((double)realA.Item - item) <= 1E-05;
                        }
                    }
                    // Reached when b is neither REAL nor LREAL, and the pair falls through to
                    // structural equality.
                    break;
                }
                case ScalarValue.Tags.LRealValue:
                {
                    var lRealA = (ScalarValue.LRealValue)a;
                    switch (b.Tag)
                    {
                        case ScalarValue.Tags.RealValue:
                        {
                            float item = ((ScalarValue.RealValue)b).Item;
                            return Math.Abs(lRealA.Item - (double)item) <= 1E-05;
                        }
                        case ScalarValue.Tags.LRealValue:
                        {
                            double item = ((ScalarValue.LRealValue)b).Item;
                            return Math.Abs(lRealA.Item - item) <= 1E-09;
                        }
                    }
                    break;
                }
            }
            return a.Equals(b, LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Forwards each call to innerFunc. It is the one-argument function that InitErrorFormatter
        /// returns once its first string is applied.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> innerFunc;

            [DebuggerNonUserCode]
            internal StringFuncWrapper(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return innerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// A curried two-string formatter. Applying the first string calls innerFunc and wraps the
        /// resulting function in a StringFuncWrapper, so both strings reach innerFunc in order.
        /// </summary>
        [Serializable]
        internal sealed class InitErrorFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

            [DebuggerNonUserCode]
            internal InitErrorFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = innerFunc.Invoke(arg);
                return new ArtifactScanVendor.StringFuncWrapper(next);
            }
        }

        /// <summary>
        /// Forwards each call to innerFunc, and serves as the second-stage function that
        /// CurriedStringFunc returns.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncPassthrough : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> innerFunc;

            [DebuggerNonUserCode]
            internal StringFuncPassthrough(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return innerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-stage shape as InitErrorFormatter: it applies the first string and wraps the
        /// rest in a StringFuncPassthrough.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

            [DebuggerNonUserCode]
            internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = innerFunc.Invoke(arg);
                return new ArtifactScanVendor.StringFuncPassthrough(next);
            }
        }

        [Serializable]
        internal sealed partial class ScalarCurriedClosure : FSharpFunc<ScalarValue, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            /// <summary>
            /// The curried function held by this closure, taking a ScalarValue and then two strings
            /// and returning a string.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<ScalarValue, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
        }
    }
}
