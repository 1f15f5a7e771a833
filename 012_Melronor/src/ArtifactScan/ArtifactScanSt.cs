/*
 * Supplies structural ordering, equality and hashing for the two statement cases (assignment and
 * branch) and for StInstruction records, plus checks for identifiers. The compare routines step
 * through fields in a fixed order, return at the first nonzero result, and finish with the source
 * line. The With variants take the caller's comparer for nested values. The plain ones use the
 * library's generic comparer. The hash routines fold each field in with one shared shift-and-add
 * step. validateIecIdent reports each rejection through failLoad, which puts the same prefix on
 * every message.
 */
#pragma warning disable 1182
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text.Json;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class ArtifactScanSt {
    /// <summary>
    /// Orders assignments by target name, then value, then line. Orders branches by clause list,
    /// then else body, then line. Each stage decides as soon as it finds a difference. obj is cast
    /// to the same case as _this without a check, so both arguments must be the same case.
    /// </summary>
    internal static int CompareStatements(Melronor.ArtifactScan.ArtifactScanSt.Statement _this, Melronor.ArtifactScan.ArtifactScanSt.Statement obj, Unit unitVar0) {
        if (_this is Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign) {
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign _target = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)_this;
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign objTemp = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)obj;
            IComparer _builtins = LanguagePrimitives.GenericComparer;
            // The ordinal comparison does not depend on culture, so targets such as "b" and "B"
            // keep the same relative order under any current culture.
            int _local0 = string.CompareOrdinal(_target._target, objTemp._target);
            int result;
            if (_local0 < 0) {
                result = _local0;
            } else if (_local0 > 0) {
                result = _local0;
            } else {
                IComparer _builtins0 = LanguagePrimitives.GenericComparer;
                ScalarExpression _local1 = _target._value;
                ScalarExpression _local2 = objTemp._value;
                // The value is compared structurally with the generic comparer, and only a tie
                // here falls through to the line.
                int _local3 = _local1.CompareTo(_local2, _builtins0);
                if (_local3 < 0) {
                    result = _local3;
                } else if (_local3 > 0) {
                    result = _local3;
                } else {
                    IComparer _builtins1 = LanguagePrimitives.GenericComparer;
                    int _local4 = _target._line;
                    int _local5 = objTemp._line;
                    result = ((_local4 > _local5) ? 1 : 0) - ((_local4 < _local5) ? 1 : 0);
                }
            }
            return result;
        } else {
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch _target0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)_this;
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch objTemp0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)obj;
            IComparer _builtins2 = LanguagePrimitives.GenericComparer;
            // Clause lists are compared element by element as (condition, body) pairs, and the
            // else body is consulted only if every pair ties.
            FSharpList<Tuple<ScalarExpression, FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>> _local6 = _target0._clauses;
            FSharpList<Tuple<ScalarExpression, FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>> _local7 = objTemp0._clauses;
            int _local8 = _local6.CompareTo(_local7, _builtins2);
            int result0;
            if (_local8 < 0) {
                result0 = _local8;
            } else if (_local8 > 0) {
                result0 = _local8;
            } else {
                IComparer _builtins3 = LanguagePrimitives.GenericComparer;
                FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement> _local9 = _target0._elseBody;
                FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement> _local10 = objTemp0._elseBody;
                int _local11 = _local9.CompareTo(_local10, _builtins3);
                if (_local11 < 0) {
                    result0 = _local11;
                } else if (_local11 > 0) {
                    result0 = _local11;
                } else {
                    IComparer _builtins4 = LanguagePrimitives.GenericComparer;
                    int _local12 = _target0._line;
                    int _local13 = objTemp0._line;
                    result0 = ((_local12 > _local13) ? 1 : 0) - ((_local12 < _local13) ? 1 : 0);
                }
            }
            return result0;
        }
    }
    
    /// <summary>
    /// Uses the same casts and the same field order as CompareStatements. Nested values and lists
    /// go through the supplied comp instead of the generic comparer. Target names are still
    /// compared ordinally whatever comp is.
    /// </summary>
    internal static int CompareStatementsWith(IComparer comp, Melronor.ArtifactScan.ArtifactScanSt.Statement _this, Melronor.ArtifactScan.ArtifactScanSt.Statement objTemp, Unit unitVar0) {
        if (_this is Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign) {
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign _target = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)_this;
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign objTemp0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)objTemp;
            int _local0 = string.CompareOrdinal(_target._target, objTemp0._target);
            int result;
            if (_local0 < 0) {
                result = _local0;
            } else if (_local0 > 0) {
                result = _local0;
            } else {
                ScalarExpression _local1 = _target._value;
                ScalarExpression _local2 = objTemp0._value;
                int _local3 = _local1.CompareTo(_local2, comp);
                if (_local3 < 0) {
                    result = _local3;
                } else if (_local3 > 0) {
                    result = _local3;
                } else {
                    int _local4 = _target._line;
                    int _local5 = objTemp0._line;
                    result = ((_local4 > _local5) ? 1 : 0) - ((_local4 < _local5) ? 1 : 0);
                }
            }
            return result;
        } else {
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch _target0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)_this;
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch objTemp0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)objTemp;
            FSharpList<Tuple<ScalarExpression, FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>> _local6 = _target0._clauses;
            FSharpList<Tuple<ScalarExpression, FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>> _local7 = objTemp0._clauses;
            int _local8 = _local6.CompareTo(_local7, comp);
            int result0;
            if (_local8 < 0) {
                result0 = _local8;
            } else if (_local8 > 0) {
                result0 = _local8;
            } else {
                FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement> _local9 = _target0._elseBody;
                FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement> _local10 = objTemp0._elseBody;
                int _local11 = _local9.CompareTo(_local10, comp);
                if (_local11 < 0) {
                    result0 = _local11;
                } else if (_local11 > 0) {
                    result0 = _local11;
                } else {
                    int _local12 = _target0._line;
                    int _local13 = objTemp0._line;
                    result0 = ((_local12 > _local13) ? 1 : 0) - ((_local12 < _local13) ? 1 : 0);
                }
            }
            return result0;
        }
    }
    
    internal static int HashStatement(IEqualityComparer comp, Melronor.ArtifactScan.ArtifactScanSt.Statement _this, Unit unitVar0) {
        int hash = 0;
        if (_this is Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign) {
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign _target = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)_this;
            hash = 0;
            hash = -1640531527 + (_target._line + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (_target._value.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            string _local0 = _target._target;
            // A null target adds 0 instead of throwing. The target string is hashed with its own
            // GetHashCode, so comp has no effect on this term.
            hash = -1640531527 + (((_local0 == null) ? 0 : _local0.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        } else {
            Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch _target0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)_this;
            // The different starting value keeps a branch from taking the same path through the
            // mixing steps as an assignment whose field hashes happen to match.
            hash = 1;
            hash = -1640531527 + (_target0._line + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (_target0._elseBody.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (_target0._clauses.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        }
        return hash;
    }
    
    /// <summary>
    /// Compares the case tags before any cast, so an assignment and a branch come out unequal
    /// rather than failing a cast. Fields are then checked in the same order as the comparison,
    /// with comp used for nested values.
    /// </summary>
    internal static bool StatementsEqual(Melronor.ArtifactScan.ArtifactScanSt.Statement _this, Melronor.ArtifactScan.ArtifactScanSt.Statement obj, IEqualityComparer comp, Unit unitVar0) {
        bool result;
        int thisTag = (_this is Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch) ? 1 : 0;
        int objTag = (obj is Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch) ? 1 : 0;
        if (thisTag == objTag) {
            if (_this is Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign) {
                Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign _target = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)_this;
                Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign objTemp = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StAssign)obj;
                // string.Equals on two strings is ordinal and counts two nulls as equal.
                if (string.Equals(_target._target, objTemp._target)) {
                    ScalarExpression _local0 = _target._value;
                    ScalarExpression _local1 = objTemp._value;
                    // The line check runs only after the values match, so a difference in line
                    // alone still makes the statements unequal.
                    result = _local0.Equals(_local1, comp) && (_target._line == objTemp._line);
                } else {
                    result = false;
                }
            } else {
                Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch _target0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)_this;
                Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch objTemp0 = (Melronor.ArtifactScan.ArtifactScanSt.Statement.StBranch)obj;
                FSharpList<Tuple<ScalarExpression, FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>> _local2 = _target0._clauses;
                FSharpList<Tuple<ScalarExpression, FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>> _local3 = objTemp0._clauses;
                if (_local2.Equals(_local3, comp)) {
                    FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement> _local4 = _target0._elseBody;
                    FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement> _local5 = objTemp0._elseBody;
                    result = _local4.Equals(_local5, comp) && (_target0._line == objTemp0._line);
                } else {
                    result = false;
                }
            }
        } else {
            result = false;
        }
        return result;
    }
    
    /// <summary>
    /// Orders instructions by TargetName, ExpressionValue, GuardValue, KindName and SourceLine,
    /// stopping at the first difference. StageName and Position take no part in the ordering.
    /// </summary>
    internal static int CompareInstructions(Melronor.ArtifactScan.ArtifactScanSt.StInstruction _this, Melronor.ArtifactScan.ArtifactScanSt.StInstruction obj, Unit unitVar0) {
        IComparer _builtins = LanguagePrimitives.GenericComparer;
        int _local0 = string.CompareOrdinal(_this.TargetName, obj.TargetName);
        int result;
        if (_local0 < 0) {
            result = _local0;
        } else if (_local0 > 0) {
            result = _local0;
        } else {
            IComparer _builtins0 = LanguagePrimitives.GenericComparer;
            ScalarExpression _local1 = _this.ExpressionValue;
            ScalarExpression _local2 = obj.ExpressionValue;
            int _local3 = _local1.CompareTo(_local2, _builtins0);
            if (_local3 < 0) {
                result = _local3;
            } else if (_local3 > 0) {
                result = _local3;
            } else {
                // GuardValue is an option, so it is compared through the generic comparison
                // intrinsic and not by a direct CompareTo call, since an absent option has no
                // instance to call a method on.
                int _local4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(LanguagePrimitives.GenericComparer, _this.GuardValue, obj.GuardValue);
                if (_local4 < 0) {
                    result = _local4;
                } else if (_local4 > 0) {
                    result = _local4;
                } else {
                    IComparer _builtins1 = LanguagePrimitives.GenericComparer;
                    int _local5 = string.CompareOrdinal(_this.KindName, obj.KindName);
                    if (_local5 < 0) {
                        result = _local5;
                    } else if (_local5 > 0) {
                        result = _local5;
                    } else {
                        IComparer _builtins2 = LanguagePrimitives.GenericComparer;
                        int _local6 = _this.SourceLine;
                        int _local7 = obj.SourceLine;
                        // Uses the same sign-only line comparison as the statement routines, so
                        // the result is always -1, 0 or 1 at this last stage.
                        result = ((_local6 > _local7) ? 1 : 0) - ((_local6 < _local7) ? 1 : 0);
                    }
                }
            }
        }
        return result;
    }
    
    /// <summary>
    /// Keeps the field order of CompareInstructions but returns directly at each stage. The
    /// supplied comp is passed to the expression and guard comparisons, while names are still
    /// compared ordinally.
    /// </summary>
    internal static int CompareInstructionsWith(IComparer comp, Melronor.ArtifactScan.ArtifactScanSt.StInstruction _this, Melronor.ArtifactScan.ArtifactScanSt.StInstruction objTemp, Unit unitVar0) {
        int _local0 = string.CompareOrdinal(_this.TargetName, objTemp.TargetName);
        if (_local0 < 0) {
            return _local0;
        } else if (_local0 > 0) {
            return _local0;
        } else {
            ScalarExpression _local1 = _this.ExpressionValue;
            ScalarExpression _local2 = objTemp.ExpressionValue;
            int _local3 = _local1.CompareTo(_local2, comp);
            if (_local3 < 0) {
                return _local3;
            } else if (_local3 > 0) {
                return _local3;
            } else {
                int _local4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, _this.GuardValue, objTemp.GuardValue);
                if (_local4 < 0) {
                    return _local4;
                } else if (_local4 > 0) {
                    return _local4;
                } else {
                    int _local5 = string.CompareOrdinal(_this.KindName, objTemp.KindName);
                    if (_local5 < 0) {
                        return _local5;
                    } else if (_local5 > 0) {
                        return _local5;
                    } else {
                        int _local6 = _this.SourceLine;
                        int _local7 = objTemp.SourceLine;
                        return ((_local6 > _local7) ? 1 : 0) - ((_local6 < _local7) ? 1 : 0);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Starts at 0 and folds SourceLine, KindName, GuardValue, ExpressionValue, TargetName,
    /// StageName and Position in that order, using the same mixing step as HashStatement. Each null
    /// string contributes 0.
    /// </summary>
    internal static int HashInstruction(IEqualityComparer comp, Melronor.ArtifactScan.ArtifactScanSt.StInstruction _this, Unit unitVar0) {
        int hash = 0;
        hash = -1640531527 + (_this.SourceLine + ((hash << 6) + (hash >> 2)));
        string _local0 = _this.KindName;
        hash = -1640531527 + (((_local0 == null) ? 0 : _local0.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        // The option is hashed through the generic intrinsic with comp, which covers an absent
        // guard without calling a method on it.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, _this.GuardValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.ExpressionValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        _local0 = _this.TargetName;
        hash = -1640531527 + (((_local0 == null) ? 0 : _local0.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        _local0 = _this.StageName;
        hash = -1640531527 + (((_local0 == null) ? 0 : _local0.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.Position + ((hash << 6) + (hash >> 2)));
        return hash;
    }
    
    /// <summary>
    /// Always throws and never returns. The type parameter A only lets a call stand wherever any
    /// result type is expected, as validateIecIdent does with Unit. For example,
    /// failLoad&lt;Unit&gt;("x") throws an InvalidOperationException whose message is
    /// "PLC_PROGRAM_UNSUPPORTED: x".
    /// </summary>
    internal static A failLoad<A>(string msg) {
        string message = "PLC_PROGRAM_UNSUPPORTED: " + msg;
        throw new InvalidOperationException(message);
    }
    
    /// <summary>
    /// Returns the lexicon's identifier pattern on each access; validateIecIdent matches candidate
    /// names against it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex iecIdentRx {
      get { return PlantFeatures.StructuredTextLexicon.SafeIdentifierPattern; }
    }

    /// <summary>
    /// validateIecIdent uses the Contains method of this set to decide the reserved-word rejection,
    /// so case sensitivity follows the set's own comparer.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static HashSet<string> reservedWords {
      get { return PlantFeatures.StructuredTextLexicon.ReservedKeywords; }
    }

    /// <summary>
    /// Rejects a name that is null or empty, fails the pattern, or contains a double underscore,
    /// and after that any name found in the reserved set. Each rejection throws through failLoad,
    /// so the first rule that fails decides the message. A valid name returns with no effect, and
    /// role only labels the message.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static void validateIecIdent(string role, string name) {
        FSharpFunc<string, FSharpFunc<string, string>> format;
        // The empty check comes first, so the regex is never handed null. A name like "Motor__1"
        // is rejected by the ordinal "__" search whatever the pattern allows.
        if (string.IsNullOrEmpty(name) || !iecIdentRx.IsMatch(name) || name.Contains("__", StringComparison.Ordinal)) {
            format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Invalid %s identifier '%s' (must satisfy IEC-SYM-2 ^[A-Za-z][A-Za-z0-9_]{0,59}$ without '__')"));
            // The arguments go in as role then name, matching the order of the two %s slots in
            // this message.
            ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, string>.InvokeFast<string>(((FSharpFunc<string, FSharpFunc<string, string>>)(new ArtifactScanSt.InvalidIdentMessage(format))), role, name));
        }
        if (ArtifactScanSt.reservedWords.Contains(name)) {
            format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Reserved keyword '%s' cannot be used as %s identifier"));
            // Here name comes before role, matching the placeholder order of this message.
            ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, string>.InvokeFast<string>(((FSharpFunc<string, FSharpFunc<string, string>>)(new ArtifactScanSt.ReservedWordMessage(format))), name, role));
        }
    }
    
    internal static bool IsDigitChar(char c) {
        // Only ASCII 0-9 count as IEC digits; other Unicode digits are not numeric literals.
        return c >= '0' && c <= '9';
    }

    /// <summary>
    /// Accepts any letter recognised by char.IsLetter, including non-ASCII letters, and the
    /// underscore; digits cannot start an identifier. For example, 'x' and '_' pass while '1'
    /// fails.
    /// </summary>
    internal static bool IsIdentifierStart(char c) {
        return !char.IsLetter(c) ? c == '_' : true;
    }
    
    /// <summary>
    /// Allows anything char.IsLetterOrDigit accepts, which includes non-ASCII digits unlike
    /// IsDigitChar, plus the underscore. Any other character makes the result depend on c == '_',
    /// which is false.
    /// </summary>
    internal static bool IsIdentifierPart(char c) {
        return !char.IsLetterOrDigit(c) ? c == '_' : true;
    }


  }

}
