/*
 * Defines seven immutable cases of LdElement. Each case has a constructor that passes a fixed
 * integer tag to the LdElement base and copies its arguments into readonly fields, and each field
 * is exposed through a get-only property. Every case starts with localId and networkOrd as fields
 * 0 and 1, then adds its own data. The CompilationMapping attributes tie each property to the same
 * tag and to its constructor position, so FSharp.Core reflection can build or take apart a case in
 * argument order. Most cases also carry immutable FSharpList values of InConn.
 */
namespace Melronor.ArtifactScan
{
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

    public static partial class ArtifactScanLd
    {
        internal abstract partial class LdElement
        {
        /// <summary>
        /// InVar is case tag 2. It holds the two ids and a text string, and like ContinuationNode
        /// it has no InConn list.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal class InVar : LdElement
        {
/// <summary>
/// Backing fields are hidden from the debugger, so only the properties appear when an instance is
/// expanded.
/// </summary>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _exprText;

/// <summary>
/// The 2 passed to the base must equal the tag in every CompilationMapping attribute of this class.
/// If one changes without the other, F# reflection maps these properties to the wrong case.
/// </summary>
internal 
 InVar(int _localId, int _networkOrd, string _exprText) : 
    base(2)
{
 // Arguments are stored exactly as given, with no checks: a null exprText or a negative id is
 // accepted.
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_exprText = _exprText;
}

/// <summary>
/// (Field, 2, 0) marks this as position 0 of case tag 2, which is the first constructor parameter.
/// The sequence numbers 0, 1, 2 must stay in constructor order.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 2, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 2)]
 internal string exprText
{
get
{
return this.@_exprText;
}
}
}

        /// <summary>
        /// OutVar is case tag 3. It adds a target variable name and an InConn list to the two ids.
        /// The list is an immutable FSharpList, so one instance can be shared by several elements
        /// without one changing another's connections.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal class OutVar : LdElement
        {
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _targetVar;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Collections.FSharpList<InConn> _conns;

/// <summary>
/// No connections is expressed by FSharpList&lt;InConn&gt;.Empty, which is a non-null value. The
/// constructor stores whatever it receives without checking it.
/// </summary>
internal 
 OutVar(int _localId, int _networkOrd, string _targetVar, Microsoft.FSharp.Collections.FSharpList<InConn> _conns) : 
    base(3)
{
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_targetVar = _targetVar;
 this.@_conns = _conns;
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 3, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 2)]
 internal string targetVar
{
get
{
return this.@_targetVar;
}
}

/// <summary>
/// conns is position 3 of tag 3, the last constructor parameter, so F# reflection returns it fourth
/// when an OutVar is taken apart.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 3)]
 internal Microsoft.FSharp.Collections.FSharpList<InConn> conns
{
get
{
return this.@_conns;
}
}
}

        /// <summary>
        /// ContactNode is case tag 4, with six fields: the two ids, a negation flag, a
        /// ContactEdgeKind, a variable name and an InConn list.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal class ContactNode : LdElement
        {
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly bool _negated;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly ContactEdgeKind _edge;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _varName;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Collections.FSharpList<InConn> _conns;

/// <summary>
/// For example, ContactNode(10, 1, true, e, "X", list) yields localId 10, networkOrd 1, negated
/// true, edge e, varName "X" and conns list. This parameter order is the order of the attribute
/// sequence numbers 0 to 5.
/// </summary>
internal 
 ContactNode(int _localId, int _networkOrd, bool _negated, ContactEdgeKind _edge, string _varName, Microsoft.FSharp.Collections.FSharpList<InConn> _conns) : 
    base(4)
{
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_negated = _negated;
 this.@_edge = _edge;
 this.@_varName = _varName;
 this.@_conns = _conns;
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 4, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 2)]
 internal bool negated
{
get
{
return this.@_negated;
}
}

/// <summary>
/// (Field, 4, 3) reads as case tag 4, position 3. That is the fourth constructor parameter, edge.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 3)]
 internal ContactEdgeKind edge
{
get
{
return this.@_edge;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 4)]
 internal string varName
{
get
{
return this.@_varName;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 5)]
 internal Microsoft.FSharp.Collections.FSharpList<InConn> conns
{
get
{
return this.@_conns;
}
}
}

        /// <summary>
        /// CoilNode is case tag 5. It matches ContactNode's layout field for field, except that
        /// position 3 is a CoilStorageKind rather than a ContactEdgeKind. The two are separate
        /// subclasses, so code handling both must test for each type.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal class CoilNode : LdElement
        {
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly bool _negated;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly CoilStorageKind _storage;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _varName;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Collections.FSharpList<InConn> _conns;

/// <summary>
/// The tag 5 passed here is the same number used by all six CompilationMapping attributes below.
/// </summary>
internal 
 CoilNode(int _localId, int _networkOrd, bool _negated, CoilStorageKind _storage, string _varName, Microsoft.FSharp.Collections.FSharpList<InConn> _conns) : 
    base(5)
{
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_negated = _negated;
 this.@_storage = _storage;
 this.@_varName = _varName;
 this.@_conns = _conns;
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 5, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 2)]
 internal bool negated
{
get
{
return this.@_negated;
}
}

/// <summary>
/// storage occupies position 3 of tag 5, the same slot edge fills in ContactNode.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 3)]
 internal CoilStorageKind storage
{
get
{
return this.@_storage;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 4)]
 internal string varName
{
get
{
return this.@_varName;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 5)]
 internal Microsoft.FSharp.Collections.FSharpList<InConn> conns
{
get
{
return this.@_conns;
}
}
}

        /// <summary>
        /// ConnectorNode is case tag 6 and ContinuationNode is tag 7. Both carry a labelName, but
        /// only the connector also carries an InConn list.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal class ConnectorNode : LdElement
        {
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _labelName;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Collections.FSharpList<InConn> _conns;

/// <summary>
/// The 6 passed to the base pairs this constructor with the (Field, 6, n) attributes below. The
/// four parameters correspond to positions 0 to 3 in order.
/// </summary>
internal 
 ConnectorNode(int _localId, int _networkOrd, string _labelName, Microsoft.FSharp.Collections.FSharpList<InConn> _conns) : 
    base(6)
{
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_labelName = _labelName;
 this.@_conns = _conns;
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 6, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 2)]
 internal string labelName
{
get
{
return this.@_labelName;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 3)]
 internal Microsoft.FSharp.Collections.FSharpList<InConn> conns
{
get
{
return this.@_conns;
}
}
}

        /// <summary>
        /// ContinuationNode is case tag 7. It has three fields (the two ids and a label name) and
        /// no InConn list.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal class ContinuationNode : LdElement
        {
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _labelName;

/// <summary>
/// The 7 given to the base keeps this case apart from ConnectorNode's 6, even though both start
/// with the same three fields.
/// </summary>
internal 
 ContinuationNode(int _localId, int _networkOrd, string _labelName) : 
    base(7)
{
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_labelName = _labelName;
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 7, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 2)]
 internal string labelName
{
get
{
return this.@_labelName;
}
}
}

        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        internal partial class BlockNode : LdElement
        {
/// <summary>
/// BlockNode is case tag 8 and is declared partial. Unlike the other cases, its connections are
/// grouped per input as (name, InConn list) pairs, next to a separate list of output names and an
/// optional instance name.
/// </summary>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _localId;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly int _networkOrd;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly string _typeName;

/// <summary>
/// FSharp.Core represents None of FSharpOption as null, so a block without an instance name stores
/// null here. Test for null before reading Value.
/// </summary>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Core.FSharpOption<string> _instanceNameOpt;

/// <summary>
/// Each tuple pairs an input name with its own InConn list. The outer list keeps the order it was
/// built in, and duplicate names are not rejected here.
/// </summary>
[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<InConn>>> _inputs;

[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
 internal readonly Microsoft.FSharp.Collections.FSharpList<string> _outputs;

/// <summary>
/// The six parameters map to positions 0 to 5 of tag 8. The option and both lists are stored
/// without copying or validation.
/// </summary>
internal 
 BlockNode(int _localId, int _networkOrd, string _typeName, Microsoft.FSharp.Core.FSharpOption<string> _instanceNameOpt, Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<InConn>>> _inputs, Microsoft.FSharp.Collections.FSharpList<string> _outputs) : 
    base(8)
{
 this.@_localId = _localId;
 this.@_networkOrd = _networkOrd;
 this.@_typeName = _typeName;
 this.@_instanceNameOpt = _instanceNameOpt;
 this.@_inputs = _inputs;
 this.@_outputs = _outputs;
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0)]
 internal int localId
{
get
{
return this.@_localId;
}
}

[global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 8, 1)]
 internal int networkOrd
{
get
{
return this.@_networkOrd;
}
}

/// <summary>
/// typeName is position 2 of tag 8, the third constructor parameter, after the two ids.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 2)]
 internal string typeName
{
get
{
return this.@_typeName;
}
}
}
        }
    }
}
