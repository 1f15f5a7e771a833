/*
 * Defines the fixed rule data that SVG-handling code checks markup against: the SVG and XML
 * namespaces, name lists for elements and attributes, a per-element attribute map, and regular
 * expressions. The patterns find svg blocks, flag disallowed markup or style text, and recognise
 * local #id and url(#id) references. Field initializers run first, in textual order, and build the
 * literal F# lists and compiled patterns. The static constructor then fills the remaining sets and
 * the map from members of Melronor.Host.StudioScadaSvg. After type initialization, only the
 * contents of the shared EntryCache dictionary and the Generation integer can change, and any
 * thread may touch them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Serialization
{
    /// <summary>
    /// Because the class has an explicit static constructor, the runtime initializes it on the
    /// first access to any member. If any StudioScadaSvg member read during that step throws, every
    /// later access to this class throws TypeInitializationException.
    /// </summary>
    internal static class SvgRules {
        /// <summary>
        /// An svg element in this namespace has a different XName from the bare local name "svg",
        /// so XML lookups must combine this namespace with the local name.
        /// </summary>
        internal static readonly XNamespace SvgNamespace = XNamespace.Get("http://www.w3.org/2000/svg");
        /// <summary>
        /// The namespace bound to the reserved xml prefix, so attributes such as xml:lang or
        /// xml:space can be addressed as XmlNamespace + "lang".
        /// </summary>
        internal static readonly XNamespace XmlNamespace = XNamespace.Get("http://www.w3.org/XML/1998/namespace");

        /// <summary>
        /// Cons builds the list head-first, so the order here is the reading order, from "svg" to
        /// "marker". Entries are exact, case-sensitive strings with SVG's camelCase spellings such
        /// as "linearGradient" and "clipPath".
        /// </summary>
        internal static readonly FSharpList<string> SvgElementNames = FSharpList<string>.Cons("svg", FSharpList<string>.Cons("g", FSharpList<string>.Cons("rect", FSharpList<string>.Cons("circle", FSharpList<string>.Cons("ellipse", FSharpList<string>.Cons("line", FSharpList<string>.Cons("polyline", FSharpList<string>.Cons("polygon", FSharpList<string>.Cons("path", FSharpList<string>.Cons("text", FSharpList<string>.Cons("tspan", FSharpList<string>.Cons("title", FSharpList<string>.Cons("desc", FSharpList<string>.Cons("defs", FSharpList<string>.Cons("symbol", FSharpList<string>.Cons("use", FSharpList<string>.Cons("linearGradient", FSharpList<string>.Cons("radialGradient", FSharpList<string>.Cons("stop", FSharpList<string>.Cons("clipPath", FSharpList<string>.Cons("marker", FSharpList<string>.Empty)))))))))))))))))))));

        /// <summary>
        /// Lazy match from the first "&lt;svg" to the nearest following "&lt;/svg&gt;", across line
        /// breaks because [\s\S] includes newlines. With nested svg elements it stops at the inner
        /// close: in "&lt;svg&gt;&lt;svg&gt;&lt;/svg&gt;&lt;/svg&gt;" the match is
        /// "&lt;svg&gt;&lt;svg&gt;&lt;/svg&gt;". The \b stops "&lt;svgx" from starting a match, and
        /// IgnoreCase lets "&lt;SVG" match.
        /// </summary>
        internal static readonly Regex SvgElementPattern = new Regex(@"<svg\b[\s\S]*?</svg>", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// A single hit anywhere in the text counts, because the pattern is unanchored, so an
        /// alternative inside attribute values or text content matches too. The \b on "&lt;a",
        /// "&lt;set", "&lt;image" and "&lt;style" keeps "&lt;abbr" or "&lt;setting" from matching
        /// those alternatives. "&lt;font" and "&lt;animate" have no boundary, so they also catch
        /// "&lt;font-face" and "&lt;animateTransform". Case is ignored, so "&lt;SCRIPT" hits.
        /// </summary>
        internal static readonly Regex UnsafeMarkupPattern = new Regex(@"<!DOCTYPE|<!ENTITY|<\?xml-stylesheet|<script|<foreignObject|javascript:|xlink:href|data:text/html|<iframe|<object|<embed|<image\b|<a\b|<animate|<set\b|<filter|<pattern|<mask|<style\b|<metadata|<switch|<video|<audio|<font", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// This is a field initializer, so the set exists before the static constructor body runs.
        /// Building an FSharpSet drops duplicate names and orders them ordinally, so membership
        /// tests are case-sensitive.
        /// </summary>
        internal static readonly FSharpSet<string> AllowedElements = new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.allowedElementNames);

        /// <summary>
        /// Presentation property names in list order. Unlike the sets, an F# list keeps duplicates,
        /// and a membership test on it checks entries one by one.
        /// </summary>
        internal static readonly FSharpList<string> PresentationAttributes = FSharpList<string>.Cons("fill", FSharpList<string>.Cons("fill-opacity", FSharpList<string>.Cons("fill-rule", FSharpList<string>.Cons("stroke", FSharpList<string>.Cons("stroke-width", FSharpList<string>.Cons("stroke-opacity", FSharpList<string>.Cons("stroke-linecap", FSharpList<string>.Cons("stroke-linejoin", FSharpList<string>.Cons("stroke-dasharray", FSharpList<string>.Cons("stroke-dashoffset", FSharpList<string>.Cons("stroke-miterlimit", FSharpList<string>.Cons("opacity", FSharpList<string>.Cons("transform", FSharpList<string>.Cons("font-size", FSharpList<string>.Cons("font-weight", FSharpList<string>.Cons("font-family", FSharpList<string>.Cons("font-style", FSharpList<string>.Cons("text-anchor", FSharpList<string>.Cons("dominant-baseline", FSharpList<string>.Cons("letter-spacing", FSharpList<string>.Cons("clip-path", FSharpList<string>.Cons("marker-start", FSharpList<string>.Cons("marker-mid", FSharpList<string>.Cons("marker-end", FSharpList<string>.Cons("visibility", FSharpList<string>.Cons("display", FSharpList<string>.Cons("paint-order", FSharpList<string>.Cons("vector-effect", FSharpList<string>.Cons("color", FSharpList<string>.Cons("stop-color", FSharpList<string>.Cons("stop-opacity", FSharpList<string>.Cons("pointer-events", FSharpList<string>.Cons("overflow", FSharpList<string>.Cons("shape-rendering", FSharpList<string>.Cons("text-rendering", FSharpList<string>.Cons("text-decoration", FSharpList<string>.Cons("font-variant", FSharpList<string>.Cons("font-stretch", FSharpList<string>.Cons("writing-mode", FSharpList<string>.Cons("baseline-shift", FSharpList<string>.Cons("alignment-baseline", FSharpList<string>.Cons("word-spacing", FSharpList<string>.Cons("direction", FSharpList<string>.Cons("unicode-bidi", FSharpList<string>.Empty))))))))))))))))))))))))))))))))))))))))))));

        /// <summary>
        /// Declared without an initializer, so it stays null until the static constructor assigns
        /// it. The same holds for GroupElements, AllowedAttributes, ElementAttributeMap,
        /// ShapeElements and DefinitionElements.
        /// </summary>
        internal static readonly FSharpSet<string> GlobalAttributeNames;

        /// <summary>
        /// Each entry is an exact name, not a prefix, so "data-device-id" is listed but an
        /// arbitrary "data-other" is not.
        /// </summary>
        internal static readonly FSharpList<string> CoreAttributes = FSharpList<string>.Cons("id", FSharpList<string>.Cons("class", FSharpList<string>.Cons("style", FSharpList<string>.Cons("data-device-id", FSharpList<string>.Cons("data-work-id", FSharpList<string>.Cons("data-step", FSharpList<string>.Cons("data-role", FSharpList<string>.Cons("data-anchor", FSharpList<string>.Cons("data-span", FSharpList<string>.Cons("data-from", FSharpList<string>.Cons("data-to", FSharpList<string>.Cons("data-op", FSharpList<string>.Cons("role", FSharpList<string>.Cons("aria-label", FSharpList<string>.Cons("aria-hidden", FSharpList<string>.Cons("lang", FSharpList<string>.Empty))))))))))))))));

        internal static readonly FSharpSet<string> GroupElements;

        internal static readonly FSharpSet<string> AllowedAttributes;

        /// <summary>
        /// Names specific to the root element. "viewBox" and "preserveAspectRatio" keep their
        /// camelCase spelling, which ordinal comparison requires.
        /// </summary>
        internal static readonly FSharpList<string> SvgRootAttributes = FSharpList<string>.Cons("viewBox", FSharpList<string>.Cons("width", FSharpList<string>.Cons("height", FSharpList<string>.Cons("preserveAspectRatio", FSharpList<string>.Cons("version", FSharpList<string>.Cons("data-floor", FSharpList<string>.Cons("data-melronor-scada", FSharpList<string>.Cons("data-ds-schema", FSharpList<string>.Cons("data-ds-source", FSharpList<string>.Empty)))))))));

        /// <summary>
        /// The static constructor fills this with one attribute-name set per element name.
        /// </summary>
        internal static readonly FSharpMap<string, FSharpSet<string>> ElementAttributeMap;

        /// <summary>
        /// In SVG, x, y, width and height give a rectangle's position and size, and rx and ry give
        /// its corner radii.
        /// </summary>
        internal static readonly FSharpList<string> RectAttributes = FSharpList<string>.Cons("x", FSharpList<string>.Cons("y", FSharpList<string>.Cons("width", FSharpList<string>.Cons("height", FSharpList<string>.Cons("rx", FSharpList<string>.Cons("ry", FSharpList<string>.Empty))))));

        internal static readonly FSharpList<string> CircleAttributes = FSharpList<string>.Cons("cx", FSharpList<string>.Cons("cy", FSharpList<string>.Cons("r", FSharpList<string>.Empty)));

        internal static readonly FSharpList<string> EllipseAttributes = FSharpList<string>.Cons("cx", FSharpList<string>.Cons("cy", FSharpList<string>.Cons("rx", FSharpList<string>.Cons("ry", FSharpList<string>.Empty))));

        internal static readonly FSharpList<string> LineAttributes = FSharpList<string>.Cons("x1", FSharpList<string>.Cons("y1", FSharpList<string>.Cons("x2", FSharpList<string>.Cons("y2", FSharpList<string>.Empty))));

        internal static readonly FSharpList<string> PolylineAttributes = FSharpList<string>.Cons("points", FSharpList<string>.Empty);

        internal static readonly FSharpList<string> PolygonAttributes = FSharpList<string>.Cons("points", FSharpList<string>.Empty);

        internal static readonly FSharpList<string> PathAttributes = FSharpList<string>.Cons("d", FSharpList<string>.Cons("pathLength", FSharpList<string>.Empty));

        internal static readonly FSharpList<string> TextAttributes = FSharpList<string>.Cons("x", FSharpList<string>.Cons("y", FSharpList<string>.Cons("dx", FSharpList<string>.Cons("dy", FSharpList<string>.Cons("rotate", FSharpList<string>.Cons("textLength", FSharpList<string>.Cons("lengthAdjust", FSharpList<string>.Empty)))))));

        internal static readonly FSharpList<string> TspanAttributes = FSharpList<string>.Cons("x", FSharpList<string>.Cons("y", FSharpList<string>.Cons("dx", FSharpList<string>.Cons("dy", FSharpList<string>.Cons("rotate", FSharpList<string>.Empty)))));

        /// <summary>
        /// "href" here is the unprefixed form; the prefixed "xlink:href" spelling is one of
        /// UnsafeMarkupPattern's alternatives.
        /// </summary>
        internal static readonly FSharpList<string> UseAttributes = FSharpList<string>.Cons("href", FSharpList<string>.Cons("x", FSharpList<string>.Cons("y", FSharpList<string>.Cons("width", FSharpList<string>.Cons("height", FSharpList<string>.Empty)))));

        internal static readonly FSharpList<string> SymbolAttributes = FSharpList<string>.Cons("viewBox", FSharpList<string>.Cons("preserveAspectRatio", FSharpList<string>.Cons("refX", FSharpList<string>.Cons("refY", FSharpList<string>.Cons("x", FSharpList<string>.Cons("y", FSharpList<string>.Cons("width", FSharpList<string>.Cons("height", FSharpList<string>.Empty))))))));

        internal static readonly FSharpList<string> LinearGradientAttributes = FSharpList<string>.Cons("x1", FSharpList<string>.Cons("y1", FSharpList<string>.Cons("x2", FSharpList<string>.Cons("y2", FSharpList<string>.Cons("gradientUnits", FSharpList<string>.Cons("gradientTransform", FSharpList<string>.Cons("spreadMethod", FSharpList<string>.Cons("href", FSharpList<string>.Empty))))))));

        internal static readonly FSharpList<string> RadialGradientAttributes = FSharpList<string>.Cons("cx", FSharpList<string>.Cons("cy", FSharpList<string>.Cons("r", FSharpList<string>.Cons("fx", FSharpList<string>.Cons("fy", FSharpList<string>.Cons("fr", FSharpList<string>.Cons("gradientUnits", FSharpList<string>.Cons("gradientTransform", FSharpList<string>.Cons("spreadMethod", FSharpList<string>.Cons("href", FSharpList<string>.Empty))))))))));

        internal static readonly FSharpList<string> StopAttributes = FSharpList<string>.Cons("offset", FSharpList<string>.Empty);

        internal static readonly FSharpList<string> ClipPathAttributes = FSharpList<string>.Cons("clipPathUnits", FSharpList<string>.Empty);

        internal static readonly FSharpList<string> MarkerAttributes = FSharpList<string>.Cons("viewBox", FSharpList<string>.Cons("refX", FSharpList<string>.Cons("refY", FSharpList<string>.Cons("markerWidth", FSharpList<string>.Cons("markerHeight", FSharpList<string>.Cons("markerUnits", FSharpList<string>.Cons("orient", FSharpList<string>.Cons("preserveAspectRatio", FSharpList<string>.Empty))))))));

        /// <summary>
        /// Unanchored and case-insensitive, so a match anywhere in the value counts. "fill:url(#g)"
        /// hits on "url(", and so does "url  (" because of \s*. Any "&lt;" or backslash also hits,
        /// which covers CSS escapes such as "u\72l(". "image\s*\(" does not match "image-set(",
        /// which has its own alternative.
        /// </summary>
        internal static readonly Regex UnsafeStylePattern = new Regex(@"url\s*\(|@import|expression\s*\(|javascript:|<|\\|image-set\s*\(|image\s*\(|src\s*\(|element\s*\(|behavior\s*:", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Anchored whole-string check for a same-document reference: "#" followed by at least one
        /// character that is not another "#", whitespace, a quote, an angle bracket or a
        /// parenthesis. "#grad1" matches; "#", "#a b", "a#b" and "#a#b" do not.
        /// </summary>
        internal static readonly Regex LocalIdPattern = new Regex(@"^#[^#\s'""<>()]+$", RegexOptions.Compiled);

        /// <summary>
        /// Anchored check for url(#id), with optional whitespace inside the parentheses and
        /// optional quotes; group 1 captures the id without "#". "url(#clip1)" yields "clip1" and
        /// "url( '#g' )" yields "g". "URL(#a)" fails because this pattern does not ignore case.
        /// </summary>
        internal static readonly Regex UrlReferencePattern = new Regex(@"^url\(\s*['""]?#([^'"")\s]+)['""]?\s*\)$", RegexOptions.Compiled);

        /// <summary>
        /// Literal list of nine drawable element names in reading order.
        /// </summary>
        internal static readonly FSharpList<string> ShapeElementNames = FSharpList<string>.Cons("rect", FSharpList<string>.Cons("circle", FSharpList<string>.Cons("ellipse", FSharpList<string>.Cons("line", FSharpList<string>.Cons("polyline", FSharpList<string>.Cons("polygon", FSharpList<string>.Cons("path", FSharpList<string>.Cons("text", FSharpList<string>.Cons("use", FSharpList<string>.Empty)))))))));

        internal static readonly FSharpSet<string> ShapeElements;

        /// <summary>
        /// Literal list of six container and descriptive element names.
        /// </summary>
        internal static readonly FSharpList<string> DefinitionElementNames = FSharpList<string>.Cons("defs", FSharpList<string>.Cons("symbol", FSharpList<string>.Cons("clipPath", FSharpList<string>.Cons("marker", FSharpList<string>.Cons("title", FSharpList<string>.Cons("desc", FSharpList<string>.Empty))))));

        internal static readonly FSharpSet<string> DefinitionElements;

        /// <summary>
        /// Static, so one dictionary is shared across the process and safe for concurrent calls
        /// from several threads. It starts empty, and its default string comparer is ordinal, so
        /// key case matters.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Melronor.Host.StudioScadaSvg.Entry> EntryCache = new System.Collections.Concurrent.ConcurrentDictionary<string, Melronor.Host.StudioScadaSvg.Entry>();

        /// <summary>
        /// Hidden from debugger variable windows. As a plain static int it starts at 0 and is
        /// shared by all threads; the field itself declares no synchronization.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Generation;

        /// <summary>
        /// Runs once, after all field initializers above, and assigns every field declared without
        /// an initializer. Each assignment reads a member of Melronor.Host.StudioScadaSvg, so that
        /// type is initialized first.
        /// </summary>
        static SvgRules()
        {
            // Copying into an FSharpSet removes duplicate names and orders them ordinally for
            // case-sensitive lookups.
            GlobalAttributeNames = new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.ListedElements);

            GroupElements = new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.AnimationElements);

            // With F# sets, + yields the union, so a name present in both sources appears once in
            // AllowedAttributes.
            AllowedAttributes = Melronor.Host.StudioScadaSvg.presentation + Melronor.Host.StudioScadaSvg.StructuralElements;

            // Each local pair below ties an element name, spelled exactly as in markup, to a set
            // of attribute names built from one StudioScadaSvg member. The resulting map is keyed
            // by those case-sensitive strings.
            var svgName = "svg";
            var svgEntry = new Tuple<string, FSharpSet<string>>(svgName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.SizedAttributes));
            var rectName = "rect";
            var rectEntry = new Tuple<string, FSharpSet<string>>(rectName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.PresentationValues));
            var circleName = "circle";
            var circleEntry = new Tuple<string, FSharpSet<string>>(circleName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.ReferenceAttributes));
            var ellipseName = "ellipse";
            var ellipseEntry = new Tuple<string, FSharpSet<string>>(ellipseName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.ShapeAttributes));
            var lineName = "line";
            var lineEntry = new Tuple<string, FSharpSet<string>>(lineName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.TextAttributes));
            var polylineName = "polyline";
            var polylineEntry = new Tuple<string, FSharpSet<string>>(polylineName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.PaintAttributes));
            var polygonName = "polygon";
            var polygonEntry = new Tuple<string, FSharpSet<string>>(polygonName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.LinkAttributes));
            var pathName = "path";
            var pathEntry = new Tuple<string, FSharpSet<string>>(pathName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.FilterElements));
            var textName = "text";
            var textEntry = new Tuple<string, FSharpSet<string>>(textName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.GradientElements));
            var tspanName = "tspan";
            var tspanEntry = new Tuple<string, FSharpSet<string>>(tspanName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.ContainerElements));
            var useName = "use";
            var useEntry = new Tuple<string, FSharpSet<string>>(useName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.ClipElements));
            var symbolName = "symbol";
            var symbolEntry = new Tuple<string, FSharpSet<string>>(symbolName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.PatternElements));
            var linearGradientName = "linearGradient";
            var linearGradientEntry = new Tuple<string, FSharpSet<string>>(linearGradientName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.MaskElements));
            var radialGradientName = "radialGradient";
            var radialGradientEntry = new Tuple<string, FSharpSet<string>>(radialGradientName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.MarkerElements));
            var stopName = "stop";
            var stopEntry = new Tuple<string, FSharpSet<string>>(stopName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.StyleNames));
            var clipPathName = "clipPath";
            var clipPathEntry = new Tuple<string, FSharpSet<string>>(clipPathName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.TransformNames));
            var markerName = "marker";
            // MapModule.OfList turns the seventeen pairs into an immutable map; a repeated key
            // would let the later pair win, but all seventeen keys are distinct. "g", "title",
            // "desc" and "defs" have no entries, so TryFind returns None for them and an indexer
            // lookup throws KeyNotFoundException. The marker pair is built inline as the last list
            // element.
            ElementAttributeMap = MapModule.OfList<string, FSharpSet<string>>(FSharpList<Tuple<string, FSharpSet<string>>>.Cons(svgEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(rectEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(circleEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(ellipseEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(lineEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(polylineEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(polygonEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(pathEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(textEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(tspanEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(useEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(symbolEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(linearGradientEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(radialGradientEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(stopEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(clipPathEntry, FSharpList<Tuple<string, FSharpSet<string>>>.Cons(new Tuple<string, FSharpSet<string>>(markerName, new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.AnimationNames)), FSharpList<Tuple<string, FSharpSet<string>>>.Empty))))))))))))))))));
            // While type initialization is in progress, another thread that touches this class
            // blocks until the constructor finishes, so it never sees these fields still null.
            ShapeElements = new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.DrawableNames);

            // This is the last assignment in the constructor. After it, the sets and map never
            // change, since the fields are readonly and F# sets and maps are immutable.
            DefinitionElements = new FSharpSet<string>((IEnumerable<string>)Melronor.Host.StudioScadaSvg.ListedContainers);
        }
    }
}
