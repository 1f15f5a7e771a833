using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>DS2 text writer helpers: identifiers, literals, references and endpoint lists.</summary>
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// A name is written bare only when it has identifier shape, passes the unquoted-identifier
        /// check and is no reserved keyword; any other name is quoted, with backslash and quote
        /// escaped.
        /// </summary>
        public static string formatIdent(string name)
        {
            string n = name ?? "";
            if (Regex.IsMatch(n, @"^[^\W\d][\w]*$") && GuardExpressions.isValidUnquotedIdent(n) && !SetModule.Contains(n, CoreEngine.reservedNameKeywords))
            {
                return n;
            }
            return "\"" + n.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>The text as a quoted JSON string literal (also the DS2 string literal form).</summary>
        internal static string jsonEscapeString(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        /// <summary>A named declaration node: ElementUid first, then OriginalName, then the fields.</summary>
        public static ModelNode mkNamed(string kind, string uid, string name, FSharpList<Tuple<string, ModelValue>> fields)
        {
            return mkNode(kind, FSharpOption<string>.Some(uid), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("OriginalName", ModelValue.NewMString(name)), fields));
        }

        /// <summary>
        /// The child nodes that <see cref="ordered"/> attached to n (those carrying a
        /// DeclarationOrder), in declaration order.
        /// </summary>
        internal static FSharpList<ModelNode> CollectDeclaredNodes(ModelNode n)
        {
            var found = new List<ModelNode>();
            foreach (var field in n.nodeFields)
            {
                if (field.Item2 is ModelValue.MNode one)
                {
                    found.Add(one.Item);
                }
                else if (field.Item2 is ModelValue.MNodeList many)
                {
                    found.AddRange(many.Item);
                }
            }
            var declared = found.Where(c => tryGetField("DeclarationOrder", c) != null).OrderBy(c => getIntField("DeclarationOrder", c));
            return ListModule.OfSeq(declared);
        }

        /// <summary>A typed value as a DS2 literal: strings quoted, everything else as its lexical form.</summary>
        public static string FormatTypedValue(TypedPropVal p)
        {
            return string.Equals(p.Ds2Type, "string", StringComparison.Ordinal) ? jsonEscapeString(p.Value) : p.Value;
        }

        /// <summary>
        /// The reference text of a node seen from the current system and flow: the bare name inside
        /// the same flow, "Flow.Name" inside the same system, "System.Flow.Name" (or
        /// "System.Name" for a system-level node) from elsewhere; a variable's name follows "variable.".
        /// </summary>
        public static string FormatReference(Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, ModelNode target, FSharpOption<ModelNode> curSysOpt, FSharpOption<ModelNode> curFlowOpt)
        {
            string uid = getStringField("ElementUid", target);
            string name = formatInstance(getStringField("OriginalName", target));
            ownerSystem.TryGetValue(uid, out ModelNode sys);
            ownerFlow.TryGetValue(uid, out ModelNode flow);
            bool sameSys = sys == null || (curSysOpt != null && ReferenceEquals(sys, curSysOpt.Value)) || (curSysOpt != null && sys.Equals(curSysOpt.Value));
            bool sameFlow = flow == null || (curFlowOpt != null && (ReferenceEquals(flow, curFlowOpt.Value) || flow.Equals(curFlowOpt.Value)));
            var parts = new List<string>();
            if (!sameSys)
            {
                parts.Add(formatInstance(getStringField("OriginalName", sys)));
            }
            if (flow != null && (!sameSys || !sameFlow))
            {
                parts.Add(formatIdent(getStringField("OriginalName", flow)));
            }
            if (string.Equals(target.nodeKind, "Variable")) parts.Add("variable");
            parts.Add(name);
            return string.Join(".", parts);
        }

        /// <summary>
        /// The endpoints of a causal, each described by DescribeEndpoint, joined by ", "; several
        /// endpoints are one bracketed group "(a, b)".
        /// </summary>
        internal static string JoinEndpointList(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, FSharpList<ModelNode> endpoints, ModelNode curSys, FSharpOption<ModelNode> curFlowOpt, FSharpOption<FSharpMap<string, string>> callOverrideOpt)
        {
            string joined = string.Join(", ", ListModule.Map(new NodeFlowResolver(registry, ownerSystem, ownerFlow, curSys, curFlowOpt, callOverrideOpt), endpoints));
            return endpoints.Length > 1 ? "(" + joined + ")" : joined;
        }
    
        /// <summary>
        /// One causal endpoint as DS2 text: a work endpoint is the work's reference, after "drop"
        /// when it drops; a call endpoint takes its override text when the map holds the call, else
        /// its API reference.
        /// </summary>
        internal static string DescribeEndpoint(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, ModelNode endpoint, ModelNode curSys, FSharpOption<ModelNode> curFlowOpt, FSharpOption<FSharpMap<string, string>> callOverrideOpt)
        {
            if (string.Equals(endpoint.nodeKind, "CallEndpoint", StringComparison.Ordinal))
            {
                string callUid = getRefField("CallRef", endpoint);
                var overrideOpt = callOverrideOpt == null ? null : MapModule.TryFind(callUid, callOverrideOpt.Value);
                if (overrideOpt != null)
                {
                    return overrideOpt.Value;
                }
                ModelNode call = ResolveNode(registry, callUid);
                return FormatReference(ownerSystem, ownerFlow, ResolveNode(registry, getRefField("ApiRef", call)), FSharpOption<ModelNode>.Some(curSys), curFlowOpt);
            }
            return (getBoolField("Drop", endpoint) ? "drop " : "") + FormatReference(ownerSystem, ownerFlow, ResolveNode(registry, getRefField("WorkRef", endpoint)), FSharpOption<ModelNode>.Some(curSys), curFlowOpt);
        }
    }
}
