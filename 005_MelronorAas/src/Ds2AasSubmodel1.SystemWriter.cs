/*
 * Renders one system node as brace-delimited text lines, all appended to the caller's shared
 * `lines` list in document order. The system's children from CollectDeclaredNodes are walked once
 * and dispatched on nodeKind: variables, observations, apis, zone mutexes, causal links and flows
 * each get their own line shape. References to other nodes are looked up in `registry` and printed
 * by FormatReference with this system `s` as context. Nested bodies go to AppendNodeLines and
 * WriteFlowNode, which receive the same registry, owner maps, propStr and list. Indentation always
 * comes from `depth`, so callers control nesting by passing a larger depth.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas {
  public static partial class Ds2AasSubmodel1 {
    internal static void WriteSystem(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, FSharpFunc<TypedPropVal, string> propStr, List<string> lines, ModelNode s, int depth, FSharpOption<string> headerNameOpt) {
      // Two spaces per depth level; depth 0 gives an empty indent and depth 2 gives four spaces,
      // and every line below is prefixed with this.
      string indent = StringModule.Replicate(depth, "  ");
      // An explicit headerNameOpt wins; only when it is None is the node's own OriginalName,
      // passed through formatIdent, used after the "system " keyword.
      string headerKw = String.Concat("system ", Operators.DefaultArg<string>(headerNameOpt, formatIdent(getStringField("OriginalName", s))));
      // Opens the block, e.g. depth 0 and name Line1 give "system Line1 {"; the matching "}" is
      // written after the loop at the same indent.
      lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s%s {")).Invoke(indent).Invoke(headerKw));
      FSharpList<ModelNode> children = CollectDeclaredNodes(s);
      // A non-null TailOrNull means the current F# list cell is not the empty list, so the loop
      // visits each child once, in list order.
      while (children.TailOrNull != null) {
        ModelNode c = children.HeadOrDefault;
        // Children whose kind matches none of the branches below are skipped without output.
        string h = c.nodeKind;
        if (string.Equals(h, "Variable")) {
          FSharpOption<ModelValue> initOpt = tryGetField("InitialValue", c);
          TypedPropVal init;
          // A variable must carry an InitialValue that is a typed property value; a missing field
          // or any other value shape throws.
          if (initOpt != null && initOpt.Value is ModelValue.MTypedProp typedProp) {
            init = typedProp.item;
          } else {
            throw new Exception("Missing Variable InitialValue");
          }
          // With DataType int, name x and initial value 0 this becomes "variable int x = 0".
          string decl = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("variable %s %s = %s")).Invoke(getStringField("DataType", c)).Invoke(formatIdent(getStringField("OriginalName", c))).Invoke(FormatTypedValue(init));
          FSharpOption<ModelValue> writable = tryGetField("Writable", c);
          FSharpOption<ModelValue> bounds = tryGetField("Bounds", c);
          // Without Writable and Bounds the declaration is a single line ending in ";"; if either
          // is present it opens a nested block instead.
          if (writable == null && bounds == null) {
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  %s;")).Invoke(indent).Invoke(decl));
          } else {
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  %s {")).Invoke(indent).Invoke(decl));
            // A Writable field of any shape other than MBool prints nothing, so the block can end
            // up empty.
            if (writable != null && writable.Value is ModelValue.MBool boolValue) {
              bool b = boolValue.item;
              string bStr = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    writable %s;")).Invoke(indent).Invoke(b ? "true" : "false");
              lines.Add(bStr);
            }
            // Each bound is written only if its literal is present, so a range with neither min
            // nor max also leaves an empty block; the literals are emitted as stored, not
            // reformatted.
            if (bounds != null && bounds.Value is ModelValue.MRange rangeValue) {
              RangeVal r = rangeValue.item;
              FSharpOption<string> minOpt = r.MinLiteral;
              if (minOpt != null) {
                string mn = minOpt.Value;
                string boundStr_min = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    min %s;")).Invoke(indent).Invoke(mn);
                lines.Add(boundStr_min);
              }
              FSharpOption<string> maxOpt = r.MaxLiteral;
              if (maxOpt != null) {
                string mx = maxOpt.Value;
                string boundStr_max = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    max %s;")).Invoke(indent).Invoke(mx);
                lines.Add(boundStr_max);
              }
            }
            // Closes the variable block at the variable's own indentation, two spaces deeper than
            // the system header.
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s  }")).Invoke(indent));
          }
        } else if (string.Equals(h, "Observation")) {
          string name = formatIdent(getStringField("OriginalName", c));
          string form = getStringField("Form", c);
          // Any Form other than "Alias" is treated as a full observation whose body is written as
          // a block.
          if (string.Equals(form, "Alias")) {
            // The alias target is resolved from TargetRef and printed relative to system s, giving
            // e.g. "observe speed = <reference>;".
            ModelNode target = ResolveNode(registry, getRefField("TargetRef", c));
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s  observe %s = %s;")).Invoke(indent).Invoke(name).Invoke(FormatReference(ownerSystem, ownerFlow, target, FSharpOption<ModelNode>.Some(s), null)));
          } else {
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  observe %s {")).Invoke(indent).Invoke(name));
            // Depth + 2 makes the nested lines four spaces deeper than the system header, matching
            // the member lines written by the other branches.
            AppendNodeLines(registry, ownerSystem, ownerFlow, propStr, lines, c, s, null, depth + 2, null);
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s  }")).Invoke(indent));
          }
        } else if (string.Equals(h, "Api")) {
          string name_1 = formatIdent(getStringField("OriginalName", c));
          string form_1 = getStringField("Form", c);
          if (string.Equals(form_1, "Alias")) {
            // IsReset only adds a "reset " prefix in front of the target reference; the rest of
            // the alias line is unchanged.
            string resetPrefix = getBoolField("IsReset", c) ? "reset " : "";
            ModelNode t = ResolveNode(registry, getRefField("AliasTargetRef", c));
            FSharpOption<string> endTargetOpt = tryGetRefField("AliasEndTargetRef", c);
            string endSuffix;
            // An alias with no end target ends right after the start reference; otherwise " .. "
            // and the formatted end reference are appended, giving a range form such as "api a =
            // reset p .. q;".
            if (endTargetOpt == null) {
              endSuffix = "";
            } else {
              string e = endTargetOpt.Value;
              endSuffix = String.Concat(" .. ", FormatReference(ownerSystem, ownerFlow, ResolveNode(registry, e), FSharpOption<ModelNode>.Some(s), null));
            }
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>>("%s  api %s = %s%s%s;")).Invoke(indent).Invoke(name_1).Invoke(resetPrefix).Invoke(FormatReference(ownerSystem, ownerFlow, t, FSharpOption<ModelNode>.Some(s), null)).Invoke(endSuffix));
          } else {
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  api %s {")).Invoke(indent).Invoke(name_1));
            // An empty Members list still produces an opening and closing brace with nothing
            // between.
            FSharpList<ModelNode> memberTail = getNodeListField("Members", c);
            while (memberTail.TailOrNull != null) {
              ModelNode m = memberTail.HeadOrDefault;
              string mKind = getStringField("MemberKind", m);
              // Product members are printed by the product type's OriginalName, not through
              // FormatReference, so they carry no context-relative path.
              if (string.Equals(mKind, "product")) {
                ModelNode pt = ResolveNode(registry, getRefField("ProductTypeRef", m));
                lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    product %s;")).Invoke(indent).Invoke(formatIdent(getStringField("OriginalName", pt))));
              } else {
                ModelNode target_m = ResolveNode(registry, getRefField("TargetRef", m));
                // Every other MemberKind string is used verbatim as the line's keyword, followed
                // by the formatted target reference.
                string kw = mKind;
                lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s    %s %s;")).Invoke(indent).Invoke(kw).Invoke(FormatReference(ownerSystem, ownerFlow, target_m, FSharpOption<ModelNode>.Some(s), null)));
              }
              // Advances to the next member; the outer children list is advanced separately at the
              // end of each child.
              memberTail = memberTail.TailOrNull;
            }
            lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s  }")).Invoke(indent));
          }
        } else if (string.Equals(h, "ZoneMutex")) {
          string name_2 = formatIdent(getStringField("OriginalName", c));
          int cap = getIntField("Capacity", c);
          // Each member reference is mapped to a display string by MemberRefMapper with system s
          // as context, keeping list order.
          FSharpList<string> memberNames = ListModule.Map<string, string>(new MemberRefMapper(registry, ownerSystem, ownerFlow, s), getRefListField("Members", c));
          // Members are joined with ", ", so an empty Members list gives "members = [];".
          string membersStr = StringModule.Concat(", ", memberNames);
          lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  zone_mutex %s {")).Invoke(indent).Invoke(name_2));
          // Capacity is written as a plain integer with %d.
          lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s    capacity = %d;")).Invoke(indent).Invoke(cap));
          lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    members = [%s];")).Invoke(indent).Invoke(membersStr));
          lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s  }")).Invoke(indent));
        } else if (string.Equals(h, "Causal")) {
          // Sources and targets are each joined by JoinEndpointList, and the Operator string is
          // placed between them unchanged, for example "(a, b) > c;".
          string srcStr = JoinEndpointList(registry, ownerSystem, ownerFlow, getNodeListField("Sources", c), s, null, null);
          // Targets use the same joining as sources, with this system as context.
          string tgtStr = JoinEndpointList(registry, ownerSystem, ownerFlow, getNodeListField("Targets", c), s, null, null);
          // The source text, operator and target text are separated by single spaces, with the
          // usual two-space member indent.
          lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s  %s %s %s;")).Invoke(indent).Invoke(srcStr).Invoke(getStringField("Operator", c)).Invoke(tgtStr));
        } else if (string.Equals(h, "Flow")) {
          // Flows are not prefixed with the system's "  " member indent; WriteFlowNode gets depth
          // + 1 and does its own indentation.
          int newCV = depth + 1;
          WriteFlowNode(registry, ownerSystem, ownerFlow, propStr, lines, c, s, newCV);
        }
        children = children.TailOrNull;
      }
      // Closes the system block at the header's indentation, after every child has been written.
      lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s}")).Invoke(indent));
    }
  }
}
