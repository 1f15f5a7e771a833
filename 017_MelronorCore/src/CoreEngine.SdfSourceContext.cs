/*
 * Holds the results of reading one source text in a single object: the raw text, its tokens,
 * syntax diagnostics, the declared project, and many lookup tables that tie declarations,
 * references, call data and initializers back to where they came from. Callers build it once by
 * passing every value to the constructor in a fixed order. Other code then reads the values
 * through getter-only properties. Most of the tables are immutable F# maps and lists, but the
 * token array and the endpoint dictionary are ordinary mutable .NET collections that are held by
 * reference.
 */
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.Core;

public static partial class CoreEngine {
  [Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  internal sealed partial class SdfSourceContext :
    IEquatable<SdfSourceContext>, IStructuralEquatable {
    /// <summary>
    /// Each field is hidden from the debugger, so a debugger view shows the matching property
    /// instead of listing every value twice. The fields are internal and not readonly, so code in
    /// the same assembly can still assign them directly and bypass the getter-only properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _rawSource;
    /// <summary>
    /// The constructor keeps the caller's array reference without copying it, so later writes to
    /// that array change what Tokens returns.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Tok[] _tokens;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Diagnostic> _syntaxDiagnostics;
    /// <summary>
    /// The constructor stores this count unchecked, so negative values are not rejected.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int _legacySkipWhenCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ProjectDecl _declaredProject;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool _recoveringParse;
    /// <summary>
    /// The key nests a (string, optional string) pair inside an outer pair with a second string,
    /// and each key maps to a list of strings. FSharpMap is immutable, so adding an entry produces
    /// a new map, and a context holding the new map has to be built.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<Tuple<string, FSharpOption<string>>, string>, FSharpList<string>> _referenceOrigins;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<ApiDeclarationOrigin> _apiDeclarationOrigins;
    /// <summary>
    /// This is the only Dictionary among the tables. Entries are matched by EndpointItem's
    /// equality, and because the reference is shared with whoever built the context, later Add or
    /// Remove calls on it are visible here.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Dictionary<EndpointItem, string> _endpointOrigins;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, FSharpList<string>> _systemIndexNames;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<WorkInstanceOrigin> _workInstances;
    /// <summary>
    /// Links, mutexes and zone mutexes all use the same (string, optional string) key shape, so one
    /// key value can be used to look up all three tables.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<CausalLink>> _declaredLinks;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<MutexPair>> _declaredMutexes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<ZoneMutexDecl>> _declaredZoneMutexes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<StandaloneReference> _standaloneReferences;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallNodeSource> _callNodes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallEdgeSource> _callEdges;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallCaptureIssue> _callCaptureIssues;
    /// <summary>
    /// This flag is stored separately from the call node, edge and issue lists, and the constructor
    /// does not check that the two agree.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool _callCaptureRequested;
    /// <summary>
    /// The key is a triple of a string, an optional string and a string, and each key maps to a
    /// list of ints.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<string, FSharpOption<string>, string>, FSharpList<int>> _callProjectionOrigins;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<ExpressionOrigin> _expressionOrigins;
    /// <summary>
    /// F# represents None as null, so test IsSome or compare with null before reading Value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<Tok> _projectOpenBraceToken;
    /// <summary>
    /// Each entry pairs a token with a list of (string, token) pairs.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<Tok, FSharpList<Tuple<string, Tok>>>> _activeSystemsDeclSpans;
    /// <summary>
    /// The second and third token slots are options and may be null when empty; the last token is
    /// always present in the tuple's type.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>> _systemHeaderSpans;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<IoAddressOrigin> _ioAddressOrigins;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<IoAddressOwner, int>, Tok[]> _outputExprOrigins;
    /// <summary>
    /// The product and variable initializer tables have the same shape: a pair of ints maps to four
    /// ints. Because of this, swapping them in the constructor call still compiles.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<int, int>, Tuple<int, int, int, int>> _productInitializerSpans;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<int, int>, Tuple<int, int, int, int>> _variableInitializerSpans;
    /// <summary>
    /// Every property only returns its backing field and does no computation. Marking the getters
    /// as non-user code lets the debugger step over them.
    /// </summary>
    internal string RawSource {
      [DebuggerNonUserCode]
      get {
        return _rawSource;
      }
    }
    /// <summary>
    /// This returns the stored array itself and not a copy.
    /// </summary>
    internal Tok[] Tokens {
      [DebuggerNonUserCode]
      get {
        return _tokens;
      }
    }
    internal FSharpList<Diagnostic> SyntaxDiagnostics {
      [DebuggerNonUserCode]
      get {
        return _syntaxDiagnostics;
      }
    }
    internal int LegacySkipWhenCount {
      [DebuggerNonUserCode]
      get {
        return _legacySkipWhenCount;
      }
    }
    internal ProjectDecl DeclaredProject {
      [DebuggerNonUserCode]
      get {
        return _declaredProject;
      }
    }
    internal bool RecoveringParse {
      [DebuggerNonUserCode]
      get {
        return _recoveringParse;
      }
    }
    internal FSharpMap<Tuple<Tuple<string, FSharpOption<string>>, string>, FSharpList<string>> ReferenceOrigins {
      [DebuggerNonUserCode]
      get {
        return _referenceOrigins;
      }
    }
    internal FSharpList<ApiDeclarationOrigin> ApiDeclarationOrigins {
      [DebuggerNonUserCode]
      get {
        return _apiDeclarationOrigins;
      }
    }
    /// <summary>
    /// This returns the live dictionary, so callers who mutate it change the context's state.
    /// </summary>
    internal Dictionary<EndpointItem, string> EndpointOrigins {
      [DebuggerNonUserCode]
      get {
        return _endpointOrigins;
      }
    }
    internal FSharpMap<string, FSharpList<string>> SystemIndexNames {
      [DebuggerNonUserCode]
      get {
        return _systemIndexNames;
      }
    }
    internal FSharpList<WorkInstanceOrigin> WorkInstances {
      [DebuggerNonUserCode]
      get {
        return _workInstances;
      }
    }
    internal FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<CausalLink>> DeclaredLinks {
      [DebuggerNonUserCode]
      get {
        return _declaredLinks;
      }
    }
    internal FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<MutexPair>> DeclaredMutexes {
      [DebuggerNonUserCode]
      get {
        return _declaredMutexes;
      }
    }
    internal FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<ZoneMutexDecl>> DeclaredZoneMutexes {
      [DebuggerNonUserCode]
      get {
        return _declaredZoneMutexes;
      }
    }
    internal FSharpList<StandaloneReference> StandaloneReferences {
      [DebuggerNonUserCode]
      get {
        return _standaloneReferences;
      }
    }
    internal FSharpList<CallNodeSource> CallNodes {
      [DebuggerNonUserCode]
      get {
        return _callNodes;
      }
    }
    internal FSharpList<CallEdgeSource> CallEdges {
      [DebuggerNonUserCode]
      get {
        return _callEdges;
      }
    }
    internal FSharpList<CallCaptureIssue> CallCaptureIssues {
      [DebuggerNonUserCode]
      get {
        return _callCaptureIssues;
      }
    }
    internal bool CallCaptureRequested {
      [DebuggerNonUserCode]
      get {
        return _callCaptureRequested;
      }
    }
    internal FSharpMap<Tuple<string, FSharpOption<string>, string>, FSharpList<int>> CallProjectionOrigins {
      [DebuggerNonUserCode]
      get {
        return _callProjectionOrigins;
      }
    }
    internal FSharpList<ExpressionOrigin> ExpressionOrigins {
      [DebuggerNonUserCode]
      get {
        return _expressionOrigins;
      }
    }
    /// <summary>
    /// This returns null when the option is None.
    /// </summary>
    internal FSharpOption<Tok> ProjectOpenBraceToken {
      [DebuggerNonUserCode]
      get {
        return _projectOpenBraceToken;
      }
    }
    internal FSharpList<Tuple<Tok, FSharpList<Tuple<string, Tok>>>> ActiveSystemsDeclSpans {
      [DebuggerNonUserCode]
      get {
        return _activeSystemsDeclSpans;
      }
    }
    internal FSharpList<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>> SystemHeaderSpans {
      [DebuggerNonUserCode]
      get {
        return _systemHeaderSpans;
      }
    }
    internal FSharpList<IoAddressOrigin> IoAddressOrigins {
      [DebuggerNonUserCode]
      get {
        return _ioAddressOrigins;
      }
    }
    internal FSharpMap<Tuple<IoAddressOwner, int>, Tok[]> OutputExprOrigins {
      [DebuggerNonUserCode]
      get {
        return _outputExprOrigins;
      }
    }
    internal FSharpMap<Tuple<int, int>, Tuple<int, int, int, int>> ProductInitializerSpans {
      [DebuggerNonUserCode]
      get {
        return _productInitializerSpans;
      }
    }
    internal FSharpMap<Tuple<int, int>, Tuple<int, int, int, int>> VariableInitializerSpans {
      [DebuggerNonUserCode]
      get {
        return _variableInitializerSpans;
      }
    }
    /// <summary>
    /// The trimmer is told to keep all public and non-public fields and properties of this type
    /// whenever the constructor is kept. Reflection-driven code, such as the %+A formatting in
    /// ToString, reads those members and would lose them if they were trimmed away.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields, typeof(SdfSourceContext))]
    internal SdfSourceContext(string rawSource, Tok[] tokens, FSharpList<Diagnostic> syntaxDiagnostics, int legacySkipWhenCount, ProjectDecl declaredProject, bool recoveringParse, FSharpMap<Tuple<Tuple<string, FSharpOption<string>>, string>, FSharpList<string>> referenceOrigins, FSharpList<ApiDeclarationOrigin> apiDeclarationOrigins, Dictionary<EndpointItem, string> endpointOrigins, FSharpMap<string, FSharpList<string>> systemIndexNames, FSharpList<WorkInstanceOrigin> workInstances, FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<CausalLink>> declaredLinks, FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<MutexPair>> declaredMutexes, FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<ZoneMutexDecl>> declaredZoneMutexes, FSharpList<StandaloneReference> standaloneReferences, FSharpList<CallNodeSource> callNodes, FSharpList<CallEdgeSource> callEdges, FSharpList<CallCaptureIssue> callCaptureIssues, bool callCaptureRequested, FSharpMap<Tuple<string, FSharpOption<string>, string>, FSharpList<int>> callProjectionOrigins, FSharpList<ExpressionOrigin> expressionOrigins, FSharpOption<Tok> projectOpenBraceToken, FSharpList<Tuple<Tok, FSharpList<Tuple<string, Tok>>>> activeSystemsDeclSpans, FSharpList<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>> systemHeaderSpans, FSharpList<IoAddressOrigin> ioAddressOrigins, FSharpMap<Tuple<IoAddressOwner, int>, Tok[]> outputExprOrigins, FSharpMap<Tuple<int, int>, Tuple<int, int, int, int>> productInitializerSpans, FSharpMap<Tuple<int, int>, Tuple<int, int, int, int>> variableInitializerSpans) {
      // Every argument is stored exactly as passed, with no null checks, copies or validation.
      // Many parameters share a type, such as the two bools and the two initializer-span maps, so
      // arguments passed in the wrong order would compile without error and silently mix up the
      // data.
      _rawSource = rawSource;
      _tokens = tokens;
      _syntaxDiagnostics = syntaxDiagnostics;
      _legacySkipWhenCount = legacySkipWhenCount;
      _declaredProject = declaredProject;
      _recoveringParse = recoveringParse;
      _referenceOrigins = referenceOrigins;
      _apiDeclarationOrigins = apiDeclarationOrigins;
      _endpointOrigins = endpointOrigins;
      _systemIndexNames = systemIndexNames;
      _workInstances = workInstances;
      _declaredLinks = declaredLinks;
      _declaredMutexes = declaredMutexes;
      _declaredZoneMutexes = declaredZoneMutexes;
      _standaloneReferences = standaloneReferences;
      _callNodes = callNodes;
      _callEdges = callEdges;
      _callCaptureIssues = callCaptureIssues;
      _callCaptureRequested = callCaptureRequested;
      _callProjectionOrigins = callProjectionOrigins;
      _expressionOrigins = expressionOrigins;
      _projectOpenBraceToken = projectOpenBraceToken;
      _activeSystemsDeclSpans = activeSystemsDeclSpans;
      _systemHeaderSpans = systemHeaderSpans;
      _ioAddressOrigins = ioAddressOrigins;
      _outputExprOrigins = outputExprOrigins;
      _productInitializerSpans = productInitializerSpans;
      _variableInitializerSpans = variableInitializerSpans;
    }
    /// <summary>
    /// The "%+A" format builds a function from SdfSourceContext to string, and the call applies it
    /// to this. The result is a structured dump of the record's values, which can be large when the
    /// token array and tables are big.
    /// </summary>
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SdfSourceContext, string>, Unit, string, string, SdfSourceContext>("%+A")).Invoke(this);
    }
  }
}
