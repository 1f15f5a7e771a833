using System;
using System.Collections.Generic;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        /// <summary>
        /// Collects the primitives of one sheet in drawing order (mm, origin bottom-left) and
        /// composes the IEC 60617-style symbols the sheet builders use from lines, circles, arcs and
        /// text.
        /// </summary>
        internal partial class Canvas
        {
            internal Canvas()
            {
                items = new List<SchematicPrimitive>();
            }

            internal void Line(SchematicLayer layer, double x1, double y1, double x2, double y2) =>
                items.Add(SchematicPrimitive.NewSLine(layer, x1, y1, x2, y2));

            internal void Rect(SchematicLayer layer, double x, double y, double w, double h) =>
                items.Add(SchematicPrimitive.NewSRect(layer, x, y, w, h));

            internal void Circle(SchematicLayer layer, double x, double y, double r) =>
                items.Add(SchematicPrimitive.NewSCircle(layer, x, y, r));

            /// <summary>Arc around (x, y), counter-clockwise from a0 to a1 degrees.</summary>
            internal void Arc(SchematicLayer layer, double x, double y, double r, double a0, double a1) =>
                items.Add(SchematicPrimitive.NewSArc(layer, x, y, r, a0, a1));

            /// <summary>Text with its baseline starting at (x, y); h is the character height.</summary>
            internal void Text(SchematicLayer layer, double x, double y, double h, string text) =>
                items.Add(SchematicPrimitive.NewSText(layer, x, y, h, text));

            /// <summary>Junction dot where wires join.</summary>
            internal void NodeDot(SchematicLayer layer, double x, double y)
            {
                Circle(layer, x, y, 0.9);
                Circle(layer, x, y, 0.45);
            }

            /// <summary>Dashed line from (x1, y1) to (x2, y2): dash and gap lengths in mm.</summary>
            internal void Dashed(SchematicLayer layer, double x1, double y1, double x2, double y2, double dash, double gap)
            {
                double dx = x2 - x1;
                double dy = y2 - y1;
                double length = Math.Sqrt(dx * dx + dy * dy);
                if (length <= 0.0 || dash <= 0.0)
                    return;
                double ux = dx / length;
                double uy = dy / length;
                for (double s = 0.0; s < length; s += dash + gap)
                {
                    double e = Math.Min(s + dash, length);
                    Line(layer, x1 + ux * s, y1 + uy * s, x1 + ux * e, y1 + uy * e);
                }
            }

            /// <summary>Normally open contact on a horizontal wire from x to x + w at height y.</summary>
            internal void NoContact(SchematicLayer layer, double x, double y, double w)
            {
                double a = x + w * 0.38;
                double b = x + w * 0.62;
                Line(layer, x, y, a, y);
                Line(layer, b, y, x + w, y);
                Line(layer, a, y, b + w * 0.04, y + w * 0.16);
            }

            /// <summary>Normally closed contact: the blade rests on a stop at the far terminal.</summary>
            internal void NcContact(SchematicLayer layer, double x, double y, double w)
            {
                double a = x + w * 0.38;
                double b = x + w * 0.62;
                Line(layer, x, y, a, y);
                Line(layer, b, y, x + w, y);
                Line(layer, b, y, b, y - w * 0.14);
                Line(layer, a, y, b + w * 0.04, y - w * 0.14);
            }

            /// <summary>
            /// Flyback diode in a branch parallel to the element between xLeft and xRight on the wire
            /// at height y, drawn offset above (above = true) or below it; the cathode bar faces the
            /// positive (left) side.
            /// </summary>
            internal void FlybackDiodeParallel(SchematicLayer layer, double xLeft, double xRight, double y, double offset, bool above)
            {
                double yb = above ? y + offset : y - offset;
                double xm = (xLeft + xRight) * 0.5;
                double t = Math.Min(2.0, offset * 0.45);
                Line(layer, xLeft, y, xLeft, yb);
                Line(layer, xRight, y, xRight, yb);
                Line(layer, xLeft, yb, xm - t, yb);
                Line(layer, xm + t, yb, xRight, yb);
                // Triangle pointing left, bar at its tip.
                Line(layer, xm + t, yb - t, xm + t, yb + t);
                Line(layer, xm + t, yb - t, xm - t, yb);
                Line(layer, xm + t, yb + t, xm - t, yb);
                Line(layer, xm - t, yb - t, xm - t, yb + t);
                NodeDot(layer, xLeft, y);
                NodeDot(layer, xRight, y);
            }

            /// <summary>Protective earth symbol hanging below (x, y).</summary>
            internal void Ground(SchematicLayer layer, double x, double y)
            {
                Line(layer, x, y, x, y - 3.0);
                Line(layer, x - 3.0, y - 3.0, x + 3.0, y - 3.0);
                Line(layer, x - 2.0, y - 4.2, x + 2.0, y - 4.2);
                Line(layer, x - 1.0, y - 5.4, x + 1.0, y - 5.4);
            }

            /// <summary>Off-page connector arrow pointing right from (x, y).</summary>
            internal void OffPageArrowRight(SchematicLayer layer, double x, double y)
            {
                Line(layer, x, y, x + 6.0, y);
                Line(layer, x + 6.0, y, x + 3.5, y + 1.6);
                Line(layer, x + 6.0, y, x + 3.5, y - 1.6);
            }

            /// <summary>Pilot lamp: a circle of radius r with a cross.</summary>
            internal void PilotLamp(SchematicLayer layer, double x, double y, double r)
            {
                Circle(layer, x, y, r);
                double d = r * Math.Sqrt(0.5);
                Line(layer, x - d, y - d, x + d, y + d);
                Line(layer, x - d, y + d, x + d, y - d);
            }
        }
    }
}
