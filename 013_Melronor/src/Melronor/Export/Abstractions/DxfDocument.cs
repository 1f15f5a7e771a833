using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// An in-memory DXF drawing document.
    /// </summary>
    [Serializable]
    public partial class DxfDocument
    {
        internal List<DxfInternal.Entity> entities = new List<DxfInternal.Entity>();
        internal List<Tuple<string, FSharpList<DxfInternal.Entity>>> dimensionBlocks = new List<Tuple<string, FSharpList<DxfInternal.Entity>>>();
        internal List<Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>> paperLayouts = new List<Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>>();
        internal List<DxfLayer> layers = new List<DxfLayer>();
        internal int entityRecords;
        internal double dimensionScale = DxfInternal.defaultDimensionScale;
        internal string docLanguage = DxfInternal.defaultLanguage;

        /// <summary>Gets or sets the linear dimension text, arrow, offset, and extension-line scale.</summary>
        ///
        /// <remarks>
        /// Setting this value validates that it is positive.
        /// </remarks>
        ///
        /// <exception cref="ArgumentException">Thrown when the value is not positive.</exception>
        public double DimensionScale
        {
            get { return dimensionScale; }
            set
            {
                // The check runs before assignment, so a rejected value leaves the previous scale
                // in place.
                DxfInternal.requirePositive("EXPORT-E422_DXF_DIMENSION_SCALE", "dimension scale", value);
                dimensionScale = value;
            }
        }

        /// <summary>Gets or sets the document language.</summary>
        ///
        /// <remarks>
        /// Only "en", "de", "ja", and "ko" are retained. Other values silently fall back to
        /// "ko" after trimming and lower-case normalization.
        /// </remarks>
        public string Language
        {
            get { return docLanguage; }
            set
            {
                // A null value becomes empty and then falls back to "ko". Upper-case or padded
                // codes such as " EN " are accepted as "en".
                var normalized = (value ?? "").Trim().ToLowerInvariant();
                this.docLanguage =
                    string.Equals(normalized, "en") || string.Equals(normalized, "de") || string.Equals(normalized, "ja") || string.Equals(normalized, "ko")
                        ? normalized
                        : "ko";
            }
        }

        /// <summary>Gets the number of entity records added to the document.</summary>
        public int EntityCount { get { return entityRecords; } }

        /// <summary>
        /// Each read copies the current list into a new immutable F# list, so later additions do
        /// not change an earlier snapshot.
        /// </summary>
        internal FSharpList<DxfLayer> InternalLayers
        {
            get { return Microsoft.FSharp.Collections.SeqModule.ToList(layers); }
        }

        internal FSharpList<DxfInternal.Entity> InternalEntities
        {
            get { return Microsoft.FSharp.Collections.SeqModule.ToList(entities); }
        }

        internal FSharpList<Tuple<string, FSharpList<DxfInternal.Entity>>> InternalDimensionBlocks
        {
            get { return Microsoft.FSharp.Collections.SeqModule.ToList(dimensionBlocks); }
        }

        internal FSharpList<Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>> InternalPaperLayouts
        {
            get { return Microsoft.FSharp.Collections.SeqModule.ToList(paperLayouts); }
        }

        /// <summary>Adds a layer or replaces an existing non-zero layer with the same name.</summary>
        ///
        /// <remarks>
        /// Layer 0 is predefined and cannot be replaced. An existing layer with the same name is
        /// replaced in place; otherwise the new layer is appended in insertion order. EntityCount
        /// does not change.
        /// </remarks>
        ///
        /// <param name="layer">The layer to add or replace.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid or attempts to replace layer 0.
        /// </exception>
        public void AddLayer(DxfLayer layer)
        {
            this.upsertLayer(layer);
        }

        /// <summary>Adds a two-point line to a layer.</summary>
        ///
        /// <remarks>
        /// Validates all four coordinates and the layer name, then appends one LINE entity.
        /// The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x1">Start X coordinate.</param>
        /// <param name="y1">Start Y coordinate.</param>
        /// <param name="x2">End X coordinate.</param>
        /// <param name="y2">End Y coordinate.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer name or any coordinate is invalid.
        /// </exception>
        public void AddLine(string layer, double x1, double y1, double x2, double y2)
        {
            DxfInternal.requireFinite("line coordinates", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x1, y1, x2, y2 }));
            this.addEntity(DxfInternal.Entity.NewELine(this.layerName(layer), x1, y1, x2, y2));
        }

        /// <summary>Adds a closed four-vertex rectangle polyline to a layer.</summary>
        ///
        /// <remarks>
        /// Validates all coordinates, a positive width and height, and the layer name, then
        /// appends one closed POLYLINE entity. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x">Left X coordinate.</param>
        /// <param name="y">Bottom Y coordinate.</param>
        /// <param name="w">Horizontal width.</param>
        /// <param name="h">Vertical height.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer name or any coordinate is invalid, or the size is not positive.
        /// </exception>
        public void AddRect(string layer, double x, double y, double w, double h)
        {
            DxfInternal.requireFinite("rectangle", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x, y, w, h }));
            // Zero or negative sizes are rejected, so the four vertices always run
            // counter-clockwise from the bottom-left corner.
            if (w <= 0 || h <= 0)
            {
                throw new ArgumentException("rectangle width and height must be greater than zero", "EXPORT-E422_DXF_RECT_SIZE");
            }

            // The rectangle is stored as a closed four-vertex polyline, not as a separate entity
            // kind.
            this.addEntity(DxfInternal.Entity.NewEPolyline(this.layerName(layer), Microsoft.FSharp.Collections.ListModule.OfArray(new[] { Tuple.Create(x, y), Tuple.Create(x + w, y), Tuple.Create(x + w, y + h), Tuple.Create(x, y + h) }), true));
        }

        /// <summary>Adds a polyline through the given vertices.</summary>
        ///
        /// <remarks>
        /// Validates at least two points, every vertex, and the layer name, then appends one
        /// POLYLINE entity in point order. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="points">Two or more vertices.</param>
        /// <param name="closed">Whether the polyline forms a closed loop.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, fewer than two vertices are supplied, or a coordinate is invalid.
        /// </exception>
        public void AddPolyline(string layer, FSharpList<Tuple<double, double>> points, bool closed)
        {
            // The count is checked before coordinates, so a one-point list reports the point count
            // and not its values.
            if (points.Length < 2)
            {
                throw new ArgumentException("polyline needs at least two points", "EXPORT-E422_DXF_POLYLINE_POINTS");
            }

            // Each vertex is flattened into its X and Y so all coordinates are checked in one
            // pass.
            DxfInternal.requireFinite("polyline coordinates", Microsoft.FSharp.Collections.ListModule.Collect<Tuple<double, double>, double>(FuncConvert.FromFunc<Tuple<double, double>, FSharpList<double>>(pair => Microsoft.FSharp.Collections.ListModule.OfArray(new[] { pair.Item1, pair.Item2 })), points));
            this.addEntity(DxfInternal.Entity.NewEPolyline(this.layerName(layer), points, closed));
        }

        /// <summary>Adds a full circle.</summary>
        ///
        /// <remarks>
        /// Validates the center, a positive radius, and the layer name, then appends one
        /// CIRCLE entity. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="cx">Center X coordinate.</param>
        /// <param name="cy">Center Y coordinate.</param>
        /// <param name="r">Radius.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, a coordinate is not finite, or the radius is not positive.
        /// </exception>
        public void AddCircle(string layer, double cx, double cy, double r)
        {
            DxfInternal.requireFinite("circle center", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { cx, cy }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_RADIUS", "circle radius", r);
            this.addEntity(DxfInternal.Entity.NewECircle(this.layerName(layer), cx, cy, r));
        }

        /// <summary>Adds an arc from start angle to end angle.</summary>
        ///
        /// <remarks>
        /// Validates the center and angles, a positive radius, and the layer name, then appends
        /// one ARC entity. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="cx">Center X coordinate.</param>
        /// <param name="cy">Center Y coordinate.</param>
        /// <param name="r">Radius.</param>
        /// <param name="startDeg">Start angle in degrees.</param>
        /// <param name="endDeg">End angle in degrees.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, a coordinate or angle is not finite, or the radius is not positive.
        /// </exception>
        public void AddArc(string layer, double cx, double cy, double r, double startDeg, double endDeg)
        {
            DxfInternal.requireFinite("arc", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { cx, cy, startDeg, endDeg }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_RADIUS", "arc radius", r);
            this.addEntity(DxfInternal.Entity.NewEArc(this.layerName(layer), cx, cy, r, startDeg, endDeg));
        }

        /// <summary>Adds a text entity with default justification.</summary>
        ///
        /// <remarks>
        /// Validates the base point, a positive height, the layer name, and the text, then
        /// appends one TEXT entity without rotation. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x">Baseline X coordinate.</param>
        /// <param name="y">Baseline Y coordinate.</param>
        /// <param name="height">Text height.</param>
        /// <param name="text">Text content.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, a coordinate is not finite, height is not positive, or text is invalid.
        /// </exception>
        public void AddText(string layer, double x, double y, double height, string text)
        {
            DxfInternal.requireFinite("text position", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x, y }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_TEXT_HEIGHT", "text height", height);
            // Plain text uses rotation 0 and justification codes 0 and 0.
            this.addEntity(DxfInternal.Entity.NewEText(this.layerName(layer), x, y, height, 0.0, DxfInternal.textValue(text), 0, 0));
        }

        /// <summary>Adds a rotated text entity with default justification.</summary>
        ///
        /// <remarks>
        /// Validates the base point and rotation, a positive height, the layer name, and the text,
        /// then appends one TEXT entity. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x">Baseline X coordinate.</param>
        /// <param name="y">Baseline Y coordinate.</param>
        /// <param name="height">Text height.</param>
        /// <param name="rotationDeg">Text rotation in degrees.</param>
        /// <param name="text">Text content.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, a coordinate or rotation is not finite, height is not positive, or text is invalid.
        /// </exception>
        public void AddTextRotated(string layer, double x, double y, double height, double rotationDeg, string text)
        {
            DxfInternal.requireFinite("text position", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x, y, rotationDeg }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_TEXT_HEIGHT", "text height", height);
            this.addEntity(DxfInternal.Entity.NewEText(this.layerName(layer), x, y, height, rotationDeg, DxfInternal.textValue(text), 0, 0));
        }

        /// <summary>Adds a text entity with explicit horizontal and vertical alignment codes.</summary>
        ///
        /// <remarks>
        /// Validates the base point and rotation, a positive height, the layer name, and the text,
        /// and clamps justification codes into 0 through 2 and 0 through 3. Appends one TEXT entity;
        /// the layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x">Justification point X coordinate.</param>
        /// <param name="y">Justification point Y coordinate.</param>
        /// <param name="height">Text height.</param>
        /// <param name="rotationDeg">Text rotation in degrees.</param>
        /// <param name="hJust">Horizontal justification code before clamping to 0 through 2.</param>
        /// <param name="vJust">Vertical justification code before clamping to 0 through 3.</param>
        /// <param name="text">Text content.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, a coordinate or rotation is not finite, height is not positive, or text is invalid.
        /// </exception>
        public void AddTextAligned(string layer, double x, double y, double height, double rotationDeg, int hJust, int vJust, string text)
        {
            DxfInternal.requireFinite("text position", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x, y, rotationDeg }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_TEXT_HEIGHT", "text height", height);
            // Out-of-range codes are clamped, not rejected. For example, hJust 5 becomes 2 and
            // vJust -1 becomes 0.
            this.addEntity(DxfInternal.Entity.NewEText(this.layerName(layer), x, y, height, rotationDeg, DxfInternal.textValue(text), Math.Max(0, Math.Min(2, hJust)), Math.Max(0, Math.Min(3, vJust))));
        }

        /// <summary>Adds an MTEXT entity with a wrap width.</summary>
        ///
        /// <remarks>
        /// Validates the insertion point, a positive wrap width and height, and the layer name,
        /// then appends one MTEXT entity. The layer is not created.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x">Insertion X coordinate.</param>
        /// <param name="y">Insertion Y coordinate.</param>
        /// <param name="width">Wrap width.</param>
        /// <param name="height">Text height.</param>
        /// <param name="text">MTEXT content; null is normalized to an empty string.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, a coordinate is not finite, or width or height is not positive.
        /// </exception>
        public void AddMText(string layer, double x, double y, double width, double height, string text)
        {
            DxfInternal.requireFinite("mtext position", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x, y }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_MTEXT_WIDTH", "mtext width", width);
            DxfInternal.requirePositive("EXPORT-E422_DXF_TEXT_HEIGHT", "mtext height", height);
            // MText content is not passed through textValue, unlike TEXT entities. Null becomes
            // empty.
            this.addEntity(DxfInternal.Entity.NewEMText(this.layerName(layer), x, y, width, height, (text ?? "")));
        }

        /// <summary>Adds a linear dimension together with its rendered anonymous block.</summary>
        ///
        /// <remarks>
        /// Validates all dimension point and offset coordinates and requires the two points to be
        /// distinct. Adds an anonymous *D block holding the extension lines, the dimension line,
        /// two arrowheads, and the dimension text, then appends one DIMENSION entity. When
        /// textOverride has a non-blank value other than "&lt;&gt;", its "&lt;&gt;" placeholders are
        /// replaced by the measured distance; otherwise the measured distance is shown.
        /// </remarks>
        ///
        /// <param name="layer">Target layer name.</param>
        /// <param name="x1">First dimension-point X coordinate.</param>
        /// <param name="y1">First dimension-point Y coordinate.</param>
        /// <param name="x2">Second dimension-point X coordinate.</param>
        /// <param name="y2">Second dimension-point Y coordinate.</param>
        /// <param name="offset">Dimension-line offset; its sign selects the offset side.</param>
        /// <param name="textOverride">Optional display text; blank text and "&lt;&gt;" use the measured distance.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer or any coordinate is invalid, or when the dimension points coincide.
        /// </exception>
        public void AddLinearDimension(string layer, double x1, double y1, double x2, double y2, double offset, FSharpOption<string> textOverride)
        {
            DxfInternal.requireFinite("dimension points", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x1, y1, x2, y2, offset }));

            var dx = x2 - x1;
            var dy = y2 - y1;
            var len = Math.Sqrt((dx * dx) + (dy * dy));
            // The threshold rejects coincident or nearly coincident points before dividing by len.
            // Without it the unit vector would be infinite or NaN.
            if (len < 0.000000001)
            {
                throw new ArgumentException("dimension points must be distinct", "EXPORT-E422_DXF_DIMENSION_DEGENERATE");
            }

            // These form the unit vector along the measured segment. The normal (nx, ny) is it
            // turned 90 degrees counter-clockwise, so a positive offset moves the dimension line
            // to the left of the direction from point 1 to point 2.
            double ux = dx / len;
            double uy = dy / len;
            double nx = -uy;
            double ny = ux;
            // A zero offset counts as the positive side, so the text and extension lines still get
            // a direction when the dimension line lies on the measured points.
            var side = offset < 0.0 ? -1.0 : 1.0;
            // Every size in the rendered block scales with DimensionScale. At scale 1 the values
            // are: extension 0.625, gap 1.25, arrow length 2.5, arrow half-width 0.625, and text
            // height 2.5.
            var textH = dimensionScale;
            var extension = 0.625 * textH;
            var gap = 1.25 * textH;
            var arrowLen = 2.5 * textH;
            var arrowHalf = 0.625 * textH;
            var textGap = 2.5 * textH;
            double d1x = x1 + (nx * offset);
            double d1y = y1 + (ny * offset);
            double d2x = x2 + (nx * offset);
            double d2y = y2 + (ny * offset);
            // The text sits at the midpoint of the dimension line, pushed outward on the offset
            // side by arrowHalf plus half the text height. At scale 1 that is 0.625 + 1.25 = 1.875
            // units.
            double tx = ((d1x + d2x) / 2.0) + (nx * side * (arrowHalf + (textGap / 2.0)));
            double ty = ((d1y + d2y) / 2.0) + (ny * side * (arrowHalf + (textGap / 2.0)));
            // Atan2 returns -180 to 180 degrees, so the double modulo maps it into 0 to 360. For
            // example, a downward dimension gives -90, which becomes 270.
            var angle = (((Math.Atan2(dy, dx) * 180.0 / Math.PI) % 360.0) + 360.0) % 360.0;
            // Angles above 90 and up to 270 are turned by 180 so the text never reads upside down.
            // For example, 270 becomes 90 and 180 becomes 0, while exactly 90 stays 90.
            var textRotation = angle > 90.0 && angle <= 270.0 ? angle - 180.0 : angle;
            var measured = DxfInternal.fmtMeasure(len);
            // Only a non-blank override that is not just "<>" is used. Every "<>" inside it is
            // replaced by the measured text, so "L=<>" with a length of 12.5 becomes "L=" followed
            // by the formatted measurement.
            var displayText = textOverride is { Value: { } overrideText } && !string.IsNullOrWhiteSpace(overrideText) && !string.Equals(overrideText.Trim(), "<>")
                ? overrideText.Replace("<>", measured)
                : measured;
            // Render entities sit on layer "0" inside the block. The text uses the dimension text
            // height and alignment codes 1 and 2.
            var render = Microsoft.FSharp.Collections.ListModule.OfArray(new DxfInternal.Entity[] { AddressParsing.DxfWriterHelpers.MakeExtensionLine(offset, side, ux, nx, extension, gap, x1, y1, d1x, d1y), AddressParsing.DxfWriterHelpers.MakeExtensionLine(offset, side, ux, nx, extension, gap, x2, y2, d2x, d2y), DxfInternal.Entity.NewELine("0", d1x, d1y, d2x, d2y), AddressParsing.DxfWriterHelpers.MakeArrowhead(ux, nx, arrowLen, d1x, d1y, -ux, -uy), AddressParsing.DxfWriterHelpers.MakeArrowhead(ux, nx, arrowLen, d2x, d2y, ux, uy), DxfInternal.Entity.NewEText("0", tx, ty, textGap, textRotation, DxfInternal.textValue(displayText), 1, 2) });
            // Block names are numbered from the current block count: the first dimension gets *D1,
            // the second *D2. This only stays unique because blocks are only ever appended and
            // never removed.
            var blockName = "*D" + (dimensionBlocks.Count + 1).ToString(DxfInternal.invariant);
            // The block is stored before the DIMENSION entity is added, and the entity refers to
            // it by name. If layerName then throws, the block remains without an entity.
            dimensionBlocks.Add(Tuple.Create(blockName, render));
            // The stored measurement is rounded to 6 decimals. The definition point is the second
            // end of the dimension line.
            var data = new DxfInternal.DimensionData(this.layerName(layer), blockName, Tuple.Create(d2x, d2y), Tuple.Create(tx, ty), Tuple.Create(x1, y1), Tuple.Create(x2, y2), angle, Math.Round(len, 6), textOverride);
            this.addEntity(DxfInternal.Entity.NewEDimension(data));
        }

        /// <summary>Inserts a defined symbol block with optional text attributes on a layer.</summary>
        ///
        /// <remarks>
        /// Rejects an undefined block name, then validates the insert point and rotation, a
        /// positive scale, and the layer name. Builds one attribute per tag and value pair and
        /// appends one INSERT entity. No layer is created.
        /// </remarks>
        ///
        /// <param name="blockName">Symbol block name.</param>
        /// <param name="layer">Target layer name for the insert.</param>
        /// <param name="x">Insert X coordinate.</param>
        /// <param name="y">Insert Y coordinate.</param>
        /// <param name="scale">Positive uniform insert scale.</param>
        /// <param name="rotationDeg">Insert rotation in degrees.</param>
        /// <param name="attributes">Tag and value pairs for block attributes.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layer is invalid, the block is undefined, coordinates or rotation are not finite, or scale is not positive.
        /// </exception>
        public void InsertSymbolBlock(string blockName, string layer, double x, double y, double scale, double rotationDeg, FSharpList<Tuple<string, string>> attributes)
        {
            // The block name is checked first, so an unknown block is reported even when the other
            // arguments are also invalid.
            var symbolResult = DxfInternal.findSymbol(blockName);
            DxfInternal.Symbol symbol;
            if (symbolResult == null)
            {
                var message = "symbol block is not defined: " + blockName;
                throw new ArgumentException(message, "EXPORT-E422_DXF_UNKNOWN_BLOCK");
            }
            else { symbol = symbolResult.Value; }

            DxfInternal.requireFinite("insert position", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { x, y, rotationDeg }));
            DxfInternal.requirePositive("EXPORT-E422_DXF_INSERT_SCALE", "insert scale", scale);
            // Attribute placement works in radians, while the INSERT itself keeps the rotation in
            // degrees.
            double radians = rotationDeg * Math.PI / 180.0;
            // Attributes are built in list order with their index. An empty list inserts the
            // symbol without attributes.
            var rendered = Microsoft.FSharp.Collections.ListModule.MapIndexed<Tuple<string, string>, DxfInternal.AttribData>(
                new AddressParsing.DxfWriterHelpers.SymbolAttribBuilder(x, y, scale, rotationDeg, symbol, radians),
                attributes);
            var data = new DxfInternal.InsertData(this.layerName(layer), symbol.Key, x, y, scale, rotationDeg, rendered);
            this.addEntity(DxfInternal.Entity.NewEInsert(data));
        }

        /// <summary>Returns the origin of a sheet in the shared layout strip.</summary>
        ///
        /// <remarks>
        /// Validates that the sheet is at least 120 x 90 mm and that sheetIndex is not negative,
        /// then returns Item1=(width + 100) * sheetIndex with Item2=0. Height does not affect the result.
        /// </remarks>
        ///
        /// <param name="sheetIndex">Zero-based sheet strip index.</param>
        /// <param name="spec">Sheet width and height in millimeters.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when width or height is invalid or too small, or the sheet index is negative.
        /// </exception>
        public Tuple<double, double> SheetOrigin(int sheetIndex, DxfSheetSpec spec)
        {
            DxfInternal.requireFinite("sheet size", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { spec.WidthMmValue, spec.HeightMmValue }));
            if (spec.WidthMmValue < 120.0 || spec.HeightMmValue < 90.0)
            {
                throw new ArgumentException("sheet must be at least 120 x 90 mm", "EXPORT-E422_DXF_SHEET_SPEC");
            }

            if (sheetIndex < 0)
            {
                throw new ArgumentException("sheet index must not be negative", "EXPORT-E422_DXF_SHEET_INDEX");
            }

            // Sheets sit side by side along X with a 100 mm gap between them. For example, a 420
            // mm wide sheet at index 2 starts at (420 + 100) * 2 = 1040.
            return Tuple.Create((spec.WidthMmValue + 100.0) * sheetIndex, 0.0);
        }

        /// <summary>Adds the frame entities of one sheet in the strip layout and returns the sheet origin.</summary>
        ///
        /// <param name="sheetIndex">Zero-based sheet index; must be below totalSheets.</param>
        /// <param name="totalSheets">Total number of sheets.</param>
        /// <param name="spec">Sheet width and height in millimeters.</param>
        /// <param name="titleBlockHeightMm">Requested title-block height.</param>
        /// <param name="unitLabel">Unit label shown on the sheet.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the sheet index or count is invalid, or the sheet spec is invalid or too small.
        /// </exception>
        public Tuple<double, double> AddSheetFrameWithOptions(int sheetIndex, int totalSheets, DxfSheetSpec spec, double titleBlockHeightMm, string unitLabel)
        {
            // This only checks the upper bound. A negative index is rejected later by SheetOrigin.
            if (totalSheets < 1 || sheetIndex >= totalSheets)
            {
                throw new ArgumentException("sheet index must be below the sheet count", "EXPORT-E422_DXF_SHEET_INDEX");
            }

            // The origin is computed, and the spec is validated, before any frame entity is built,
            // so a rejected sheet adds nothing.
            var origin = this.SheetOrigin(sheetIndex, spec);
            var oy = origin.Item2;
            var ox = origin.Item1;
            var frame = this.BuildSheetFrameEntities(ox, oy, sheetIndex, totalSheets, spec, titleBlockHeightMm, unitLabel);
            // Frame entities go through addEntity one by one, so EntityCount grows by each
            // entity's record count.
            while (frame.TailOrNull != null)
            {
                var item = frame.HeadOrDefault;
                this.addEntity(item);
                frame = frame.TailOrNull;
            }

            return Tuple.Create(ox, oy);
        }

        /// <summary>Adds the standard sheet frame using the default title block height; returns the sheet origin.</summary>
        ///
        /// <remarks>
        /// Calls AddSheetFrameWithOptions with height 56 and unit mm.
        /// </remarks>
        ///
        /// <param name="sheetIndex">Zero-based sheet index; must be below totalSheets.</param>
        /// <param name="totalSheets">Total number of sheets.</param>
        /// <param name="spec">Sheet width and height in millimeters.</param>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the sheet index or count is invalid, or the sheet spec is invalid or too small.
        /// </exception>
        public Tuple<double, double> AddSheetFrame(int sheetIndex, int totalSheets, DxfSheetSpec spec)
        {
            // These are the defaults: a 56 mm title block and the unit label "mm".
            return this.AddSheetFrameWithOptions(sheetIndex, totalSheets, spec, 56.0, "mm");
        }

        /// <summary>Adds a paper-space layout with its viewports and an optional sheet frame.</summary>
        ///
        /// <remarks>
        /// Validates the layout name, the sheet minimum of 120 x 90 mm, finite viewport coordinates,
        /// and positive viewport sizes and model heights. A negative frame value adds no frame; zero
        /// uses the default title-block height of 56. EntityCount increases by one plus the number
        /// of viewports.
        /// </remarks>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when the layout name is invalid, the sheet is too small, any viewport coordinate is not finite, or a viewport size is not positive.
        /// </exception>
        public void AddPaperSpaceLayout(DxfPaperLayoutSpec layoutSpec)
        {
            // The name, sheet size and viewports are all checked before the layout list changes.
            DxfInternal.validateName("EXPORT-E422_DXF_INVALID_NAME", "layout", layoutSpec.NameValue);
            DxfInternal.requireFinite("paper sheet size", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { layoutSpec.SheetValue.WidthMmValue, layoutSpec.SheetValue.HeightMmValue }));
            if (layoutSpec.SheetValue.WidthMmValue < 120.0 || layoutSpec.SheetValue.HeightMmValue < 90.0)
            {
                throw new ArgumentException("sheet must be at least 120 x 90 mm", "EXPORT-E422_DXF_SHEET_SPEC");
            }

            // All viewports are validated before anything is stored, so a bad viewport leaves the
            // document unchanged.
            for (var vs = layoutSpec.ViewportsValue; !vs.IsEmpty; vs = vs.TailOrNull)
            {
                var spec = vs.HeadOrDefault;
                DxfInternal.requireFinite("viewport coordinates", Microsoft.FSharp.Collections.ListModule.OfArray(new[] { spec.CenterPaperXValue, spec.CenterPaperYValue, spec.WidthPaperMmValue, spec.HeightPaperMmValue, spec.ModelCenterXValue, spec.ModelCenterYValue, spec.ModelViewHeightMmValue }));
                DxfInternal.requirePositive("EXPORT-E422_DXF_VIEWPORT_SIZE", "viewport width", spec.WidthPaperMmValue);
                DxfInternal.requirePositive("EXPORT-E422_DXF_VIEWPORT_SIZE", "viewport height", spec.HeightPaperMmValue);
                DxfInternal.requirePositive("EXPORT-E422_DXF_VIEWPORT_SIZE", "viewport model height", spec.ModelViewHeightMmValue);
            }

            // The sheet number is one more than the layouts already stored, so the first layout is
            // 1.
            var sheetNumber = Math.Max(1, paperLayouts.Count + 1);
            // A negative drawnSheetFrame means no frame. Zero falls back to the 56 default, and
            // any positive value is used as the title-block height.
            var frame = layoutSpec.TitleBlockHeightMmValue < 0.0
                ? Microsoft.FSharp.Collections.FSharpList<DxfInternal.Entity>.Empty
                : this.BuildSheetFrameEntities(
                    0.0,
                    0.0,
                    paperLayouts.Count,
                    sheetNumber,
                    layoutSpec.SheetValue,
                    layoutSpec.TitleBlockHeightMmValue > 0.0 ? layoutSpec.TitleBlockHeightMmValue : 56.0,
                    layoutSpec.UnitLabelValue);
            paperLayouts.Add(Tuple.Create(layoutSpec, frame));
            // Layouts count as one record plus one per viewport, regardless of how many frame
            // entities were built.
            entityRecords += 1 + layoutSpec.ViewportsValue.Length;
        }

        /// <summary>Renders the drawing as DXF text and returns it as UTF-8 bytes.</summary>
        public byte[] ToBytes()
        {
            // The whole DXF text is built in memory first and then encoded as UTF-8.
            return DxfInternal.utf8.GetBytes(this.ToText());
        }

        internal void upsertLayer(DxfLayer layer)
        {
            DxfInternal.validateLayer(layer);
            // Layer 0 is rejected after general validation, so a malformed name reports the
            // validation error first.
            if (string.Equals(layer.layerName, "0"))
            {
                throw new ArgumentException("layer 0 is predefined and cannot be replaced", "EXPORT-E422_DXF_INVALID_NAME");
            }

            // Names are compared ordinally and case-sensitively, so "Walls" and "walls" are
            // separate layers.
            var index = layers.FindIndex(existing => string.Equals(existing.layerName, layer.layerName));
            if (index >= 0)
            {
                // A replacement keeps the original position in the layer order.
                layers[index] = layer;
            }
            else
            {
                layers.Add(layer);
            }
        }

        /// <summary>
        /// The name is returned unchanged. Only validity is checked, and the layer does not have to
        /// exist.
        /// </summary>
        internal string layerName(string layer)
        {
            DxfInternal.validateName("EXPORT-E422_DXF_INVALID_NAME", "layer", layer);
            return layer;
        }

        internal void addEntity(DxfInternal.Entity entity)
        {
            entities.Add(entity);
            // One entity can count as more than one record, depending on entityRecordCount.
            entityRecords += DxfInternal.entityRecordCount(entity);
        }

        internal string entityLayer(DxfInternal.Entity entity)
        {
            // The order of cases does not matter. Anything not listed above is treated as an
            // INSERT.
            switch (entity.Tag)
            {
                case DxfInternal.Entity.Tags.ELine:
                    return ((DxfInternal.Entity.ELine)(object)entity)._layer;
                case DxfInternal.Entity.Tags.EPolyline:
                    return ((DxfInternal.Entity.EPolyline)(object)entity)._layer;
                case DxfInternal.Entity.Tags.ECircle:
                    return ((DxfInternal.Entity.ECircle)(object)entity)._layer;
                case DxfInternal.Entity.Tags.EArc:
                    return ((DxfInternal.Entity.ArcEntity)(object)entity)._layer;
                case DxfInternal.Entity.Tags.EText:
                    return ((DxfInternal.Entity.EText)(object)entity)._layer;
                case DxfInternal.Entity.Tags.EMText:
                    return ((DxfInternal.Entity.EMText)(object)entity)._layer;
                case DxfInternal.Entity.Tags.ESolid:
                    return ((DxfInternal.Entity.ESolid)(object)entity)._layer;
                // Attribute definitions carry no layer of their own and report layer "0".
                case DxfInternal.Entity.Tags.EAttDef:
                    return "0";
                case DxfInternal.Entity.Tags.EDimension:
                    var dimension = (DxfInternal.Entity.EDimension)(object)entity;
                    return dimension.item.dimLayer;
                default:
                    var insert = (DxfInternal.Entity.EInsert)(object)entity;
                    return insert.item.LayerName;
            }
        }
    }
}
