/*
 * Builds a fixed string of SVG symbol definitions once, when the class is first used, along with
 * size, margin and template fields. The static constructor creates curried F# printf templates in
 * which each %s slot takes one inline style attribute. It turns each symbol into a string, either
 * by filling a template directly or by passing style strings to a HostScada function, and joins
 * the results into SymbolSheet. Shapes use the 150 by 112 viewBox also held in BaseSize. Moving
 * parts are scaled by the CSS variable --q, so the page that embeds the sheet must define --q and
 * the colour variables for the icons to paint and move.
 */
using Microsoft.FSharp.Core;
using System;

namespace Serialization
{
    /// <summary>
    /// Every field except ElementCount is readonly and fixed once type initialization ends. Field
    /// initializers run in textual order before the static constructor body. If reading HostScada
    /// throws, or the constructor throws, the exception surfaces as a TypeInitializationException,
    /// and every later access to this class fails the same way.
    /// </summary>
    internal static class SymbolLibrary
    {
        /// <summary>
        /// DebuggerBrowsable Never hides this field, and each field below, from debugger variable
        /// windows. The first two items, 150 and 112, match the viewBox width and height written
        /// into every symbol template in the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Tuple<double, double, double> BaseSize = new global::System.Tuple<double, double, double>(150, 112, 24);

        /// <summary>
        /// This and the next two fields copy DeviceMargins items 1 to 3 once, at type
        /// initialization, so they hold whatever HostScada exposed at that moment.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double BaseWidth = global::Melronor.Host.HostScada.DeviceMargins.Item1;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double BaseHeight = global::Melronor.Host.HostScada.DeviceMargins.Item2;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double BaseDepth = global::Melronor.Host.HostScada.DeviceMargins.Item3;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Tuple<double, double, double, double> FrameSize = new global::System.Tuple<double, double, double, double>(280, 58, 96, 92);

        /// <summary>
        /// These four fields copy StepMargins items 1 to 4 in left, top, right, bottom order. If
        /// the tuple's item order changed, the sides here would swap without any compile error.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double MarginLeft = global::Melronor.Host.HostScada.StepMargins.Item1;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double MarginTop = global::Melronor.Host.HostScada.StepMargins.Item2;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double MarginRight = global::Melronor.Host.HostScada.StepMargins.Item3;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double MarginBottom = global::Melronor.Host.HostScada.StepMargins.Item4;

        /// <summary>
        /// Assigned only in the static constructor. It holds ten entries joined by "\n", with no
        /// trailing newline, and each entry starts with two spaces of indentation.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string SymbolSheet;

        /// <summary>
        /// A curried function that takes three strings one at a time and returns the filled text
        /// only after the third; a partial application just returns another function. The argument
        /// order is the %s order in the template.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> CylinderSymbol;

        /// <summary>
        /// Curried like CylinderSymbol but needs four strings, one per %s slot in the clamp
        /// template.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> ClampSymbol;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> GateSymbol;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> RobotSymbol;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> SpindleSymbol;

        /// <summary>
        /// Takes seven strings, matching the seven %s slots: the belt rect, five roller circles and
        /// the part rect, in that order.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> ConveyorSymbol;

        /// <summary>
        /// Takes four strings for the base rect and the three rects inside the rotating group. The
        /// line in that group has its own fixed style and takes no slot.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> WelderSymbol;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int ElementCount;

        /// <summary>
        /// Builds each template, then produces its symbol string into a local, and assigns
        /// SymbolSheet last. The local strings and the inspector, buffer and generic symbols exist
        /// only here and are reachable afterwards only inside SymbolSheet.
        /// </summary>
        static SymbolLibrary()
        {
            // PrintFormatToStringThen turns the format into a curried function with one string
            // argument per %s. The rod group shifts left by --q times 40px. At --q 1 the rod moves
            // from x 98–132 to 58–92 and the head from 130–138 to 90–98. At --q 0 nothing moves.
            CylinderSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>(
                    "  <symbol id=\"sym-cylinder\" viewBox=\"0 0 150 112\"><rect %s x=\"14\" y=\"38\" width=\"86\" height=\"34\" rx=\"4\"/><g style=\"transform:translateX(calc(var(--q) * -40px))\"><rect %s x=\"98\" y=\"50\" width=\"34\" height=\"10\" rx=\"2\"/><rect %s x=\"130\" y=\"44\" width=\"8\" height=\"22\" rx=\"2\"/></g><circle style=\"fill:var(--s0);stroke:var(--muted);stroke-width:1.2\" cx=\"22\" cy=\"86\" r=\"4\"/><circle style=\"fill:var(--s1);stroke:var(--muted);stroke-width:1.2\" cx=\"92\" cy=\"86\" r=\"4\"/></symbol>"));
            // InvokeFast applies a curried function to several arguments in one call. Here it
            // passes three strings, body style then two rod styles, to
            // HostScada.StringCurry1.Instance, the same count as CylinderSymbol's slots. The
            // result becomes the first entry of SymbolSheet.
            string cylinder = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>(
                global::Melronor.Host.HostScada.StringCurry1.Instance,
                "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"");

            // The two jaw groups move toward each other by --q times 14px. At --q 1 the left jaw
            // moves from x 42 to 56 and the right jaw from 96 to 82, narrowing the gap between
            // their inner edges from 42 to 14 units.
            ClampSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string>>(
                    "  <symbol id=\"sym-clamp\" viewBox=\"0 0 150 112\"><rect %s x=\"30\" y=\"30\" width=\"90\" height=\"14\" rx=\"3\"/><g style=\"transform:translateX(calc(var(--q) * 14px))\"><rect %s x=\"42\" y=\"44\" width=\"12\" height=\"36\" rx=\"2\"/></g><g style=\"transform:translateX(calc(var(--q) * -14px))\"><rect %s x=\"96\" y=\"44\" width=\"12\" height=\"36\" rx=\"2\"/></g><rect %s x=\"64\" y=\"62\" width=\"22\" height=\"20\" rx=\"2\"/></symbol>"));
            // Passes four strings, matching ClampSymbol's four slots. The last one uses literal
            // colours and takes its opacity from --part, so that shape fades with that variable
            // rather than with --q.
            string clamp = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string, string>(
                global::Melronor.Host.HostScada.StringCurry4.Instance,
                "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:#ffd8a8;stroke:#c77a1b;stroke-width:1;opacity:var(--part)\"");

            // In printf formats %% emits a single %, so the output reads transform-origin:0% 50%.
            // With transform-box fill-box, the arm pivots about the left-middle of its own box and
            // turns by --q times -75 degrees, reaching -75 degrees at --q 1.
            GateSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>(
                    "  <symbol id=\"sym-gate\" viewBox=\"0 0 150 112\"><rect %s x=\"18\" y=\"30\" width=\"14\" height=\"56\" rx=\"3\"/><g style=\"transform-box:fill-box;transform-origin:0%% 50%%;transform:rotate(calc(var(--q) * -75deg))\"><rect %s x=\"32\" y=\"52\" width=\"92\" height=\"12\" rx=\"3\"/></g><rect %s x=\"118\" y=\"30\" width=\"14\" height=\"56\" rx=\"3\"/></symbol>"));
            // Passes body style first and third and rod style second to StringCurry1Alt, the same
            // three-string shape as GateSymbol.
            string gate = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>(
                global::Melronor.Host.HostScada.StringCurry1Alt.Instance,
                "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"");

            // The arm group pivots about the bottom centre of its own box and rotates by --q times
            // 55 degrees. As in the gate, %% renders as a literal %.
            RobotSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>(
                    "  <symbol id=\"sym-robot\" viewBox=\"0 0 150 112\"><rect %s x=\"56\" y=\"78\" width=\"38\" height=\"14\" rx=\"3\"/><g style=\"transform-box:fill-box;transform-origin:50%% 100%%;transform:rotate(calc(var(--q) * 55deg))\"><rect %s x=\"70\" y=\"30\" width=\"12\" height=\"50\" rx=\"3\"/><rect %s x=\"60\" y=\"22\" width=\"32\" height=\"12\" rx=\"3\"/></g></symbol>"));
            string robot = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>(
                global::Melronor.Host.HostScada.StringCurry1Other.Instance,
                "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"");

            // Unlike the templates kept in fields, this one-slot format is filled at once with the
            // body style through Invoke, so no reusable template remains. The cone's opacity is
            // --q times 0.55, which is 0.55 at --q 1 and invisible at --q 0.
            string inspector = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>(
                    "  <symbol id=\"sym-inspector\" viewBox=\"0 0 150 112\"><rect %s x=\"46\" y=\"28\" width=\"58\" height=\"36\" rx=\"6\"/><circle style=\"fill:#cfe6ff;stroke:var(--ink);stroke-width:1.2\" cx=\"75\" cy=\"46\" r=\"10\"/><polygon style=\"fill:var(--going);opacity:calc(var(--q) * 0.55)\" points=\"60,64 90,64 110,96 40,96\"/></symbol>")).Invoke(
                    "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"");

            // The shaft and tip group moves down by --q times 10px. At --q 1 the tip spans y 98 to
            // 110, which still fits inside the viewBox height of 112.
            SpindleSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>(
                    "  <symbol id=\"sym-spindle\" viewBox=\"0 0 150 112\"><rect %s x=\"58\" y=\"22\" width=\"34\" height=\"40\" rx=\"4\"/><g style=\"transform:translateY(calc(var(--q) * 10px))\"><rect %s x=\"71\" y=\"62\" width=\"8\" height=\"26\"/><polygon %s points=\"66,88 84,88 75,100\"/></g></symbol>"));
            // Three strings go to StringCurry1Third, body style then two rod styles, matching
            // SpindleSymbol's slot count.
            string spindle = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>(
                global::Melronor.Host.HostScada.StringCurry1Third.Instance,
                "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"");

            // Five roller circles sit on the belt at x 20, 50, 80, 110 and 130. None of them uses
            // --q, so this symbol has no CSS-driven motion.
            ConveyorSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string, string, string, string>>(
                    "  <symbol id=\"sym-conveyor\" viewBox=\"0 0 150 112\"><rect %s x=\"10\" y=\"48\" width=\"130\" height=\"18\" rx=\"9\"/><circle %s cx=\"20\" cy=\"57\" r=\"6\"/><circle %s cx=\"50\" cy=\"57\" r=\"6\"/><circle %s cx=\"80\" cy=\"57\" r=\"6\"/><circle %s cx=\"110\" cy=\"57\" r=\"6\"/><circle %s cx=\"130\" cy=\"57\" r=\"6\"/><rect %s x=\"60\" y=\"34\" width=\"22\" height=\"12\" rx=\"2\"/></symbol>"));
            // Seven strings are applied in two steps. The inner InvokeFast passes five to
            // StringCurry6Entry and gets back a function that expects two more, and the outer
            // InvokeFast supplies the last rod style and the part style. Their total and order
            // match ConveyorSymbol's seven slots.
            string conveyor = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(
                global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string, string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>(
                    global::Melronor.Host.HostScada.StringCurry6Entry.Instance,
                    "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                    "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                    "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                    "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                    "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\""),
                "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                "style=\"fill:#ffd8a8;stroke:#c77a1b;stroke-width:1;opacity:var(--part)\"");

            // Filled at once with the body style. The box spans y 24 to 94, and the two lines at y
            // 48 and 71 split it into bands 24, 23 and 23 units high. Those lines carry their own
            // inline style and take no slot.
            string buffer = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>(
                    "  <symbol id=\"sym-buffer\" viewBox=\"0 0 150 112\"><rect %s x=\"30\" y=\"24\" width=\"90\" height=\"70\" rx=\"4\"/><line style=\"stroke:var(--ink);stroke-width:1\" x1=\"30\" y1=\"48\" x2=\"120\" y2=\"48\"/><line style=\"stroke:var(--ink);stroke-width:1\" x1=\"30\" y1=\"71\" x2=\"120\" y2=\"71\"/></symbol>")).Invoke(
                    "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"");

            // A single --q both rotates the arm group by up to -40 degrees about its bottom centre
            // and sets the opacity of the line at its tip. At --q 0 the arm stands upright with
            // the line invisible, and at --q 1 it is tilted -40 degrees with the line fully
            // opaque.
            WelderSymbol = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string>>(
                    "  <symbol id=\"sym-welder\" viewBox=\"0 0 150 112\"><rect %s x=\"56\" y=\"84\" width=\"38\" height=\"12\" rx=\"3\"/><g style=\"transform-box:fill-box;transform-origin:50%% 100%%;transform:rotate(calc(var(--q) * -40deg))\"><rect %s x=\"69\" y=\"40\" width=\"12\" height=\"46\" rx=\"3\"/><rect %s x=\"69\" y=\"28\" width=\"44\" height=\"12\" rx=\"3\"/><rect %s x=\"107\" y=\"36\" width=\"8\" height=\"24\" rx=\"2\"/><line style=\"stroke:var(--going);stroke-width:2;opacity:var(--q)\" x1=\"111\" y1=\"60\" x2=\"111\" y2=\"72\"/></g></symbol>"));

            // StringModule.Concat places "\n" between entries, so ten entries give nine
            // separators. The ninth entry passes body, rod, rod, body styles to
            // StringCurryStart.Default, the same four-string shape as WelderSymbol. The last entry
            // is the one-slot generic rect, filled directly here. Reordering this array changes
            // the order of the symbols in SymbolSheet.
            SymbolSheet = global::Microsoft.FSharp.Core.StringModule.Concat("\n", new string[]
            {
                cylinder,
                clamp,
                gate,
                robot,
                inspector,
                spindle,
                conveyor,
                buffer,
                global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string, string>(
                    global::Melronor.Host.HostScada.StringCurryStart.Default,
                    "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"",
                    "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                    "style=\"fill:var(--rod);stroke:var(--ink);stroke-width:1.2\"",
                    "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\""),
                global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>(
                        "  <symbol id=\"sym-generic\" viewBox=\"0 0 150 112\"><rect %s x=\"30\" y=\"30\" width=\"90\" height=\"56\" rx=\"6\"/></symbol>")).Invoke(
                        "style=\"fill:var(--body);stroke:var(--ink);stroke-width:1.5\"")
            });
        }
    }
}
