/*
 * Turns each EdgeKind into a Mermaid flowchart arrow or a short text tag by switching on its union
 * tag. Any tag not listed falls back to the plain sequential form.
 */
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Logic;

public static class EdgeKindModule
{
    public static string toMermaid(EdgeKind k) =>
        k.Tag switch
        {
            EdgeKind.Tags.Seq            => "-->",
            EdgeKind.Tags.StartReset     => "-->|startReset|",
            EdgeKind.Tags.Reset          => "-.->|reset|",
            EdgeKind.Tags.ResetReset     => "-.->|resetReset|",
            EdgeKind.Tags.ParGroup          => "o--o|group|",
            _                             => "-->",
        };

    /// <summary>
    /// Only Seq edges change with confidence: 0.95 gives "--&gt;", 0.8 gives dotted "-.-&gt;", and
    /// 0.5 gives "-.-&gt;|low|". Every other kind ignores confidence and uses toMermaid.
    /// </summary>
    public static string toMermaidWithConfidence(EdgeKind k, double confidence) =>
        k.Tag switch
        {
            EdgeKind.Tags.Seq => confidence switch
            {
                >= 0.9 => "-->",
                >= 0.7 => "-.->",
                _      => "-.->|low|",
            },
            _ => toMermaid(k),
        };

    /// <summary>
    /// ParGroup is shortened to "PAR", and unlisted tags read as "SEQ".
    /// </summary>
    public static string toTag(EdgeKind k) =>
        k.Tag switch
        {
            EdgeKind.Tags.Seq        => "SEQ",
            EdgeKind.Tags.StartReset => "StartReset",
            EdgeKind.Tags.Reset      => "Reset",
            EdgeKind.Tags.ResetReset => "ResetReset",
            EdgeKind.Tags.ParGroup      => "PAR",
            _                        => "SEQ",
        };
}
