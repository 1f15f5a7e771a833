/*
 * Builds the rows and pages of the drawing sheet directory and the row data for system bay
 * modules, all as F# function values. A directory entry is a string triple: SheetIndexRowMapper
 * and TripleToStringListB turn it into a three-cell row, and SheetDirectoryRowBuilder puts a "NN /
 * MM" sheet counter in front. SheetIndexPageBuilder draws one page of rows onto a new Canvas,
 * header first and then the table, and returns the collected items. InfrastructureRowMapper turns
 * a module into an eight-field row on the equipment layer, and the predicates split modules on
 * role "BASE" and channels on status "BOUND". The remaining classes feed curried format functions
 * one argument at a time, with each stage wrapping the partial result in the next stage until a
 * string comes out.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Ir;
namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        internal sealed partial class StringCombineStage1 : FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            /// <summary>
            /// Curried function that takes four strings and returns a string. Invoke reads it, so
            /// it must be set before the first call. No constructor in this class assigns it.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> InnerFunction;

            /// <summary>
            /// Applies only the first string and hands the three-string remainder to
            /// StringCombineStage3. The chain then runs Stage3 → Stage2 → StringTransformStage, and
            /// the fourth application produces the string.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
            {
                var next = this.InnerFunction.Invoke(arg10);
                return new ElectricalSchematicCadEmitter.StringCombineStage3(next);
            }

        }

        /// <summary>
        /// Last stage of each string chain. It holds a one-string function and returns its result
        /// directly, so it adds no behaviour of its own.
        /// </summary>
        [Serializable]
        internal sealed class StringTransformStage : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringTransformStage(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Final application. Whatever the inner function returns, null included, is passed
            /// back unchanged.
            /// </summary>
            public override string Invoke(string arg40)
            {
                return this.innerFunction.Invoke(arg40);
            }

        }

        /// <summary>
        /// Second-to-last string stage. It applies one string and wraps the one-string remainder in
        /// StringTransformStage.
        /// </summary>
        [Serializable]
        internal sealed class StringCombineStage2 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringCombineStage2(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Produces the remainder by partial application. The string result appears only when
            /// the returned stage is invoked with the last argument.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
            {
                var next = this.innerFunction.Invoke(arg30);
                return new ElectricalSchematicCadEmitter.StringTransformStage(next);
            }

        }

        /// <summary>
        /// Stage that takes three more strings. It is reached from both StringCombineStage1 and
        /// BackplaneFormatter, so it is shared by both the four-string chain and the
        /// int-then-three-strings chain.
        /// </summary>
        [Serializable]
        internal sealed class StringCombineStage3 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringCombineStage3(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Applies one string and passes the two-string remainder on to StringCombineStage2.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
            {
                var next = this.innerFunction.Invoke(arg20);
                return new ElectricalSchematicCadEmitter.StringCombineStage2(next);
            }

        }

        /// <summary>
        /// Entry stage of a curried int → string → string → string → string function. It applies
        /// the int and then reuses the string stages, so the full path is this class → Stage3 →
        /// Stage2 → StringTransformStage.
        /// </summary>
        [Serializable]
        internal sealed class BackplaneFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal BackplaneFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Only the int is consumed here. The three strings are applied by the stages it
            /// returns, in that order.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(int arg10)
            {
                var next = this.innerFunction.Invoke(arg10);
                return new ElectricalSchematicCadEmitter.StringCombineStage3(next);
            }

        }

        /// <summary>
        /// Turns a directory triple into a row of exactly three cells, in triple order: Item1,
        /// Item2, Item3.
        /// </summary>
        [Serializable]
        internal sealed class SheetIndexRowMapper : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string, string>, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal SheetIndexRowMapper()
            {
            }

            /// <summary>
            /// Example: ("A", "B", "C") gives the list ["A"; "B"; "C"]. A null item becomes a null
            /// cell, because nothing here checks it.
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(Tuple<string, string, string> tupledArg)
            {
                var first = tupledArg.Item1;
                var second = tupledArg.Item2;
                var third = tupledArg.Item3;
                // F# lists are built by consing onto the front, so the third item is wrapped first
                // and the first item ends up at the head.
                return Microsoft.FSharp.Collections.FSharpList<string>.Cons(first, Microsoft.FSharp.Collections.FSharpList<string>.Cons(second, Microsoft.FSharp.Collections.FSharpList<string>.Cons(third, Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }

            /// <summary>
            /// The function holds no state, so a single shared instance serves every call.
            /// </summary>
            internal static readonly ElectricalSchematicCadEmitter.SheetIndexRowMapper Instance = new ElectricalSchematicCadEmitter.SheetIndexRowMapper();
        }

        /// <summary>
        /// Same mapping as SheetIndexRowMapper: a triple becomes the three-cell list Item1, Item2,
        /// Item3. It is a separate type with its own shared instance.
        /// </summary>
        [Serializable]
        internal sealed class TripleToStringListB : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string, string>, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal TripleToStringListB()
            {
            }

            /// <summary>
            /// Example: ("X", "Y", "Z") gives ["X"; "Y"; "Z"], and the order of the items is kept.
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(Tuple<string, string, string> tupledArg)
            {
                var first = tupledArg.Item1;
                var second = tupledArg.Item2;
                var third = tupledArg.Item3;
                return Microsoft.FSharp.Collections.FSharpList<string>.Cons(first, Microsoft.FSharp.Collections.FSharpList<string>.Cons(second, Microsoft.FSharp.Collections.FSharpList<string>.Cons(third, Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }

            internal static readonly ElectricalSchematicCadEmitter.TripleToStringListB Instance = new ElectricalSchematicCadEmitter.TripleToStringListB();
        }

        /// <summary>
        /// Last stage of the two-int format chain. It forwards the second int to the inner function
        /// and returns the formatted string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(int arg20)
            {
                return this.innerFunction.Invoke(arg20);
            }

        }

        /// <summary>
        /// First stage of a curried two-int → string format. It applies the first int and wraps the
        /// one-int remainder in IntToStringWrapper.
        /// </summary>
        [Serializable]
        internal sealed class IntPairToStringCurry : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntPairToStringCurry(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// When InvokeFast is handed an instance of this class with two ints, the call comes
            /// down to Invoke(first).Invoke(second). The result is the same string the format would
            /// give for both ints at once.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
            {
                var next = this.innerFunction.Invoke(arg10);
                return new ElectricalSchematicCadEmitter.IntToStringWrapper(next);
            }

        }

        /// <summary>
        /// Row builder that also receives each entry's zero-based position. It prepends a sheet
        /// counter to the entry's three cells, giving four cells per row.
        /// </summary>
        [Serializable]
        internal sealed class SheetDirectoryRowBuilder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Tuple<string, string, string>, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            /// <summary>
            /// Full directory list. Only its Length is read, and that length is used as the total
            /// in every counter, so it must be the same list whose entries are being numbered.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> sheetDirectory;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SheetDirectoryRowBuilder(Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> sheetDirectory)
            {
                this.sheetDirectory = sheetDirectory;
            }

            /// <summary>
            /// Example: idx 4 in a 12-entry directory with ("E-05", "MOTORS", "REV A") gives ["05 /
            /// 12"; "E-05"; "MOTORS"; "REV A"].
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(int idx, Tuple<string, string, string> tupledArg)
            {
                var first = tupledArg.Item1;
                var second = tupledArg.Item2;
                var third = tupledArg.Item3;
                // %02d pads to at least two digits with leading zeros, so 7 prints as "07". Values
                // of 100 or more print in full, for example "100".
                var numberFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, int>>("%02d / %02d"));
                // idx + 1 turns the zero-based position into a one-based sheet number. Length is
                // walked on each call, so the cost grows with the size of the directory.
                return Microsoft.FSharp.Collections.FSharpList<string>.Cons(FSharpFunc<int, int>.InvokeFast(new ElectricalSchematicCadEmitter.IntPairToStringCurry(numberFormat), idx + 1, this.sheetDirectory.Length), Microsoft.FSharp.Collections.FSharpList<string>.Cons(first, Microsoft.FSharp.Collections.FSharpList<string>.Cons(second, Microsoft.FSharp.Collections.FSharpList<string>.Cons(third, Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
            }

        }

        /// <summary>
        /// Last int stage of the four-int and five-int chains. It forwards one int and returns the
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringForwarder : Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringForwarder(Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(int arg50)
            {
                return this.innerFunction.Invoke(arg50);
            }

        }

        /// <summary>
        /// Applies one int and wraps the remaining one-int function in IntToStringForwarder. It is
        /// the fourth of five stages in the page title chain.
        /// </summary>
        [Serializable]
        internal sealed class IntPairToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntPairToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Partial application only. The string is produced when the returned forwarder gets
            /// the final int.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg40)
            {
                var next = this.innerFunction.Invoke(arg40);
                return new ElectricalSchematicCadEmitter.IntToStringForwarder(next);
            }

        }

        /// <summary>
        /// Third stage of the five-int chain. It applies one int and leaves two ints for
        /// IntPairToStringWrapper.
        /// </summary>
        [Serializable]
        internal sealed class IntTripleToStringCurry : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntTripleToStringCurry(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg30)
            {
                var next = this.innerFunction.Invoke(arg30);
                return new ElectricalSchematicCadEmitter.IntPairToStringWrapper(next);
            }

        }

        /// <summary>
        /// Second stage of the five-int chain. It applies one int and passes the three-int
        /// remainder on to IntTripleToStringCurry.
        /// </summary>
        [Serializable]
        internal sealed class IntQuadToStringCurry : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntQuadToStringCurry(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int arg20)
            {
                var next = this.innerFunction.Invoke(arg20);
                return new ElectricalSchematicCadEmitter.IntTripleToStringCurry(next);
            }

        }

        /// <summary>
        /// Entry stage for the five-int page title format. Each Invoke peels off one int, in the
        /// order Quint → Quad → Triple → Pair → Forwarder.
        /// </summary>
        [Serializable]
        internal sealed class IntQuintToStringCurry : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntQuintToStringCurry(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(int arg10)
            {
                var next = this.innerFunction.Invoke(arg10);
                return new ElectricalSchematicCadEmitter.IntQuadToStringCurry(next);
            }

        }

        /// <summary>
        /// Draws one page of the sheet directory. Invoke receives the zero-based page index and
        /// that page's rows, and returns the primitives drawn for the page.
        /// </summary>
        [Serializable]
        internal sealed class SheetIndexPageBuilder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>>, Microsoft.FSharp.Collections.FSharpList<SchematicPrimitive>>
        {
            /// <summary>
            /// Passed to sheetHeader. The header is drawn from this plan on every page.
            /// </summary>
            public ElectricalPlan plan;
            public Microsoft.FSharp.Collections.FSharpList<Tuple<string, double>> columns;
            public Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>> rows;
            public Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>>> pages;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SheetIndexPageBuilder(ElectricalPlan plan, Microsoft.FSharp.Collections.FSharpList<Tuple<string, double>> columns, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>> rows, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>>> pages)
            {
                this.plan = plan;
                this.columns = columns;
                this.rows = rows;
                this.pages = pages;
            }

            /// <summary>
            /// The header is drawn before the table on the same canvas, so the header items come
            /// first in the returned list.
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<SchematicPrimitive> Invoke(int pageIndex, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<string>> page)
            {
                // A new canvas is made for each page, so primitives never carry over from one page
                // to another.
                ElectricalSchematicCadEmitter.Canvas canvas = new ElectricalSchematicCadEmitter.Canvas();
                // headerCanvas and canvas refer to the same object, so the header and the table
                // both add to one items collection.
                ElectricalSchematicCadEmitter.Canvas headerCanvas = canvas;
                ElectricalPlan headerPlan = this.plan;
                // The title takes five ints in order: page number, page count, first sheet, last
                // sheet and total rows.
                var titleFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, int, int, int, int>>("1E. COMPLETE DRAWING SHEET DIRECTORY - PAGE %d/%d (SHEETS %d..%d OF %d)"));
                // Sheet numbers assume that every earlier page held 28 rows. Example: pageIndex 1
                // with 28 rows, 3 pages and 60 rows gives "PAGE 2/3 (SHEETS 29..56 OF 60)". An
                // empty page gives a last sheet one below its first.
                ElectricalSchematicCadEmitter.sheetHeader(headerCanvas, headerPlan, FSharpFunc<int, int>.InvokeFast(new ElectricalSchematicCadEmitter.IntQuintToStringCurry(titleFormat), pageIndex + 1, this.pages.Length, (pageIndex * 28) + 1, (pageIndex * 28) + page.Length, this.rows.Length));
                // The table is drawn from the shared column list with fixed literal layout
                // arguments. Only the page's own rows go in.
                ElectricalSchematicCadEmitter.drawTableWithHeights(canvas, 36d, 548d, this.columns, page, 13.5d, 3.5d, 2.5d);
                // The canvas items are copied into an F# list and returned.
                return Microsoft.FSharp.Collections.SeqModule.ToList(canvas.items);
            }

        }

        /// <summary>
        /// True only for modules whose role is exactly "BASE". The comparison is ordinal and
        /// case-sensitive, so "base" does not match.
        /// </summary>
        [Serializable]
        internal sealed class InfrastructurePredicates : FSharpFunc<InfrastructureModule, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal InfrastructurePredicates()
            {
            }

            public override bool Invoke(InfrastructureModule i)
            {
                // A null role returns false.
                return string.Equals(i.roleValue, "BASE");
            }

            internal static readonly ElectricalSchematicCadEmitter.InfrastructurePredicates Instance = new ElectricalSchematicCadEmitter.InfrastructurePredicates();
        }

        /// <summary>
        /// Last stage of the int-then-string format. It forwards the string and returns the
        /// formatted result.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarder : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringForwarder(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(string arg20)
            {
                return this.innerFunction.Invoke(arg20);
            }

        }

        /// <summary>
        /// First stage of the int → string → string format used for module references. It applies
        /// the int and wraps the remainder in StringForwarder.
        /// </summary>
        [Serializable]
        internal sealed class IntStringCurry2 : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntStringCurry2(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// The string argument is applied later, when the returned StringForwarder is invoked.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg10)
            {
                var next = this.innerFunction.Invoke(arg10);
                return new ElectricalSchematicCadEmitter.StringForwarder(next);
            }

        }

        /// <summary>
        /// Maps an infrastructure module to an eight-field row for one rack. The rack number comes
        /// from the allocation held at construction.
        /// </summary>
        [Serializable]
        internal sealed class InfrastructureRowMapper : Microsoft.FSharp.Core.FSharpFunc<InfrastructureModule, Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>>
        {
            /// <summary>
            /// Only rackNumber is read. It goes into the reference of every row built by this
            /// instance.
            /// </summary>
            public RackAllocation allocation;
            [System.Diagnostics.DebuggerNonUserCode]
            internal InfrastructureRowMapper(RackAllocation allocation)
            {
                this.allocation = allocation;
            }

            /// <summary>
            /// Example: rack 2 and role "PSU" give ("SYS PSU", "=CTRL+R2-PSU", part, manufacturer,
            /// "SYSTEM BAY", "IN: CP1 24V /1.A2", an empty flag array, the equipment layer).
            /// </summary>
            public override Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>> Invoke(InfrastructureModule i)
            {
                string reference;
                var referenceFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, string>>("=CTRL+R%d-%s"));
                // The rack number comes first and the role second, so the reference takes the form
                // =CTRL+R<rack>-<role>.
                reference = FSharpFunc<int, string>.InvokeFast(new ElectricalSchematicCadEmitter.IntStringCurry2(referenceFormat), this.allocation.rackNumber, i.roleValue);
                string connection;
                string role = i.roleValue;
                string description;
                // The connection text is chosen by exact, case-sensitive role match. Only "PSU"
                // and "NET" have their own text.
                if (string.Equals(role, "PSU"))
                {
                    description = "IN: CP1 24V /1.A2";
                }
                else if (string.Equals(role, "NET"))
                {
                    description = "PORT: ETHERNET/BUS";
                }
                else
                {
                    // Any other role gets this text, including "BASE", a role in different case,
                    // and null.
                    description = "SYSTEM BAY MASTER";
                }
                connection = description;
                // A .NET Tuple holds at most seven items directly and the eighth slot must itself
                // be a Tuple, so the layer is wrapped in a one-item Tuple. The flag array is
                // always empty here.
                return new Tuple<string, string, string, string, string, string, bool[], Tuple<SchematicLayer>>(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("SYS %s")).Invoke(i.roleValue), reference, i.partNumberValue, i.manufacturerValue, "SYSTEM BAY", connection, new bool[0], new Tuple<SchematicLayer>(SchematicLayer.LEquipment));
            }

        }

        /// <summary>
        /// The complement of InfrastructurePredicates: true for any role other than exactly "BASE",
        /// null included. With both predicates, each module falls on exactly one side.
        /// </summary>
        [Serializable]
        internal sealed class InfrastructureSelector : FSharpFunc<InfrastructureModule, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal InfrastructureSelector()
            {
            }

            public override bool Invoke(InfrastructureModule i)
            {
                // Ordinal comparison, so "base" or "Base" counts as non-BASE and passes.
                return !string.Equals(i.roleValue, "BASE");
            }

            internal static readonly ElectricalSchematicCadEmitter.InfrastructureSelector Instance = new ElectricalSchematicCadEmitter.InfrastructureSelector();
        }

        /// <summary>
        /// True only for channels whose status is exactly "BOUND". Other spellings, other cases and
        /// null all return false.
        /// </summary>
        [Serializable]
        internal sealed class IsBoundChannel : FSharpFunc<ChannelPosition, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal IsBoundChannel()
            {
            }

            public override bool Invoke(ChannelPosition ch)
            {
                return string.Equals(ch.statusValue, "BOUND");
            }

            internal static readonly ElectricalSchematicCadEmitter.IsBoundChannel Instance = new ElectricalSchematicCadEmitter.IsBoundChannel();
        }

        /// <summary>
        /// Returns its input unchanged. Used as a predicate, it is true only for true values.
        /// </summary>
        [Serializable]
        internal sealed class IdentityBool : FSharpFunc<bool, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal IdentityBool()
            {
            }

            public override bool Invoke(bool x)
            {
                return x;
            }

            internal static readonly ElectricalSchematicCadEmitter.IdentityBool Instance = new ElectricalSchematicCadEmitter.IdentityBool();
        }

        /// <summary>
        /// Last stage of an int-consuming chain. It forwards the int to the inner function and
        /// returns that function's string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntStringForwarder : Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntStringForwarder(Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(int arg20)
            {
                return this.innerFunction.Invoke(arg20);
            }

        }
    }
}
