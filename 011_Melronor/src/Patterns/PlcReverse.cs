/*
 * Reads an Omron CX project file from disk and turns it into an LsplcParseResult, exposing the
 * work through the IPlcAdapter interface. ParseAsync returns a deferred F# async. When that async
 * runs, ParseFileAsyncFunc starts a thread-pool task whose ParseFileWorker calls parseFile.
 * parseFile checks that the file exists, checks its size and reads the bytes. ParseRawBytes then
 * decompresses non-.cxt input, decodes it to lines and parses the joined text. Each stage returns
 * failure as an Error string instead of throwing, and the first Error ends the chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Melronor.Aas;
using Melronor.PlcReverse.Ingestion;
using Microsoft.Data.Sqlite;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using OpenMcdf;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Patterns
{
	internal static class PlcServices
	{
		/// <summary>
		/// Built with OrdinalIgnoreCase, so a lookup matches any casing; for example
		/// "functionblock" and "FUNCTIONBLOCK" both match "FunctionBlock".
		/// </summary>
		internal static readonly global::System.Collections.Generic.HashSet<string> KnownPouKinds = new global::System.Collections.Generic.HashSet<string>(new string[] { "PouDefinition", "Pou", "POUDef", "Program", "FunctionBlock", "Function", "PouInstance", "Section", "TaskProgram" }, global::System.StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// One instance is created when PlcServices is first initialized and is shared by every
		/// reader of this field.
		/// </summary>
		internal static readonly global::Melronor.PlcReverse.Ingestion.IPlcAdapter Adapter = new global::Melronor.PlcReverse.Ingestion.OmronSysmacAdapter.OmronSysmacPlcAdapter();

		internal static int SequenceNumber;
	}
}

namespace Melronor.PlcReverse.Ingestion
{
	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
	public static class OmronAdapter
	{
		/// <summary>
		/// An F# function from unit to an async result that captures the path, so the body run
		/// later by Delay knows which file to parse.
		/// </summary>
		[global::System.Serializable]
		internal sealed class ParseFileAsyncFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>>>
		{
			public string path;

			[global::System.Diagnostics.DebuggerNonUserCode]
			internal ParseFileAsyncFunc(string path)
			{
				this.path = path;
			}

			[global::System.Diagnostics.DebuggerHidden]
			public override global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>> Invoke(global::Microsoft.FSharp.Core.Unit unit)
			{
				// Task.Run moves parseFile's blocking file read and decoding onto the thread pool,
				// and AwaitTask turns that task back into an F# async. Each invocation starts a
				// new task.
				return global::Microsoft.FSharp.Control.FSharpAsync.AwaitTask<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>>(global::System.Threading.Tasks.Task.Run<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>>(new global::System.Func<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>>(new global::Melronor.PlcReverse.Ingestion.OmronAdapter.ParseFileWorker(this.path).Invoke)));
			}
		}

		/// <summary>
		/// The IPlcAdapter for .cxp and .cxt files; it holds no state of its own, and all parsing
		/// is done by parseFile.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.CompilerServices.SpecialName]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
		internal sealed class OmronPlcAdapter : global::Melronor.PlcReverse.Ingestion.IPlcAdapter
		{
			string global::Melronor.PlcReverse.Ingestion.IPlcAdapter.Vendor
			{
				get
				{
					return "Omron";
				}
			}

			/// <summary>
			/// A new array is built on each read, so a caller that changes the returned array does
			/// not affect later reads.
			/// </summary>
			string[] global::Melronor.PlcReverse.Ingestion.IPlcAdapter.SupportedExtensions
			{
				get
				{
					return new string[] { ".cxp", ".cxt" };
				}
			}

			[global::System.Diagnostics.DebuggerHidden]
			global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>> global::Melronor.PlcReverse.Ingestion.IPlcAdapter.ParseAsync(string path)
			{
				// Delay means nothing is read until the returned async is started. Each start
				// invokes ParseFileAsyncFunc again, so running the same async twice parses the
				// file twice.
				return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>>(new global::Melronor.PlcReverse.Ingestion.OmronAdapter.ParseFileAsyncFunc(path));
			}
		}

		/// <summary>
		/// Holds the path so parseFile can be passed to Task.Run as a parameterless Func.
		/// </summary>
		[global::System.Serializable]
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		internal sealed class ParseFileWorker
		{
			public string path;

			public ParseFileWorker(string path)
			{
				this.path = path;
			}

			internal global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string> Invoke()
			{
				return global::Melronor.PlcReverse.Ingestion.OmronAdapter.parseFile(this.path);
			}
		}

		/// <summary>
		/// Returns the single instance held by AdapterProvider, so every read yields the same
		/// object. Reading it also triggers OmronAdapter's static constructor, which sets
		/// AdapterProvider.StageCode.
		/// </summary>
		[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
		public static global::Melronor.PlcReverse.Ingestion.IPlcAdapter adapter {
			get {
				return global::Patterns.AdapterProvider.Adapter;
			}
		}

		/// <summary>
		/// 200 MB (200 × 1024 × 1024 bytes), the same value parseFile compares the file length
		/// against.
		/// </summary>
		internal const int MaxCxpBytes = 209715200;

		/// <summary>
		/// Requires raw to be Ok, because ResultValue is read without checking Tag; parseFile only
		/// calls this after checking Tag == 0. The remaining stages run in order, and each turns
		/// its failure into an Error that skips the later stages.
		/// </summary>
		internal static global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string> ParseRawBytes(string path, global::Microsoft.FSharp.Core.FSharpResult<byte[], string> raw, Unit unitVar)
		{
			byte[] ok = raw.ResultValue;
			global::Microsoft.FSharp.Core.FSharpResult<byte[], string> choice4;
			// .cxt files are treated as already uncompressed, and the extension test ignores case.
			// Every other extension, including .cxp, goes through tryExplode.
			if (global::System.IO.Path.GetExtension(path).Equals(".cxt", global::System.StringComparison.OrdinalIgnoreCase))
			{
				choice4 = global::Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewOk(ok);
			}
			else
			{
				// The size in megabytes is only used in the error text, formatted with two
				// decimals; for example, 5,242,880 bytes gives 5.00.
				global::System.Double num = ok.Length / 1048576.0;
				global::Microsoft.FSharp.Core.FSharpResult<byte[], string> fSharpResult = OmronTtcompDecoder.tryExplode(ok);
				// Tag 0 is the Ok case of an F# Result. The same test is used at each later stage.
				if (fSharpResult.Tag == 0)
				{
					choice4 = global::Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewOk(fSharpResult.ResultValue);
				}
				else
				{
					string errorValue = fSharpResult.ErrorValue;
					choice4 = 
						global::Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewError(
							global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(
								new global::Microsoft.FSharp.Core.PrintfFormat<
									string,
									Unit,
									string,
									string,
									global::System.Tuple<
										string,
										global::System.Double
									>
								>(
									"%P() (파일 크기: %P(F2) MB)",
									new object[] { errorValue, num },
									null)));
				}
			}
			if (choice4.Tag != 0)
			{
				return global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewError(choice4.ErrorValue);
			}
			byte[] resultValue = choice4.ResultValue;
			global::Microsoft.FSharp.Core.FSharpResult<string[], string> fSharpResult3;
			// Any exception thrown by decodeCxt becomes an Error tagged with the full path, so the
			// caller receives a Result instead of an exception.
			try
			{
				fSharpResult3 = global::Microsoft.FSharp.Core.FSharpResult<string[], string>.NewOk(OmronTtcompDecoder.decodeCxt(resultValue));
			}
			catch (global::System.Exception ex)
			{
				global::System.Exception ex2 = ex;
				// If the thrown object is a RuntimeWrappedException, its wrapped object is used as
				// the exception, so the message comes from what was actually thrown.
				if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException)
				{
					ex2 = (ex as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException as global::System.Exception;
				}
				global::System.Exception ex3 = ex2;
				fSharpResult3 = global::Microsoft.FSharp.Core.FSharpResult<string[], string>.NewError(
					"CXT 디코딩 실패 [" + path + "]: " + ex3.Message);
			}
			global::Microsoft.FSharp.Core.FSharpResult<string[], string> fSharpResult4 = fSharpResult3;
			if (fSharpResult4.Tag != 0)
			{
				return global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewError(fSharpResult4.ErrorValue);
			}
			string[] resultValue2 = fSharpResult4.ResultValue;
			global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string> fSharpResult7;
			try
			{
				// Only the file name, without its directory, is passed to the parser. The decoded
				// lines are rejoined with "\n" into one text before parsing.
				string fileName = global::System.IO.Path.GetFileName(path);
				global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string> fSharpResult6 =
					global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewOk(
						OmronCxtParser.parseText(
							global::Microsoft.FSharp.Core.StringModule.Concat(
								"\n",
								resultValue2),
							fileName));
				fSharpResult7 = fSharpResult6;
			}
			catch (global::System.Exception ex4)
			{
				global::System.Exception ex5 = ex4;
				if (ex4 is global::System.Runtime.CompilerServices.RuntimeWrappedException)
				{
					ex5 = (ex4 as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException as global::System.Exception;
				}
				global::System.Exception ex6 = ex5;
				fSharpResult7 = global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewError(
					"CXT 파싱 실패 [" + path + "]: " + ex6.Message);
			}
			return fSharpResult7;
		}

		/// <summary>
		/// The public entry point, also called synchronously by ParseFileWorker. A missing file, an
		/// oversized file and a read failure each produce an Error carrying the path or size;
		/// otherwise the bytes go to ParseRawBytes.
		/// </summary>
		public static global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string> parseFile(string path)
		{
			if (!global::System.IO.File.Exists(path))
			{
				return global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewError("파일이 없습니다: " + path);
			}
			long num = new global::System.IO.FileInfo(path).Length;
			// The limit is strictly greater-than, so a file of exactly 209,715,200 bytes passes.
			// The reported size uses integer division; for example, 300,000,000 bytes is shown as
			// 286 MB.
			if (num > 209715200L)
			{
				return global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewError(
					global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string>(
						new global::Microsoft.FSharp.Core.PrintfFormat<
							string,
							Unit,
							string,
							string,
							long
						>(
							"Omron CXP/CXT 파일이 너무 큽니다 (%P() MB > 200 MB)",
							new object[] { num / 1024L / 1024L },
							null)));
			}
			global::Microsoft.FSharp.Core.FSharpResult<byte[], string> fSharpResult;
			try
			{
				// The whole file is loaded into memory, which the size check above limits to 200
				// MB. A file removed or locked after the Exists check fails here, and that failure
				// is caught.
				fSharpResult = global::Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewOk(global::System.IO.File.ReadAllBytes(path));
			}
			catch (global::System.Exception ex)
			{
				global::System.Exception ex2 = ex;
				if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException)
				{
					ex2 = (ex as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException as global::System.Exception;
				}
				global::System.Exception ex3 = ex2;
				fSharpResult = global::Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewError("파일 읽기 실패 [" + path + "]: " + ex3.Message);
			}
			global::Microsoft.FSharp.Core.FSharpResult<byte[], string> fSharpResult2 = fSharpResult;
			// A read failure returns its own Error, and the decoding stages are skipped.
			if (fSharpResult2.Tag == 0)
			{
				return ParseRawBytes(path, fSharpResult2, null);
			}
			return global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>.NewError(fSharpResult2.ErrorValue);
		}

		/// <summary>
		/// Mirrors the two error stages of ParseRawBytes without touching a file. With true, the
		/// decode stage throws, the message is rethrown with the decode prefix, and the outer catch
		/// returns it. With false, decoding yields "decoded text", the parse stage throws "mock
		/// parse error", and its catch returns that message with the parse prefix.
		/// </summary>
		public static string decodeStageErrorTest(bool throwInDecode)
		{
			string text;
			try
			{
				string text2;
				try
				{
					if (throwInDecode)
					{
						throw new global::System.Exception("mock decode error");
					}
					text2 = "decoded text";
				}
				catch (global::System.Exception ex)
				{
					global::System.Exception ex2 = ex;
					if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException)
					{
						ex2 = (ex as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException as global::System.Exception;
					}
					global::System.Exception ex3 = ex2;
					string text3 = "CXT 디코딩 실패: " + ex3.Message;
					throw new global::System.Exception(text3);
				}
				string text4 = text2;
				try
				{
					if (!throwInDecode)
					{
						throw new global::System.Exception("mock parse error");
					}
					LsplcParseResult lsplcParseResult = new LsplcParseResult("", "", global::Microsoft.FSharp.Collections.FSharpList<ProgramUnitDef>.Empty, global::Microsoft.FSharp.Collections.FSharpList<NormalizedTag>.Empty, global::Microsoft.FSharp.Collections.FSharpList<FujiRung>.Empty, new global::System.Collections.Generic.Dictionary<string, string>(), global::Microsoft.FSharp.Collections.FSharpList<string>.Empty, 0, new global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpMap<int, global::System.Tuple<string, string>>>(0));
					text4 = "ok";
				}
				catch (global::System.Exception ex4)
				{
					global::System.Exception ex5 = ex4;
					if (ex4 is global::System.Runtime.CompilerServices.RuntimeWrappedException)
					{
						ex5 = (ex4 as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException as global::System.Exception;
					}
					global::System.Exception ex6 = ex5;
					text4 = "CXT 파싱 실패: " + ex6.Message;
				}
				text = text4;
			}
			catch (global::System.Exception ex7)
			{
				global::System.Exception ex8 = ex7;
				if (ex7 is global::System.Runtime.CompilerServices.RuntimeWrappedException)
				{
					ex8 = (ex7 as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException as global::System.Exception;
				}
				global::System.Exception ex9 = ex8;
				text = ex9.Message;
			}
			return text;
		}

		/// <summary>
		/// Assigning StageCode initializes AdapterProvider, which creates its shared
		/// OmronPlcAdapter before any member of OmronAdapter is used.
		/// </summary>
		static OmronAdapter()
		{
			global::Patterns.AdapterProvider.StageCode = 0;
		}
	}
}

namespace Patterns
{
	internal static class AdapterProvider
	{
		/// <summary>
		/// The shared instance returned by OmronAdapter.adapter. It is created once, when
		/// AdapterProvider is first initialized.
		/// </summary>
		internal static readonly global::Melronor.PlcReverse.Ingestion.IPlcAdapter Adapter = new global::Melronor.PlcReverse.Ingestion.OmronAdapter.OmronPlcAdapter();

		/// <summary>
		/// Set to 0 by OmronAdapter's static constructor.
		/// </summary>
		internal static int StageCode;
	}
}
