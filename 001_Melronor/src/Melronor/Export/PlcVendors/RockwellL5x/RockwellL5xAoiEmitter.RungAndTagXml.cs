using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.RockwellL5x
{
    public static partial class RockwellL5xAoiEmitter
    {
        // Emit <RLLContent> element with configurable indentation.
        // Caller provides the leading whitespace string (e.g. "      ").
        internal static void appendRllRungsXml(StringBuilder sb, string indent, FSharpList<RllRungRecord> rungs)
        {
            sb.Append($"{indent}<RLLContent>\n");
            foreach (RllRungRecord r in rungs)
            {
                // Rungs are written in list order with the caller's Number as given; nothing here
                // renumbers or checks for gaps or duplicates.
                sb.Append($"{indent}  <Rung Number=\"{r.Number}\" Type=\"N\">\n");
                FSharpOption<string> comment = r.CommentOpt;
                // FSharpOption None is represented as null, so the null check covers an absent
                // comment; blank or whitespace-only comments are also dropped, so the rung gets no
                // Comment element at all.
                if (comment != null && !string.IsNullOrWhiteSpace(comment.Value))
                {
                    // Comment and logic text go through cdataSafe because a raw "]]>" inside
                    // either would end the CDATA section early and break the XML.
                    sb.Append($"{indent}    <Comment><![CDATA[{MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(comment.Value)}]]></Comment>\n");
                }
                sb.Append($"{indent}    <Text><![CDATA[{MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(r.Text)}]]></Text>\n");
                sb.Append($"{indent}  </Rung>\n");
            }
            sb.Append($"{indent}</RLLContent>\n");
        }

        // Emit one Logix Base tag with Description + decorated Data (Analog atomic literals).
        //
        // Targets the schema Studio 5000 expects in `<Programs><Program><Tags>`
        // and `<AddOnInstructionDefinitions><...><LocalTags>` alike:
        //   <Tag Name="..." TagType="Base" DataType="REAL"
        //        Radix="Float" Constant="false" ExternalAccess="Read/Write">
        //     <Description><![CDATA[...]]></Description>
        //     <Data Format="Decorated">
        //       <DataValue DataType="REAL" Radix="Float" Value="0"/>
        //     </Data>
        //   </Tag>
        //
        // xmlSb is the output buffer.
        internal static void AppendTagXml(
            StringBuilder xmlSb,
            string nm,
            string dt,
            string initVal,
            string desc)
        {
            string logixDT = logixDataType(dt);
            // The radix is chosen from the mapped Logix type, not the caller's dt, so it always
            // matches the emitted DataType.
            string radixAttr = logixRadixAttr(logixDT);
            xmlSb.Append($"      <Tag Name=\"{nm}\" TagType=\"Base\" DataType=\"{logixDT}\"{radixAttr} Constant=\"false\" ExternalAccess=\"Read/Write\">\n");
            // Description is always emitted, even when empty.
            xmlSb.Append($"        <Description><![CDATA[{MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(desc)}]]></Description>\n");
            appendDecoratedTagDataXml(xmlSb, "        ", logixDT, initVal);
            xmlSb.Append("      </Tag>\n");
        }
    }
}
