/*
 * Verifies an AASX package given as raw bytes and returns either a VerifiedAasxPackage or an error
 * pair of code and message. inspectAndVerify reads the bounded ZIP entries into a map from path to
 * bytes, and VerifyPackageEntries then takes one of two paths. When the package manifest entry
 * exists, it requires a longer list of sealed entries and hands the map to VerifyPackageManifest.
 * Otherwise it requires the four core OPC entries, rejects a data.json that carries "$schema",
 * parses the primary Environment and hands off to VerifyEnvironmentPackage. The nested FSharpFunc
 * subclasses are function objects: some hold no state and expose one shared Instance, and the
 * others wrap an inner curried function and rewrap each partial result, so every application step
 * passes through one of these types.
 */
namespace Melronor.Aas{
public static partial class AasxPackageEngine{
/// <summary>
/// Predicate that is true for null, for "", and for strings made only of whitespace such as "  \t",
/// using string.IsNullOrWhiteSpace. It holds no state, so the one static Instance serves every
/// caller.
/// </summary>
[global::System.Serializable]internal sealed class IsBlankPredicate:global::Microsoft.FSharp.Core.FSharpFunc<string,bool>{[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal IsBlankPredicate(){}public override bool Invoke(string
value)=>string.IsNullOrWhiteSpace(value);internal readonly static  AasxPackageEngine.IsBlankPredicate Instance=new AasxPackageEngine.IsBlankPredicate();}
/// <summary>
/// Turns any value into a JsonNode with JsonSerializer.SerializeToNode and default serializer
/// options. Because the class is generic, each closed type T gets its own static Instance.
/// </summary>
[global::System.Serializable]internal sealed class JsonNodeSerializer<T>:global::Microsoft.FSharp.Core.FSharpFunc<T,global::System.Text.Json.Nodes.JsonNode>{[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal JsonNodeSerializer(){}public override global::System.Text.Json.Nodes.JsonNode Invoke(T
x)=>global::System.Text.Json.JsonSerializer.SerializeToNode(x);internal readonly static  AasxPackageEngine.JsonNodeSerializer<T> Instance=new AasxPackageEngine.JsonNodeSerializer<T>();}
/// <summary>
/// Last link of the string -&gt; int -&gt; int -&gt; string chain: it holds the string -&gt; string
/// function left after the first three arguments and passes the final string to it unchanged. Inner
/// is a public field that is not readonly, so assigning it after construction changes what Invoke
/// calls.
/// </summary>
[global::System.Serializable]internal sealed class BoundStringFunc:global::Microsoft.FSharp.Core.FSharpFunc<string,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal BoundStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string,string> inner){this.Inner=inner;}public override string Invoke(string arg)=>Inner.Invoke(arg);}
/// <summary>
/// Wraps a function of int that returns a string -&gt; string function. Invoke applies Inner to the
/// int and wraps the returned function in a new BoundStringFunc, so each call allocates one
/// wrapper.
/// </summary>
[global::System.Serializable]internal sealed class BoundIntFunc:global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal
BoundIntFunc(global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> inner){this.Inner=inner;}public override global::Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke(int arg){global::Microsoft.FSharp.Core.FSharpFunc<string,string> result=Inner.Invoke(arg);return new AasxPackageEngine.BoundStringFunc(result);}}
/// <summary>
/// Middle link of the four-argument chain: applying the first int runs Inner and returns the result
/// inside a BoundIntFunc, so the second int argument still goes through a wrapper.
/// </summary>
[global::System.Serializable]internal sealed class BoundIntIntFunc:global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal
BoundIntIntFunc(global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> inner){this.Inner=inner;}
/// <summary>
/// The result is itself curried: after one int, an int and then a string must still be supplied
/// before a string comes out.
/// </summary>
public
override
global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Invoke(int arg){global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> result=Inner.Invoke(arg);return new AasxPackageEngine.BoundIntFunc(result);}}
/// <summary>
/// Outermost link of the four-argument chain. Traced for ("a", 1, 2, "b"): Invoke("a") returns a
/// BoundIntIntFunc, its Invoke(1) returns a BoundIntFunc, and its Invoke(2) returns a
/// BoundStringFunc. Invoke("b") on that object forwards to the innermost function and returns its
/// string. Each level calls its own Inner once, and a fresh wrapper is built at each of the first
/// three levels.
/// </summary>
[global::System.Serializable]internal sealed class BoundStringIntIntFunc:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal BoundStringIntIntFunc(
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>>> inner){this.Inner=inner;}public override global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> Invoke(
string arg){global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<int,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> result=Inner.Invoke(arg);return new AasxPackageEngine.BoundIntIntFunc(result);}}
/// <summary>
/// Forwards a string to Inner and returns Inner's string; CurriedStringFunc hands out this object
/// after its first argument.
/// </summary>
[global::System.Serializable]internal sealed class PartialStringFunc:global::Microsoft.FSharp.Core.FSharpFunc<string,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal
PartialStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string,string> inner){this.Inner=inner;}public
override
string Invoke(string arg)=>Inner.Invoke(arg);}
/// <summary>
/// Curried string -&gt; string -&gt; string: Invoke takes the first string, calls Inner, and
/// returns the resulting one-argument function wrapped in a PartialStringFunc, which then takes the
/// second string.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringFunc:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string,
global::Microsoft.FSharp.Core.FSharpFunc<string,string>> inner){this.Inner=inner;}public override global::Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<string,string> result=Inner.Invoke(arg);return new AasxPackageEngine.PartialStringFunc(result);}}
/// <summary>
/// Forwards a bool to Inner and returns Inner's string; CurriedStringBoolFunc returns this object
/// after its string argument.
/// </summary>
[global::System.Serializable]internal sealed class BoolToStringFunc:global::Microsoft.FSharp.Core.FSharpFunc<bool,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<bool,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal BoolToStringFunc(
global::Microsoft.FSharp.Core.FSharpFunc<bool,string> inner){this.Inner=inner;}public override string Invoke(
bool arg)=>Inner.Invoke(arg);}
/// <summary>
/// Curried string -&gt; bool -&gt; string: applying the string calls Inner once and wraps the bool
/// -&gt; string result in a BoolToStringFunc.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringBoolFunc:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<bool,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,
global::Microsoft.FSharp.Core.FSharpFunc<bool,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringBoolFunc(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<bool,string>> inner){this.Inner=inner;}public override global::Microsoft.FSharp.Core.FSharpFunc<bool,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<bool,string> result=Inner.Invoke(arg);return new AasxPackageEngine.BoolToStringFunc(result);}}
/// <summary>
/// Forwards a bool to Inner and returns its string; within this file only
/// DivergenceStLabelFormatter creates it.
/// </summary>
[global::System.Serializable]internal sealed class BoolToStringAdapter:global::Microsoft.FSharp.Core.FSharpFunc<bool,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<bool,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal BoolToStringAdapter(
global::Microsoft.FSharp.Core.FSharpFunc<bool,string> inner){this.Inner=inner;}public override string Invoke(
bool arg)=>Inner.Invoke(arg);}
/// <summary>
/// Curried string -&gt; bool -&gt; string: the string goes to Inner first, and the bool -&gt;
/// string result is wrapped in a BoolToStringAdapter, so the bool is applied only after that.
/// </summary>
[global::System.Serializable]internal sealed class DivergenceStLabelFormatter:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<bool,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,
global::Microsoft.FSharp.Core.FSharpFunc<bool,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal DivergenceStLabelFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<bool,string>> inner){this.Inner=inner;}public override global::Microsoft.FSharp.Core.FSharpFunc<bool,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<bool,string> result=Inner.Invoke(arg);return new AasxPackageEngine.BoolToStringAdapter(result);}}
/// <summary>
/// Two-argument comparer in F#'s optimized closure form, so both strings arrive in one Invoke call
/// instead of through a curried chain. StringComparer.Ordinal compares UTF-16 code units with no
/// culture or case folding. For example, "B" sorts before "a" because 0x42 &lt; 0x61, and "a" sorts
/// before "ab" because a proper prefix comes first. The result is negative, zero or positive, not
/// limited to -1, 0 and 1.
/// </summary>
[global::System.Serializable]internal sealed class OrdinalStringComparer:global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string,string,int>{[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal OrdinalStringComparer(){}public override int Invoke(string
a,string b)=>global::System.StringComparer.Ordinal.Compare(a,b);internal readonly static  AasxPackageEngine.OrdinalStringComparer Instance=new AasxPackageEngine.OrdinalStringComparer();}
/// <summary>
/// Forwards the second string to Inner; CurriedStringFunc2 returns this object after the first
/// string.
/// </summary>
[global::System.Serializable]internal sealed class StringFuncRightBound:global::Microsoft.FSharp.Core.FSharpFunc<string,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal StringFuncRightBound(global::Microsoft.FSharp.Core.FSharpFunc<string,string> inner){this.Inner=inner;}public
override
string Invoke(string arg)=>Inner.Invoke(arg);}
/// <summary>
/// Curried string -&gt; string -&gt; string: Invoke applies Inner to the first string and wraps the
/// result in a StringFuncRightBound.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringFunc2:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringFunc2(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> inner){this.Inner=inner;}public
override
global::Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<string,string> result=Inner.Invoke(arg);return new AasxPackageEngine.StringFuncRightBound(result);}}
/// <summary>
/// Forwards a string to Inner; CurriedStringFunc3 returns this object once its first string is
/// applied.
/// </summary>
[global::System.Serializable]internal sealed class StringFuncSecondBound:global::Microsoft.FSharp.Core.FSharpFunc<string,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal StringFuncSecondBound(global::Microsoft.FSharp.Core.FSharpFunc<string,string> inner){this.Inner=inner;}public
override
string Invoke(string arg)=>Inner.Invoke(arg);}
/// <summary>
/// Curries two strings in the same way as CurriedStringFunc2, but the partial result comes back as
/// a StringFuncSecondBound.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringFunc3:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringFunc3(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> inner){this.Inner=inner;}public
override
global::Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<string,string> result=Inner.Invoke(arg);return new AasxPackageEngine.StringFuncSecondBound(result);}}
/// <summary>
/// Forwards a string to Inner; CurriedStringFunc4 returns this object after its first string.
/// </summary>
[global::System.Serializable]internal sealed class StringFuncThirdBound:global::Microsoft.FSharp.Core.FSharpFunc<string,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal StringFuncThirdBound(global::Microsoft.FSharp.Core.FSharpFunc<string,string> inner){this.Inner=inner;}public
override
string Invoke(string arg)=>Inner.Invoke(arg);}
/// <summary>
/// Curries two strings in the same way, with the partial result wrapped in a StringFuncThirdBound.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringFunc4:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringFunc4(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> inner){this.Inner=inner;}public
override
global::Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<string,string> result=Inner.Invoke(arg);return new AasxPackageEngine.StringFuncThirdBound(result);}}
/// <summary>
/// Final step of the three-string chain: it holds the function left after two strings and forwards
/// the third to it.
/// </summary>
[global::System.Serializable]internal sealed class StringFuncBound3:global::Microsoft.FSharp.Core.FSharpFunc<string,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal
StringFuncBound3(global::Microsoft.FSharp.Core.FSharpFunc<string,string> inner){this.Inner=inner;}public
override
string Invoke(string arg)=>Inner.Invoke(arg);}
/// <summary>
/// Middle step of the three-string chain: it applies the second string and wraps the remaining
/// function in a StringFuncBound3.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringFunc5:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringFunc5(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> inner){this.Inner=inner;}public
override
global::Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<string,string> result=Inner.Invoke(arg);return new AasxPackageEngine.StringFuncBound3(result);}}
/// <summary>
/// Outermost step of string -&gt; string -&gt; string -&gt; string. Traced for ("x", "y", "z"):
/// Invoke("x") returns a CurriedStringFunc5, Invoke("y") on that returns a StringFuncBound3, and
/// Invoke("z") returns the innermost string. Two wrappers are built for each full application.
/// </summary>
[global::System.Serializable]internal sealed class CurriedStringFuncTriple:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringFuncTriple(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> inner){this.Inner=inner;}
public
override
global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> Invoke(string arg){global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>> result=Inner.Invoke(arg);return new AasxPackageEngine.CurriedStringFunc5(result);}}
/// <summary>
/// Compares the same way as OrdinalStringComparer and has its own static Instance. Ordinal order
/// puts "Z" before "a" and does not change with the current culture.
/// </summary>
[global::System.Serializable]internal sealed class OrdinalStringComparer2:global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string,string,int>{[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal OrdinalStringComparer2(){}public override int Invoke(string
a,string b)=>global::System.StringComparer.Ordinal.Compare(a,b);internal readonly static  AasxPackageEngine.OrdinalStringComparer2 Instance=new AasxPackageEngine.OrdinalStringComparer2();}
/// <summary>
/// Forwards an int to Inner and returns Inner's string.
/// </summary>
[global::System.Serializable]internal sealed class IntToStringFunc:global::Microsoft.FSharp.Core.FSharpFunc<int,string>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<int,string> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal
IntToStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<int,string> inner){this.Inner=inner;}
/// <summary>
/// Invoke adds no logic of its own: the result, and any exception, come straight from Inner.
/// </summary>
public
override
string Invoke(int arg)=>Inner.Invoke(arg);}
[global::System.Serializable]internal sealed partial class CurriedStringIntClosure:global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<int,string>>{[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<string,
global::Microsoft.FSharp.Core.FSharpFunc<int,string>> Inner;[global::System.Diagnostics.DebuggerNonUserCodeAttribute]internal CurriedStringIntClosure(global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<int,string>> inner){this.Inner=inner;}}
/// <summary>
/// Precondition: matchValue must be Ok, because ResultValue is read without checking the tag;
/// inspectAndVerify calls this only after checking Tag == 0. The package bytes go unchanged to
/// whichever verifier runs next. Every failure produced here uses the code
/// "AAS-E403_PACKAGE_TAMPERED", with a message naming the cause.
/// </summary>
internal static global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>> VerifyPackageEntries(byte[] aasxBytes,global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Collections.FSharpMap<string,byte[]>,global::System.Tuple<string,string>> matchValue,global::Microsoft.FSharp.Core.Unit unitVar){
// The presence of the package manifest selects the sealed path, which requires ten entries, the
// manifest among them. ListModule.TryFind walks the list in order and stops at the first entry
// that MissingFilePathFilter selects, so only one entry is reported. If both "_rels/.rels" and
// "aasx/data.json" are absent, the message names "_rels/.rels". When no entry is selected, the map
// goes to VerifyPackageManifest; this path has no try/catch here, so exceptions from it reach the
// caller.
global::Microsoft.FSharp.Collections.FSharpMap<string,byte[]> files=matchValue.ResultValue;if(global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string,byte[]>("aasx/files/04_proofs_and_docs/package_manifest.json",files)){global::Microsoft.FSharp.Collections.FSharpList<string> sealedRequiredEntries=global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("[Content_Types].xml",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("_rels/.rels",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/aasx-origin",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/_rels/aasx-origin.rels",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/data.json",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/files/00_source/model.ds2",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/files/00_source/twin.binding.json",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/files/01_runtime_ir/sealed_sdf.json",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/files/03_hmi_scada/hmi-tags.json",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/files/04_proofs_and_docs/package_manifest.json",global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))));global::Microsoft.FSharp.Core.FSharpOption<string> sealedMissing=global::Microsoft.FSharp.Collections.ListModule.TryFind<string>(new AasxPackageEngine.MissingFilePathFilter(files),sealedRequiredEntries);if(sealedMissing!=null){string sealedMissingEntry=sealedMissing.Value;return global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>>.NewError(new global::System.Tuple<string,string>("AAS-E403_PACKAGE_TAMPERED",global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string,string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string,string>,global::Microsoft.FSharp.Core.Unit,string,string,string>("Sealed AASX package is missing required OPC entry '%s'.")).Invoke(sealedMissingEntry)));}return global::Melronor.Aas.AasxPackageEngine.VerifyPackageManifest(aasxBytes,files,null);}
// Without a manifest, only the four core OPC entries are required, checked the same way in list
// order. Inside the try, data.json is parsed with parseSafeJsonObj only if it is present, and a
// top-level "$schema" key rejects the package; an absent file or a None parse skips this check.
// tryParsePrimaryEnvironmentJsonFromFiles must then yield an Environment or the package is
// rejected; otherwise VerifyEnvironmentPackage decides. An exception thrown by the parsing or
// verification in this block becomes an E403 error carrying the exception message instead of
// reaching the caller.
global::Microsoft.FSharp.Collections.FSharpList<string> requiredEntries=global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("[Content_Types].xml",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("_rels/.rels",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/aasx-origin",global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx/_rels/aasx-origin.rels",global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))));global::Microsoft.FSharp.Core.FSharpOption<string> missing=global::Microsoft.FSharp.Collections.ListModule.TryFind<string>(new AasxPackageEngine.MissingFilePathFilter(files),requiredEntries);if(missing!=null){string missingEntry=missing.Value;return global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>>.NewError(new global::System.Tuple<string,string>("AAS-E403_PACKAGE_TAMPERED",global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string,string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string,string>,global::Microsoft.FSharp.Core.Unit,string,string,string>("AASX package is missing required OPC entry '%s'.")).Invoke(missingEntry)));}else{try{global::Microsoft.FSharp.Core.FSharpOption<byte[]> dataPayloadOpt=global::Microsoft.FSharp.Collections.MapModule.TryFind<string,byte[]>("aasx/data.json",files);global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> obj=dataPayloadOpt!=null?global::Melronor.Aas.AasxPackageEngine.parseSafeJsonObj(dataPayloadOpt.Value):null;if((object)obj!=null&&obj.Value.ContainsKey("$schema")){return global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>>.NewError(new global::System.Tuple<string,string>("AAS-E403_PACKAGE_TAMPERED","IDTA v3.0 Environment in aasx/data.json must not contain non-metamodel property '$schema'."));}global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> spec=global::Melronor.Aas.AasxPackageEngine.tryParsePrimaryEnvironmentJsonFromFiles(files);if(spec==null){return global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>>.NewError(new global::System.Tuple<string,string>("AAS-E403_PACKAGE_TAMPERED","AASX package does not contain a valid IDTA v3.0 Environment (aasx/data.json or aasx/data.xml)."));}else{return global::Melronor.Aas.AasxPackageEngine.VerifyEnvironmentPackage(aasxBytes,files,spec,null);}}catch(global::System.Exception __exn){global::System.Exception ex=__exn;return global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>>.NewError(new global::System.Tuple<string,string>("AAS-E403_PACKAGE_TAMPERED",global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string,string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string,string>,global::Microsoft.FSharp.Core.Unit,string,string,string>("Failed to verify Lean Standard AASX package: %s")).Invoke(ex.Message)));}}}
/// <summary>
/// Reads the bounded ZIP entries of an AASX package, checks the required OPC
/// entries and the primary IDTA v3.0 Environment, and verifies the package.
/// </summary>
public static global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>> inspectAndVerify(byte[] aasxBytes){
// Tag 0 is the Ok case of FSharpResult. A ZIP-reading error is returned as the same code and
// message pair, rewrapped for the VerifiedAasxPackage result type, and no verification runs.
global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Collections.FSharpMap<string,byte[]>,global::System.Tuple<string,string>> matchValue=global::Melronor.Aas.AasxPackageEngine.readBoundedZipEntries(aasxBytes);if(matchValue.Tag==0){return global::Melronor.Aas.AasxPackageEngine.VerifyPackageEntries(aasxBytes,matchValue,null);}else{return global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Aas.VerifiedAasxPackage,global::System.Tuple<string,string>>.NewError(matchValue.ErrorValue);}}
/// <summary>
/// The static constructor runs once, before the first use of any static member of this class, and
/// only reads the shared pending counter, so the shared data is set up first; the counter starts at
/// zero as a static int does, and a value set elsewhere before that first use is kept.
/// </summary>
static AasxPackageEngine()
{
// Assigning to the discard keeps only the effect of the read; the value itself is not used.
int _ = global::AasRepositoryHelpers.AasSharedData.PendingCount;
}
}
}
