/*
 * Checks XML bytes and returns F# Results whose error side holds readable messages: validation
 * against an XSD given as text or as an embedded resource, plain well-formedness, uniqueness of an
 * attribute's values, resolution of reference attributes against id attributes, and presence of
 * required element names. Each entry point first rejects null or zero-length bytes through
 * emptyCheck, and each parse prohibits DTDs and sets no XmlResolver. The XSD path passes one
 * mutable message list through its stages: input checks, then loadSchemaSet, then bdm. Each stage
 * appends to that list, and the pipeline stops with an Error as soon as the list holds anything.
 * The other checks parse once through loadDocument, wrap a parse failure as a one-item list, and
 * otherwise hand the document to bdn, bdo or the element scan, which use the small FSharpFunc
 * classes near the end as filters, selectors and message builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class XmlSchemaVerifier
    {
        internal static string describeEvent(ValidationEventArgs e)
        {
            // Any severity other than Error is labelled a warning, so warnings and errors can be
            // told apart in the final list even though both end up in it.
            var kind = (e.Severity != XmlSeverityType.Error) ? "warning" : "error";
            // A location is added only when the event carries an exception with a positive line
            // number; a line number of zero or less means no position is known, so the
            // parenthesised part is left out entirely.
            var locatedAt = ((e.Exception == null) || (e.Exception.LineNumber <= 0))
                ? ""
                : $" (line {e.Exception.LineNumber}, position {e.Exception.LinePosition})";
            return $"{kind}{locatedAt}: {e.Message}";
        }

        /// <summary>
        /// Runs the XSD pipeline over one shared list: cheap input checks first, then schema
        /// compilation, then document validation. The result is Ok only if no stage recorded any
        /// message, warnings included.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static FSharpResult<Unit, FSharpList<string>> validateAgainstXsd(string xsdText, FSharpOption<string> targetNamespace, byte[] xmlBytes)
        {
            var errors = new List<string>();
            // Null, empty and whitespace-only schema text are all refused here, before any parser
            // sees them.
            if (string.IsNullOrWhiteSpace(xsdText))
            {
                errors.Add("XSD text is empty.");
            }

            // The document check runs even when the schema text was already refused, so one call
            // can report both problems.
            var xmlEmpty = emptyCheck(xmlBytes);
            if (FSharpOption<string>.get_IsSome(xmlEmpty))
            {
                var msg = xmlEmpty.Value;
                errors.Add(msg);
            }

            // Stopping here keeps the later stages from ever seeing empty input. For example,
            // blank schema text with null bytes returns Error ["XSD text is empty."; "XML document
            // is empty."].
            if (errors.Count > 0)
            {
                var problems = SeqModule.ToList(errors);
                return FSharpResult<Unit, FSharpList<string>>.NewError(problems);
            }

            // The list is still empty at this point, so any entry loadSchemaSet leaves behind came
            // from the schema itself and carries the "schema " prefix.
            var xsdSetOpt = loadSchemaSet(xsdText, targetNamespace, errors);
            if (FSharpOption<XmlSchemaSet>.get_IsNone(xsdSetOpt))
            {
                return FSharpResult<Unit, FSharpList<string>>.NewError(SeqModule.ToList(errors));
            }

            // The same list goes on to bdm, which appends document messages after any earlier
            // ones. The option is Some here, because the None case returned just above.
            return bdm(targetNamespace, xmlBytes, errors, xsdSetOpt, null);
        }

        /// <summary>
        /// Validates the document against an XSD embedded in the given assembly under its manifest
        /// resource name. A missing resource is reported as an error; otherwise the schema text and
        /// document go through validateAgainstXsd.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
        public static FSharpResult<Unit, FSharpList<string>> validateAgainstEmbeddedXsd(System.Reflection.Assembly assembly, string resourceName, FSharpOption<string> targetNamespace, byte[] xmlBytes)
        {
            // The stream and the reader built on it are disposed when this method returns, after
            // the whole schema text has been read.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                // A null stream means the assembly has no manifest resource with exactly this
                // name; the message names both the resource and the assembly.
                if (stream == null)
                {
                    return FSharpResult<Unit, FSharpList<string>>.NewError(FSharpList<string>.Cons($"Embedded XSD resource '{resourceName}' was not found in {assembly.GetName().Name}.", FSharpList<string>.Empty));
                }

                // StreamReader still honours a byte order mark if the resource has one, and UTF-8
                // is used when it does not.
                using (var reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    // The schema text comes in as one string, so validateAgainstXsd applies its
                    // blank-text check to the resource's contents as well.
                    return validateAgainstXsd(reader.ReadToEnd(), targetNamespace, xmlBytes);
                }
            }
        }

        /// <summary>
        /// None when there are bytes to read; otherwise the message that the document is empty.
        /// </summary>
        internal static FSharpOption<string> emptyCheck(byte[] xmlBytes)
        {
            // A null array and a zero-length array are treated alike, so callers never need to
            // tell them apart.
            if (xmlBytes == null || xmlBytes.Length == 0)
            {
                return FSharpOption<string>.Some("XML document is empty.");
            }

            // A null reference is how F# None looks from C#, so callers test it with get_IsSome
            // rather than comparing to null themselves.
            return null;
        }

        /// <summary>
        /// Parses the bytes into a document. DTDs are refused, so no entity expansion or outside
        /// fetch can happen while reading.
        /// </summary>
        internal static FSharpResult<XDocument, string> loadDocument(byte[] xmlBytes)
        {
            // The empty case returns its own message instead of reaching the parser, which would
            // fail with a less direct text.
            var empty = emptyCheck(xmlBytes);
            if (FSharpOption<string>.get_IsSome(empty))
            {
                return FSharpResult<XDocument, string>.NewError(empty.Value);
            }

            try
            {
                // Prohibiting DTDs makes any DOCTYPE a parse error here, and a null resolver means
                // nothing outside the bytes is loaded.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                // The false argument makes the stream read-only over the caller's array.
                using (var stream = new System.IO.MemoryStream(xmlBytes, false))
                using (var reader = XmlReader.Create(stream, settings))
                {
                    // SetLineInfo keeps line and position on each loaded node, so the XDocument
                    // remembers where its nodes came from.
                    return FSharpResult<XDocument, string>.NewOk(XDocument.Load(reader, LoadOptions.SetLineInfo));
                }
            }
            catch (XmlException ex)
            {
                return FSharpResult<XDocument, string>.NewError($"XML is not well-formed: {ex.Message}");
            }
        }

        /// <summary>
        /// Reports only whether the bytes parse, returning the single message from loadDocument on
        /// failure and discarding the document on success.
        /// </summary>
        public static FSharpResult<Unit, string> wellFormed(byte[] xmlBytes)
        {
            var loaded = loadDocument(xmlBytes);
            if (loaded.IsError)
            {
                return FSharpResult<Unit, string>.NewError(loaded.ErrorValue);
            }

            // Unit's value is represented as null, so Ok(null) is the plain success value.
            return FSharpResult<Unit, string>.NewOk(null);
        }

        /// <summary>
        /// Compiles the XSD into a schema set. Problems go into errors with the "schema " prefix;
        /// None is returned whenever any was recorded.
        /// </summary>
        internal static FSharpOption<XmlSchemaSet> loadSchemaSet(string xsdText, FSharpOption<string> targetNamespace, List<string> errors)
        {
            // A null resolver on the set means includes and imports named in the schema are not
            // fetched.
            var schemaSet = new XmlSchemaSet { XmlResolver = null };
            var collector = new ValidationEventHandler(new SchemaErrorCollector(errors).Invoke);
            var add = new SchemaSetHandlerAdder(schemaSet);
            var remove = new SchemaSetHandlerRemover(schemaSet);
            // With a handler attached before Add and Compile, schema problems are reported to the
            // handler as events rather than thrown, so several can be gathered in one pass.
            add.Invoke(collector);
            try
            {
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                // The schema text is read with the same DTD and resolver settings as the document.
                using (var reader = XmlReader.Create(new System.IO.StringReader(xsdText), settings))
                {
                    // Passing null lets the schema's own targetNamespace apply; a Some value is
                    // handed to the set as the namespace to use.
                    schemaSet.Add(FSharpOption<string>.get_IsSome(targetNamespace) ? targetNamespace.Value : null, reader);
                }

                // Compile runs all cross-checks between schema components; its problems also land
                // in the list through the collector.
                schemaSet.Compile();
            }
            catch (XmlSchemaException ex)
            {
                errors.Add($"schema error: {ex.Message}");
            }
            catch (XmlException ex)
            {
                errors.Add($"schema error: {ex.Message}");
            }
            finally
            {
                // Detaching in finally means the returned set no longer writes into this list once
                // compilation is over, whichever way the try block ended.
                remove.Invoke(collector);
            }

            // Any entry counts, warnings included, so a schema that only produced a warning still
            // yields None and stops the pipeline.
            return errors.Count > 0 ? null : FSharpOption<XmlSchemaSet>.Some(schemaSet);
        }

        /// <summary>
        /// Reads the whole document through a validating reader; every event is recorded without a
        /// prefix. With a target namespace given, a root element outside it is reported too.
        /// </summary>
        internal static FSharpResult<Unit, FSharpList<string>> bdm(FSharpOption<string> targetNamespace, byte[] xmlBytes, List<string> errors, FSharpOption<XmlSchemaSet> xsdSetOpt, Unit unitVar)
        {
            // Schemas takes the compiled set directly; callers must pass Some, and
            // validateAgainstXsd only calls here after checking for None.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                ValidationType = ValidationType.Schema,
                Schemas = xsdSetOpt.Value,
            };
            // Without this flag schema warnings would not reach the handler; with it they are
            // appended too, and any warning alone makes the final result an Error.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // Document messages carry no prefix, which separates them from the "schema ..."
            // entries in the same list.
            var handler = new ValidationEventHandler(new DescriptionErrorCollector(errors).Invoke);
            new ReaderSettingsHandlerAdder(settings).Invoke(handler);
            try
            {
                using (var stream = new System.IO.MemoryStream(xmlBytes, false))
                using (var reader = XmlReader.Create(stream, settings))
                {
                    string rootNamespace = null;
                    // Validation happens as the reader advances, so the loop must read to the end
                    // even though it only records the root's namespace.
                    while (reader.Read())
                    {
                        // The first element node the reader meets is the root, and once
                        // rootNamespace is set it is never overwritten.
                        if (rootNamespace == null && reader.NodeType == XmlNodeType.Element)
                        {
                            rootNamespace = reader.NamespaceURI;
                        }
                    }

                    // The comparison is ordinal. With target Some "urn:a" and a root in no
                    // namespace, rootNamespace is "" and the mismatch is reported. Nothing is
                    // checked when no element was reached, because rootNamespace is then still
                    // null.
                    if (FSharpOption<string>.get_IsSome(targetNamespace) && rootNamespace != null && !string.Equals(rootNamespace, targetNamespace.Value))
                    {
                        errors.Add($"error: root element namespace '{rootNamespace}' is not the target namespace '{targetNamespace.Value}'.");
                    }
                }
            }
            catch (XmlException ex)
            {
                // A well-formedness failure part way through keeps any validation messages
                // recorded before it, and this message is added after them.
                errors.Add($"error: XML is not well-formed: {ex.Message}");
            }
            finally
            {
                new ReaderSettingsHandlerRemover(settings).Invoke(handler);
            }

            // The result is Ok only when no stage, including the input and schema stages, recorded
            // anything.
            return errors.Count > 0
                ? FSharpResult<Unit, FSharpList<string>>.NewError(SeqModule.ToList(errors))
                : FSharpResult<Unit, FSharpList<string>>.NewOk(null);
        }

        /// <summary>
        /// Every value of the named attribute, over the selected elements, must occur once. Each
        /// repeated value is reported once, in document order of its first repeat.
        /// </summary>
        internal static FSharpResult<Unit, FSharpList<string>> bdn(FSharpOption<string> elementLocalNameOpt, string attributeName, FSharpResult<XDocument, string> loaded, Unit unitVar)
        {
            // The caller must pass an Ok result; both public callers return early on Error before
            // reaching this method.
            var document = loaded.ResultValue;
            // Descendants includes the root, and with None every element is kept; with Some name
            // only elements with that local name in any namespace are kept.
            var elements = SeqModule.Filter<XElement>(new ElementNameMatcher(elementLocalNameOpt), document.Descendants());
            // Each kept element contributes the values of every non-namespace attribute with the
            // given local name, taken in document order.
            var values = SeqModule.Map<XAttribute, string>(AttributeValueSelector.Instance, SeqModule.Collect<XElement, IEnumerable<XAttribute>, XAttribute>(new AttributesByIdSelector(attributeName), elements));
            // Ordinal comparison makes "A" and "a" different values.
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var reported = new HashSet<string>(StringComparer.Ordinal);
            var problems = new List<string>();
            foreach (var value in values)
            {
                // A value is reported on its second occurrence and never again. Tracing "a", "b",
                // "a", "a", "b" gives one message for "a" at the third item and one for "b" at the
                // fifth, so the fourth "a" adds nothing.
                if (!seen.Add(value) && reported.Add(value))
                {
                    problems.Add($"Duplicate {attributeName} value: {value}");
                }
            }

            return problems.Count > 0
                ? FSharpResult<Unit, FSharpList<string>>.NewError(SeqModule.ToList(problems))
                : FSharpResult<Unit, FSharpList<string>>.NewOk(null);
        }

        /// <summary>
        /// Every value of refAttribute anywhere in the document must equal some value of
        /// idAttribute. Each unresolved value is reported once.
        /// </summary>
        internal static FSharpResult<Unit, FSharpList<string>> bdo(string idAttribute, string refAttribute, FSharpResult<XDocument, string> loaded, Unit unitVar)
        {
            // The caller must pass an Ok result; checkReferencesResolve only calls here on
            // success.
            var document = loaded.ResultValue;
            // Id values are gathered from every element by attribute local name, with no element
            // filter, into an ordinal set.
            var ids = new HashSet<string>(SeqModule.Map<XAttribute, string>(AttributeValueSelector.Instance, SeqModule.Collect<XElement, IEnumerable<XAttribute>, XAttribute>(new AttributesByIdSelector(idAttribute), document.Descendants())), StringComparer.Ordinal);
            // Each reference attribute's whole value is one key, so a value such as "a b" must
            // match an id that is exactly "a b".
            var refs = SeqModule.Map<XAttribute, string>(AttributeValueSelector.Instance, SeqModule.Collect<XElement, IEnumerable<XAttribute>, XAttribute>(new AttributesByIdSelector(refAttribute), document.Descendants()));
            var reported = new HashSet<string>(StringComparer.Ordinal);
            var problems = new List<string>();
            foreach (var value in refs)
            {
                // Reported once per distinct value in order of first appearance. With ids {"x"}
                // and references "y", "x", "y", "z", the result lists y and then z.
                if (!ids.Contains(value) && reported.Add(value))
                {
                    problems.Add($"Unresolved {refAttribute} reference: {value}");
                }
            }

            return problems.Count > 0
                ? FSharpResult<Unit, FSharpList<string>>.NewError(SeqModule.ToList(problems))
                : FSharpResult<Unit, FSharpList<string>>.NewOk(null);
        }

        /// <summary>
        /// Returns the element's attributes whose local name equals name exactly, in any namespace,
        /// leaving out namespace declarations; the sequence is filtered lazily as it is enumerated.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static IEnumerable<XAttribute> attributesNamed(string name, XElement element)
        {
            return SeqModule.Filter<XAttribute>(new AttributeNameMatcher(name), element.Attributes());
        }

        /// <summary>
        /// Parses the bytes once and checks that the chosen attribute's values do not repeat among
        /// the selected elements. A parse or empty-input failure returns its single message as a
        /// one-item list.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static FSharpResult<Unit, FSharpList<string>> checkUniqueAttributeValues(byte[] xmlBytes, FSharpOption<string> elementLocalNameOpt, string attributeName)
        {
            var loaded = loadDocument(xmlBytes);
            if (loaded.IsError)
            {
                var msg = loaded.ErrorValue;
                var fSharpList = FSharpList<string>.Empty;
                // The one message from loadDocument is wrapped as a one-item list so every check
                // returns the same Result shape.
                var wrapped = FSharpList<string>.Cons(msg, fSharpList);
                return FSharpResult<Unit, FSharpList<string>>.NewError(wrapped);
            }
            else
            {
                return bdn(elementLocalNameOpt, attributeName, loaded, null);
            }
        }

        /// <summary>
        /// Parses the bytes once and checks that every reference value matches some id value. A
        /// parse or empty-input failure comes back as a one-item list, as in
        /// checkUniqueAttributeValues.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static FSharpResult<Unit, FSharpList<string>> checkReferencesResolve(byte[] xmlBytes, string idAttribute, string refAttribute)
        {
            var loaded = loadDocument(xmlBytes);
            if (loaded.IsError)
            {
                var msg = loaded.ErrorValue;
                var fSharpList = FSharpList<string>.Empty;
                var wrapped = FSharpList<string>.Cons(msg, fSharpList);
                return FSharpResult<Unit, FSharpList<string>>.NewError(wrapped);
            }
            else
            {
                return bdo(idAttribute, refAttribute, loaded, null);
            }
        }

        /// <summary>
        /// Checks that each name in localNames is the local name of at least one element anywhere
        /// in the document, ignoring namespaces. A parse failure returns its single message as a
        /// one-item list.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static FSharpResult<Unit, FSharpList<string>> requireElements(byte[] xmlBytes, FSharpList<string> localNames)
        {
            var loaded = loadDocument(xmlBytes);
            if (loaded.IsError)
            {
                var msg = loaded.ErrorValue;
                var fSharpList = FSharpList<string>.Empty;
                var wrapped = FSharpList<string>.Cons(msg, fSharpList);
                return FSharpResult<Unit, FSharpList<string>>.NewError(wrapped);
            }

            else
            {
                var document = loaded.ResultValue;
                // The set holds each local name present in the document once, from the root down.
                var present = new FSharpSet<string>(SeqModule.Map<XElement, string>(ElementLocalNameSelector.Instance, document.Descendants()));
                // Missing names keep the order of localNames and repeat if the name is repeated.
                // With localNames ["a"; "b"; "a"] and only b present, the result has two "Missing
                // required element: a" messages.
                var missing = ListModule.Filter<string>(new MissingNameFilter(present), localNames);
                // An F# list's TailOrNull is null only for the empty list, so this branch runs
                // when at least one name is missing.
                if (!(missing.TailOrNull == null))
                {
                    return FSharpResult<Unit, FSharpList<string>>.NewError(ListModule.Map<string, string>(MissingElementMessage.Instance, missing));
                }

                else
                {
                    return FSharpResult<Unit, FSharpList<string>>.NewOk(null);
                }
            }
        }

        internal sealed class IntToStringClosure : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringClosure(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class IntCurriedFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal IntCurriedFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                var next = Inner.Invoke(value);
                return new IntToStringClosure(next);
            }
        }

        internal sealed class StringTransformClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringTransformClosure(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurriedFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurriedFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringTransformClosure(next);
            }
        }

        internal sealed class TripleStringFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal TripleStringFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedFormatter(next);
            }
        }

        /// <summary>
        /// Handler target used by loadSchemaSet; it writes into the caller's list, so every event
        /// raised while it is attached ends up in that one list.
        /// </summary>
        internal sealed class SchemaErrorCollector
        {
            public List<string> errors;

            public SchemaErrorCollector(List<string> errors)
            {
                this.errors = errors;
            }

            internal void Invoke(object sender, ValidationEventArgs e)
            {
                // The "schema " prefix turns describeEvent's "error ..." into "schema error ...",
                // matching the form of the caught exceptions in loadSchemaSet.
                errors.Add(string.Concat("schema ", describeEvent(e)));
            }
        }

        internal sealed class StringChainTransform : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringChainTransform(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurriedChain : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurriedChain(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringChainTransform(next);
            }
        }

        /// <summary>
        /// Attaches a handler to the schema set given at construction; it returns Unit as null, and
        /// SchemaSetHandlerRemover undoes it for the same delegate.
        /// </summary>
        internal sealed class SchemaSetHandlerAdder : FSharpFunc<ValidationEventHandler, Unit>
        {
            public XmlSchemaSet schemaSet;

            internal SchemaSetHandlerAdder(XmlSchemaSet schemaSet)
            {
                this.schemaSet = schemaSet;
            }

            public override Unit Invoke(ValidationEventHandler eventDelegate)
            {
                schemaSet.ValidationEventHandler += eventDelegate;
                return null;
            }
        }

        internal sealed class SchemaSetHandlerRemover : FSharpFunc<ValidationEventHandler, Unit>
        {
            public XmlSchemaSet schemaSet;

            internal SchemaSetHandlerRemover(XmlSchemaSet schemaSet)
            {
                this.schemaSet = schemaSet;
            }

            public override Unit Invoke(ValidationEventHandler eventDelegate)
            {
                // Removal matches on the delegate, so the exact instance passed to the adder must
                // be passed here.
                schemaSet.ValidationEventHandler -= eventDelegate;
                return null;
            }
        }

        internal sealed class ValidationCallbackAdapter
        {
            public FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>> callback;

            public ValidationCallbackAdapter(FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, ValidationEventArgs e)
            {
                FSharpFunc<object, ValidationEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        internal sealed class ValidationHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>>, ValidationEventHandler>
        {
            internal static readonly ValidationHandlerFactory Instance = new ValidationHandlerFactory();

            internal ValidationHandlerFactory()
            {
            }

            public override ValidationEventHandler Invoke(FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>> callback)
            {
                return new ValidationEventHandler(new ValidationCallbackAdapter(callback).Invoke);
            }
        }

        /// <summary>
        /// Attaches a handler to the reader settings given at construction. A reader created from
        /// those settings reports validation events to it, and ReaderSettingsHandlerRemover
        /// detaches it in bdm's finally block.
        /// </summary>
        internal sealed class ReaderSettingsHandlerAdder : FSharpFunc<ValidationEventHandler, Unit>
        {
            public XmlReaderSettings settings;

            internal ReaderSettingsHandlerAdder(XmlReaderSettings settings)
            {
                this.settings = settings;
            }

            public override Unit Invoke(ValidationEventHandler eventDelegate)
            {
                settings.ValidationEventHandler += eventDelegate;
                return null;
            }
        }

        internal sealed class ReaderSettingsHandlerRemover : FSharpFunc<ValidationEventHandler, Unit>
        {
            public XmlReaderSettings settings;

            internal ReaderSettingsHandlerRemover(XmlReaderSettings settings)
            {
                this.settings = settings;
            }

            public override Unit Invoke(ValidationEventHandler eventDelegate)
            {
                // Removal matches on the delegate, so bdm passes the same handler instance it
                // attached.
                settings.ValidationEventHandler -= eventDelegate;
                return null;
            }
        }

        internal sealed class ReaderCallbackAdapter
        {
            public FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>> callback;

            public ReaderCallbackAdapter(FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, ValidationEventArgs e)
            {
                FSharpFunc<object, ValidationEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        internal sealed class ReaderHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>>, ValidationEventHandler>
        {
            internal static readonly ReaderHandlerFactory Instance = new ReaderHandlerFactory();

            internal ReaderHandlerFactory()
            {
            }

            public override ValidationEventHandler Invoke(FSharpFunc<object, FSharpFunc<ValidationEventArgs, Unit>> callback)
            {
                return new ValidationEventHandler(new ReaderCallbackAdapter(callback).Invoke);
            }
        }

        /// <summary>
        /// Handler target used by bdm; it appends each document event to the shared list without a
        /// prefix.
        /// </summary>
        internal sealed class DescriptionErrorCollector
        {
            public List<string> errors;

            public DescriptionErrorCollector(List<string> errors)
            {
                this.errors = errors;
            }

            internal void Invoke(object sender, ValidationEventArgs e)
            {
                errors.Add(describeEvent(e));
            }
        }

        internal sealed class PrefixStringTransform : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PrefixStringTransform(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurriedPair : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurriedPair(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new PrefixStringTransform(next);
            }
        }

        internal sealed class StringCurriedTriple : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringCurriedTriple(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedPair(next);
            }
        }

        internal sealed class StringTransformLayer : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringTransformLayer(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurriedLayer : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurriedLayer(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringTransformLayer(next);
            }
        }

        internal sealed class StringCurriedTripleLayer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringCurriedTripleLayer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedLayer(next);
            }
        }

        /// <summary>
        /// Predicate for attributesNamed that compares local names only, so a prefixed attribute
        /// such as p:id matches the name "id".
        /// </summary>
        internal sealed class AttributeNameMatcher : FSharpFunc<XAttribute, bool>
        {
            public string name;

            internal AttributeNameMatcher(string name)
            {
                this.name = name;
            }

            public override bool Invoke(XAttribute attribute)
            {
                // Namespace declarations are excluded first, since xmlns:id="..." also has the
                // local name "id" and would otherwise be counted as a value.
                if (attribute.IsNamespaceDeclaration)
                {
                    return false;
                }

                else
                {
                    return string.Equals(attribute.Name.LocalName, name);
                }
            }
        }

        /// <summary>
        /// Element filter for bdn; the option chooses between matching by local name and matching
        /// everything.
        /// </summary>
        internal sealed class ElementNameMatcher : FSharpFunc<XElement, bool>
        {
            public FSharpOption<string> elementLocalNameOpt;

            internal ElementNameMatcher(FSharpOption<string> elementLocalNameOpt)
            {
                this.elementLocalNameOpt = elementLocalNameOpt;
            }

            public override bool Invoke(XElement element)
            {
                // Some compares local names ordinally and ignores the namespace; None accepts
                // every element.
                if (FSharpOption<string>.get_IsSome(elementLocalNameOpt))
                {
                    var opt = elementLocalNameOpt;
                    var ln = opt.Value;
                    return string.Equals(element.Name.LocalName, ln);
                }

                else
                {
                    return true;
                }
            }
        }

        internal sealed class StringTransformSix : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringTransformSix(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurriedFive : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurriedFive(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringTransformSix(next);
            }
        }

        internal sealed class StringCurriedFour : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringCurriedFour(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedFive(next);
            }
        }

        internal sealed class StringCurriedQuad : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal StringCurriedQuad(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedFour(next);
            }
        }

        internal sealed class StringCurriedSixLayer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            internal StringCurriedSixLayer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedQuad(next);
            }
        }

        internal sealed class StringCurriedFiveLayer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            internal StringCurriedFiveLayer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedSixLayer(next);
            }
        }

        /// <summary>
        /// Shared stateless instance that maps an attribute to its string value.
        /// </summary>
        internal sealed class AttributeValueSelector : FSharpFunc<XAttribute, string>
        {
            internal static readonly AttributeValueSelector Instance = new AttributeValueSelector();

            internal AttributeValueSelector()
            {
            }

            public override string Invoke(XAttribute attribute)
            {
                return attribute.Value;
            }
        }

        /// <summary>
        /// Binds one attribute name so it can be used as a per-element step in SeqModule.Collect,
        /// yielding that element's matching attributes through attributesNamed.
        /// </summary>
        internal sealed class AttributesByIdSelector : FSharpFunc<XElement, IEnumerable<XAttribute>>
        {
            public string idAttribute;

            internal AttributesByIdSelector(string idAttribute)
            {
                this.idAttribute = idAttribute;
            }

            public override IEnumerable<XAttribute> Invoke(XElement element)
            {
                return attributesNamed(idAttribute, element);
            }
        }

        internal sealed class StringTransformFive : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringTransformFive(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurriedFourLayer : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurriedFourLayer(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringTransformFive(next);
            }
        }

        internal sealed class StringCurriedThreeLayer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringCurriedThreeLayer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedFourLayer(next);
            }
        }

        internal sealed class StringCurriedTwoLayer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal StringCurriedTwoLayer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedThreeLayer(next);
            }
        }

        internal sealed class StringCurriedQuadLayer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            internal StringCurriedQuadLayer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
            {
                var next = Inner.Invoke(value);
                return new StringCurriedTwoLayer(next);
            }
        }

        /// <summary>
        /// Shared stateless instance mapping an element to its local name, which requireElements
        /// uses to build its set of names present.
        /// </summary>
        internal sealed class ElementLocalNameSelector : FSharpFunc<XElement, string>
        {
            internal static readonly ElementLocalNameSelector Instance = new ElementLocalNameSelector();

            internal ElementLocalNameSelector()
            {
            }

            public override string Invoke(XElement element)
            {
                return element.Name.LocalName;
            }
        }

        /// <summary>
        /// Keeps the names not in the given set, so ListModule.Filter leaves only the missing ones,
        /// in their original order.
        /// </summary>
        internal sealed class MissingNameFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> present;

            internal MissingNameFilter(FSharpSet<string> present)
            {
                this.present = present;
            }

            public override bool Invoke(string name)
            {
                return !present.Contains(name);
            }
        }

        /// <summary>
        /// Shared stateless instance that turns each missing name into the message reported by
        /// requireElements.
        /// </summary>
        internal sealed class MissingElementMessage : FSharpFunc<string, string>
        {
            internal static readonly MissingElementMessage Instance = new MissingElementMessage();

            internal MissingElementMessage()
            {
            }

            public override string Invoke(string name)
            {
                return "Missing required element: " + name;
            }
        }
    }
}
