/*
 * Adapts curried F# function values for the code generator. Most classes here hold an FSharpFunc
 * in Target, and each time they get one argument they call that target at once and wrap the
 * function it returns in the next adapter. A chain such as int, then string, string and int ends
 * in a plain forwarder that returns the final string. Plain forwarders pass their one argument
 * straight to Target and return its result. Two classes hold real logic: a predicate over
 * endpoints checked against a map of works, and a formatter that turns an endpoint into a mutex
 * label.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen {
public static partial class CodegenEngine {
  /// <summary>
  /// Second stage of the five-argument chain started by CurriedIntArgPartial; the remaining string,
  /// string and int arguments go to whatever function Target returns, with no further adapters.
  /// </summary>
  internal sealed class CurriedStringArgPartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> {
    /// <summary>
    /// Public and writable, so it can be swapped after construction; Invoke reads it afresh on
    /// every call.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Target;

    internal CurriedStringArgPartial(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> target) {
      Target = target;
    }

    /// <summary>
    /// The target's result is returned unwrapped, so later arguments reach the function Target
    /// produced directly.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> next = Target.Invoke(arg);
      return next;
    }
  }

  /// <summary>
  /// Entry adapter for a function taking int, string, string, string and int and returning a
  /// string; only the first two steps are wrapped here.
  /// </summary>
  internal sealed class CurriedIntArgPartial : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> {
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Target;

    internal CurriedIntArgPartial(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> target) {
      Target = target;
    }

    /// <summary>
    /// Target runs as soon as the int is supplied: Invoke(3) calls Target.Invoke(3) once and wraps
    /// the resulting function in CurriedStringArgPartial. Any work the target does with the int
    /// happens now, not when the last argument arrives, and calling Invoke twice runs the target
    /// twice.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(int arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> next = Target.Invoke(arg);
      return new CurriedStringArgPartial(next);
    }
  }

  /// <summary>
  /// Final stage behind IntStringPartialA: forwards the string unchanged and returns Target's
  /// string.
  /// </summary>
  internal sealed class StringForwarderH : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderH(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  internal sealed class IntStringPartialA : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntStringPartialA(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    /// <summary>
    /// The int goes to Target now; the string-to-string function it returns is wrapped in
    /// StringForwarderH, so the caller still gets a function and the string is forwarded later.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderH(next);
    }
  }

  /// <summary>
  /// Predicate over endpoints that keeps a reference to a map of works keyed by id.
  /// </summary>
  internal sealed class EndpointWorkFilter : FSharpFunc<EndpointItem, bool> {
    /// <summary>
    /// Set once by the constructor; Invoke only reads it to look up keys.
    /// </summary>
    public FSharpMap<string, IrWork> worksById;

    internal EndpointWorkFilter(FSharpMap<string, IrWork> worksById) {
      this.worksById = worksById;
    }

    public override bool Invoke(EndpointItem t) {
      EndpointRole role = t.Role;
      EndpointRole exitRole = EndpointRole.ExitRole;
      // Exit endpoints are rejected before the map is consulted, so an exit endpoint yields false
      // even when its Ref is a key in worksById. The role test uses F# generic equality, not
      // reference identity.
      if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer)) {
        // Any other role passes only when Ref is a key of worksById: with keys "a" and "b", Ref
        // "a" gives true and Ref "c" gives false.
        return MapModule.ContainsKey<string, IrWork>(t.Ref, worksById);
      }
      return false;
    }
  }

  internal sealed class MutexLabelFormatter : FSharpFunc<EndpointItem, string> {
    /// <summary>
    /// The class has no fields, so this single shared instance can serve every call.
    /// </summary>
    internal static readonly MutexLabelFormatter Instance = new MutexLabelFormatter();

    internal MutexLabelFormatter() {
    }

    public override string Invoke(EndpointItem t) {
      // Builds the label from the prefix W_, then safeStId applied to the endpoint's Ref, then the
      // suffix _MUTEX_OK; the endpoint's role plays no part.
      return "W_" + safeStId(t.Ref) + "_MUTEX_OK";
    }
  }

  internal sealed class StringForwarderA : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderA(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// IntPartialA through IntPartialF share one shape: the int goes to Target, and the result is
  /// wrapped in a matching forwarder (A with StringForwarderA, B with C, C with D, D with E, E with
  /// F, F with G).
  /// </summary>
  internal sealed class IntPartialA : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntPartialA(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderA(next);
    }
  }

  internal sealed class StringForwarderB : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderB(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Same pattern with a string as the first argument: Target receives it now, and the returned
  /// string function is wrapped in StringForwarderB.
  /// </summary>
  internal sealed class StringPartialA : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> Target;

    internal StringPartialA(FSharpFunc<string, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderB(next);
    }
  }

  internal sealed class StringForwarderC : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderC(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the int immediately and defers the string step to StringForwarderC.
  /// </summary>
  internal sealed class IntPartialB : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntPartialB(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderC(next);
    }
  }

  internal sealed class StringForwarderD : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderD(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the int immediately and defers the string step to StringForwarderD.
  /// </summary>
  internal sealed class IntPartialC : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntPartialC(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderD(next);
    }
  }

  internal sealed class StringForwarderE : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderE(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the int immediately and defers the string step to StringForwarderE.
  /// </summary>
  internal sealed class IntPartialD : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntPartialD(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderE(next);
    }
  }

  internal sealed class StringForwarderF : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderF(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the int immediately and defers the string step to StringForwarderF.
  /// </summary>
  internal sealed class IntPartialE : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntPartialE(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderF(next);
    }
  }

  internal sealed class StringForwarderG : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderG(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the int immediately and defers the string step to StringForwarderG.
  /// </summary>
  internal sealed class IntPartialF : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> Target;

    internal IntPartialF(FSharpFunc<int, FSharpFunc<string, string>> target) {
      Target = target;
    }

    public override FSharpFunc<string, string> Invoke(int arg) {
      FSharpFunc<string, string> next = Target.Invoke(arg);
      return new StringForwarderG(next);
    }
  }

  /// <summary>
  /// Last stage of the chain that begins at IntPartialG: it forwards the closing int to Target and
  /// returns the final string.
  /// </summary>
  internal sealed class IntStringForwarder : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Target;

    internal IntStringForwarder(FSharpFunc<int, string> target) {
      Target = target;
    }

    public override string Invoke(int arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the first string now and wraps the int-taking rest in IntStringForwarder.
  /// </summary>
  internal sealed class StringIntPartialA : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> Target;

    internal StringIntPartialA(FSharpFunc<string, FSharpFunc<int, string>> target) {
      Target = target;
    }

    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> next = Target.Invoke(arg);
      return new IntStringForwarder(next);
    }
  }

  /// <summary>
  /// Middle stage of a four-argument chain: after this string is applied, the remaining string and
  /// int steps are wrapped by StringIntPartialA and then IntStringForwarder.
  /// </summary>
  internal sealed class StringPartialB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Target;

    internal StringPartialB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> target) {
      Target = target;
    }

    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<int, string>> next = Target.Invoke(arg);
      return new StringIntPartialA(next);
    }
  }

  /// <summary>
  /// Entry of the chain IntPartialG, StringPartialB, StringIntPartialA and IntStringForwarder for a
  /// function of int, string, string and int that returns a string. Applying 1, "x", "y" and 2
  /// calls the target once per step, and only the step that takes 2 yields the string.
  /// </summary>
  internal sealed class IntPartialG : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> {
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Target;

    internal IntPartialG(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> target) {
      Target = target;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(int arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> next = Target.Invoke(arg);
      return new StringPartialB(next);
    }
  }

  /// <summary>
  /// Final forwarder for the IntPartialH chain; passes the closing int to Target.
  /// </summary>
  internal sealed class IntStringForwarderB : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Target;

    internal IntStringForwarderB(FSharpFunc<int, string> target) {
      Target = target;
    }

    public override string Invoke(int arg) {
      return Target.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies a string now and wraps the remaining int step in IntStringForwarderB.
  /// </summary>
  internal sealed class StringIntPartialB : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> Target;

    internal StringIntPartialB(FSharpFunc<string, FSharpFunc<int, string>> target) {
      Target = target;
    }

    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> next = Target.Invoke(arg);
      return new IntStringForwarderB(next);
    }
  }

  /// <summary>
  /// Second stage of the IntPartialH chain; the returned function is wrapped in StringIntPartialB.
  /// </summary>
  internal sealed class StringPartialC : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Target;

    internal StringPartialC(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> target) {
      Target = target;
    }

    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<int, string>> next = Target.Invoke(arg);
      return new StringIntPartialB(next);
    }
  }

  /// <summary>
  /// Same four-step shape as IntPartialG, built from StringPartialC, StringIntPartialB and
  /// IntStringForwarderB instead.
  /// </summary>
  internal sealed class IntPartialH : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> {
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Target;

    internal IntPartialH(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> target) {
      Target = target;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(int arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> next = Target.Invoke(arg);
      return new StringPartialC(next);
    }
  }

  /// <summary>
  /// Plain forwarder: passes the string to Target and returns its result unchanged.
  /// </summary>
  internal sealed class StringForwarderI : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Target;

    internal StringForwarderI(FSharpFunc<string, string> target) {
      Target = target;
    }

    public override string Invoke(string arg) {
      return Target.Invoke(arg);
    }
  }
}
}
