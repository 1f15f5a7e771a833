/*
 * Reads fields from studio demo JSON payloads, applies them to a session's machine, and builds
 * JSON replies for Call commands and journal event paging. Every payload read goes through
 * GetPayloadText, and the integer readers add a digits-only, nonnegative check on top of it.
 * HandleCallCommand first checks the request against the machine's current frame, then parses the
 * command and queues it. HandleEventsRequest reads events after a cursor and reports where the
 * next page starts. Rejections are thrown as InvalidOperationException with a code prefix. The
 * nested classes are F# function objects used as predicates, loaders and formatters; the stateless
 * ones share one static Instance.
 */
namespace Serialization;


internal static class CommandHelpers {
	/// <summary>
	/// Walks the F# list one node at a time and returns true as soon as a head equals file, or
	/// false once the list runs out; an empty list returns false at once.
	/// </summary>
	internal static bool ContainsFileInList<T>(string file, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
		while (true) {
			// An F# empty list has a null TailOrNull, so this test means the current node still
			// holds a head.
			if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(xs1.TailOrNull, null))
			{
				Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
				Microsoft.FSharp.Collections.FSharpList<string> ylist = list.TailOrNull;
				string x = list.HeadOrDefault;
				// string.Equals is ordinal and case-sensitive, and two nulls compare equal, so a
				// null file matches a null entry.
				if (string.Equals(file, x))
				{
					return true;
				}
				else
				{
					string nextFile = file;
					T nextE = e;
					Microsoft.FSharp.Collections.FSharpList<string> rest = ylist;
					e = nextE;
					xs1 = rest;
					file = nextFile;
				}
			}
			else
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same node walk and ordinal match as ContainsFileInList: true on the first equal
	/// entry, false when the list ends.
	/// </summary>
	internal static bool ContainsFileInPaths<T>(string file, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
		while (true) {
			if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(xs1.TailOrNull, null))
			{
				Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
				Microsoft.FSharp.Collections.FSharpList<string> ylist = list.TailOrNull;
				string x = list.HeadOrDefault;
				if (string.Equals(file, x))
				{
					return true;
				}
				else
				{
					string nextFile = file;
					T nextE = e;
					Microsoft.FSharp.Collections.FSharpList<string> rest = ylist;
					e = nextE;
					xs1 = rest;
					file = nextFile;
				}
			}
			else
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Every field read in this class goes through this call, so GetRequiredString decides what
	/// happens when a key is missing or not text.
	/// </summary>
	internal static string GetPayloadText(System.Text.Json.Nodes.JsonObject payload, string key) {
		return Melronor.Host.StudioDemoProtocol.GetRequiredString(payload, key);
	}

	/// <summary>
	/// NumberStyles.None accepts only plain decimal digits: "42" gives 42, but " 42", "+5", "-1",
	/// "1,000" and values above Int64.MaxValue all fail and throw with the key named in the
	/// message.
	/// </summary>
	internal static long GetPayloadInt64(System.Text.Json.Nodes.JsonObject payload, string key) {
		long value = default(long);
		if (System.Int64.TryParse(CommandHelpers.GetPayloadText(payload, key), System.Globalization.NumberStyles.None, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, out value) && value >= 0L)
		{
			return value;
		}
		else
		{
			string message = key + " requires a nonnegative int64 decimal string.";
			throw new System.InvalidOperationException("STUDIO_DEMO_REQUEST_INVALID" + ": " + message);
		}
	}

	/// <summary>
	/// Returns None, represented as null, when the key is absent or holds JSON null; any other
	/// value must pass GetPayloadInt64 or the call throws instead of returning None.
	/// </summary>
	internal static Microsoft.FSharp.Core.FSharpOption<long> GetOptionalPayloadInt64(System.Text.Json.Nodes.JsonObject payload, string key) {
		if (payload.ContainsKey(key) && !(((System.Text.Json.Nodes.JsonNode)payload)[key] == null))
		{
			return Microsoft.FSharp.Core.FSharpOption<long>.Some(CommandHelpers.GetPayloadInt64(payload, key));
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns {status:"OK", receipt:...} once the command is queued; every rejection is thrown
	/// rather than returned as a status.
	/// </summary>
	internal static System.Text.Json.Nodes.JsonObject HandleCallCommand(System.Text.Json.Nodes.JsonObject payload, Melronor.Host.StudioDemoSession session, Microsoft.FSharp.Core.Unit unitVar) {
		Melronor.Runtime.SilsFrame frame = session.machine.ReadState();
		// attemptId, manifestSha256 and documentKey must each equal the frame read just above,
		// using ordinal comparison, so a request built against an earlier attempt or document is
		// refused before its kind or other fields are looked at.
		if (!((CommandHelpers.GetPayloadText(payload, "attemptId") == frame.AttemptId && CommandHelpers.GetPayloadText(payload, "manifestSha256") == frame.ManifestSha256) && CommandHelpers.GetPayloadText(payload, "documentKey") == frame.DocumentKey))
		{
			string message = "SILS_ECOMMAND_GENERATION" + ": " + "Exact attempt, manifest and document are required.";
			throw new System.InvalidOperationException(message);
		}
		// The kind is resolved before the other command fields are read, so an unsupported kind
		// such as "RETRY" raises SILS_ECAPABILITY even if id or deviceEpoch is also bad.
		Melronor.Runtime.SilsCallLifecycle.CommandKind kind = ((System.Func<string, Melronor.Runtime.SilsCallLifecycle.CommandKind>)((str) => {
			if (str == "ACK_RESULT") {
				return Melronor.Runtime.SilsCallLifecycle.CommandKind.AckResult;
			}
			else {
				if (str == "CANCEL_CALL") {
					return Melronor.Runtime.SilsCallLifecycle.CommandKind.CancelCall;
				}
				else {
					string error = "SILS_ECAPABILITY" + ": " + "Unsupported Call command.";
					throw new System.InvalidOperationException(error);
				}
			}
		}))(CommandHelpers.GetPayloadText(payload, "kind"));
		// Arguments are evaluated left to right, so the first missing or invalid field among id,
		// runId, callExecId, deviceEpoch, targetExecId and resultSequence is the one reported.
		Melronor.Runtime.SilsCallLifecycle.Command command = new Melronor.Runtime.SilsCallLifecycle.Command(CommandHelpers.GetPayloadText(payload, "id"), CommandHelpers.GetPayloadText(payload, "runId"), CommandHelpers.GetPayloadText(payload, "callExecId"), CommandHelpers.GetPayloadInt64(payload, "deviceEpoch"), ((System.Func<Microsoft.FSharp.Core.FSharpOption<long>, Microsoft.FSharp.Core.FSharpOption<int>>)((value) => {
			if (value != null)
			{
				long target = value.Value;
				// targetExecId must fit a positive int: "1" and "2147483647" pass, while "0" and
				// "2147483648" parse as int64 but are rejected here.
				if (target > 0 && target <= 2147483647L)
				{
					return Microsoft.FSharp.Core.FSharpOption<int>.Some((int)target);
				}
				else
				{
					string rangeError = "STUDIO_DEMO_REQUEST_INVALID" + ": " + "targetExecId is out of range.";
					throw new System.InvalidOperationException(rangeError);
				}
			}
			else
			{
				return null;
			}
		}))(CommandHelpers.GetOptionalPayloadInt64(payload, "targetExecId")), CommandHelpers.GetOptionalPayloadInt64(payload, "resultSequence"), kind);
		// When QueueCallCommand gives back None, a reply is built here with status QUEUED and null
		// code and acceptedScan fields, so the caller gets the same receipt fields either way.
		Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.SilsCallLifecycle.CommandReceipt> receipt = session.machine.QueueCallCommand(command);
		System.Text.Json.Nodes.JsonObject data;
		if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.SilsCallLifecycle.CommandReceipt>>(receipt, null))
		{
			Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.SilsCallLifecycle.CommandReceipt> x = receipt;
			data = Melronor.Runtime.SilsJson.callCommandReceipt(x.Value);
		}
		else
		{
			data = Melronor.Host.StudioDemoProtocol.@record(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("id", System.Text.Json.JsonSerializer.SerializeToNode<string>(command.Id)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("callExecId", System.Text.Json.JsonSerializer.SerializeToNode<string>(command.CallExecId)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("status", System.Text.Json.JsonSerializer.SerializeToNode<string>("QUEUED")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("code", null), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("acceptedScan", null), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty))))));
		}
		System.Text.Json.Nodes.JsonObject receiptData = data;
		return Melronor.Host.StudioDemoProtocol.@record(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("status", System.Text.Json.JsonSerializer.SerializeToNode<string>("OK")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("receipt", receiptData), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty)));
	}

	/// <summary>
	/// Returns the events after the cursor in "after", along with the run id, the watermark, the
	/// next cursor and a hasMore flag.
	/// </summary>
	internal static System.Text.Json.Nodes.JsonObject HandleEventsRequest(System.Text.Json.Nodes.JsonObject payload, Melronor.Host.StudioDemoSession session, Microsoft.FSharp.Core.Unit unitVar) {
		// A JSON string is used as it is; a JSON number such as 5 becomes "5" through
		// ToJsonString. A missing key, null, object or array gives "", and Int64.Parse then throws
		// a FormatException.
		string after = ((System.Func<System.Text.Json.Nodes.JsonNode, string>)((node) => {
			if (node is System.Text.Json.Nodes.JsonValue)
			{
				System.Text.Json.Nodes.JsonValue value = (System.Text.Json.Nodes.JsonValue)node;
				string text = "";
				if (value.TryGetValue<string>(out text))
				{
					return text;
				}
				else
				{
					return ((System.Text.Json.Nodes.JsonNode)value).ToJsonString();
				}
			}
			else
			{
				return "";
			}
		}))(((System.Text.Json.Nodes.JsonNode)payload)["after"]);
		// Uses the same digits-only rule as GetPayloadInt64, so "-1", "true" or "1.5" throw here.
		long cursor = System.Int64.Parse(after, System.Globalization.NumberStyles.None, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
		Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.SilsJournalEvent> events = session.machine.ReadEvents(cursor);
		// Moves the cursor to the last returned event's Sequence, or keeps it unchanged when no
		// events come back, so repeating an empty read asks for the same position.
		long nextCursor = ((System.Func<Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.SilsJournalEvent>, long>)((lastEvent) => {
			if (lastEvent != null)
			{
				Melronor.Runtime.SilsJournalEvent item = lastEvent.Value;
				return item.Sequence;
			}
			else
			{
				return cursor;
			}
		}))(Microsoft.FSharp.Collections.ListModule.TryLast<Melronor.Runtime.SilsJournalEvent>(events));
		// hasMore compares nextCursor with this watermark. With after "10", returned sequences 11
		// to 15 and watermark 20, nextCursor is 15 and hasMore is true; with no events at cursor
		// 20 and watermark 20, hasMore is false.
		long watermark = session.machine.ReadState().EventWatermark;
		// watermark and nextCursor are written as invariant decimal strings, which the parsing
		// above accepts when nextCursor is sent back as "after".
		return Melronor.Host.StudioDemoProtocol.@record(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("status", System.Text.Json.JsonSerializer.SerializeToNode<string>("OK")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("runId", System.Text.Json.JsonSerializer.SerializeToNode<string>(session.machine.RunId)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("events", Melronor.Runtime.SilsJson.events(events)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("watermark", System.Text.Json.JsonSerializer.SerializeToNode<string>(watermark.ToString(null, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("nextCursor", System.Text.Json.JsonSerializer.SerializeToNode<string>(nextCursor.ToString(null, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(new System.Tuple<string, System.Text.Json.Nodes.JsonNode>("hasMore", System.Text.Json.JsonSerializer.SerializeToNode<bool>(nextCursor < watermark)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty)))))));
	}

	/// <summary>
	/// Searches the F# list node by node for an ordinal match of name: true on the first hit, false
	/// at the end, and false for an empty list.
	/// </summary>
	internal static bool ContainsNameInList<T>(string name, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
		while (true) {
			if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(xs1.TailOrNull, null))
			{
				Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
				Microsoft.FSharp.Collections.FSharpList<string> ylist = list.TailOrNull;
				string x = list.HeadOrDefault;
				if (string.Equals(name, x))
				{
					return true;
				}
				else
				{
					string nextName = name;
					T nextE = e;
					Microsoft.FSharp.Collections.FSharpList<string> rest = ylist;
					e = nextE;
					xs1 = rest;
					name = nextName;
				}
			}
			else
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same walk as ContainsNameInList: ordinal equality on each head, stopping at the
	/// first match or at the empty tail.
	/// </summary>
	internal static bool ContainsNameInNames<T>(string name, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
		while (true) {
			if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(xs1.TailOrNull, null))
			{
				Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
				Microsoft.FSharp.Collections.FSharpList<string> ylist = list.TailOrNull;
				string x = list.HeadOrDefault;
				if (string.Equals(name, x))
				{
					return true;
				}
				else
				{
					string nextName = name;
					T nextE = e;
					Microsoft.FSharp.Collections.FSharpList<string> rest = ylist;
					e = nextE;
					xs1 = rest;
					name = nextName;
				}
			}
			else
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Joins folder with stem + suffix, for example stem "scene" and suffix ".json" give
	/// folder/scene.json, and passes that single path to readFirst.
	/// </summary>
	internal static string ReadUtf8Artifact(Melronor.Host.StudioDemoService service, string folder, string stem, string suffix) {
		Melronor.Host.StudioDemoService reader = service;
		// The decoder is built with throwOnInvalidBytes true, so malformed UTF-8 throws instead of
		// becoming U+FFFD. GetString does not strip a leading byte-order mark, so one would stay
		// in the text as U+FEFF.
		return new System.Text.UTF8Encoding(false, true).GetString(reader.readFirst(Microsoft.FSharp.Collections.FSharpList<string>.Cons(System.IO.Path.Combine(folder, stem + suffix), Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
	}

	/// <summary>
	/// Unit-to-bytes F# function that calls libraryFile on the captured service with a fixed kit
	/// model path each time it is invoked.
	/// </summary>
	[System.Serializable]
	internal sealed class RotaryTableModelLoader : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, byte[]> {
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Melronor.Host.StudioDemoService @this;

		public override byte[] Invoke(Microsoft.FSharp.Core.Unit unitVar) {
			return this.@this.libraryFile("kit/models/b02-03-rotary-transfer-table.mjs");
		}
	}

	/// <summary>
	/// Predicate over scene bindings that keeps those whose InstanceId equals the captured id under
	/// ordinal comparison.
	/// </summary>
	[System.Serializable]
	internal sealed class InstanceIdMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsSceneBinding, bool> {
		public string instanceId;

		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal InstanceIdMatcher(string instanceId) {
			this.instanceId = instanceId;
		}

		public override bool Invoke(Melronor.Ir.SilsSceneBinding item) {
			return string.Equals(item.InstanceId, instanceId);
		}
	}

	/// <summary>
	/// Matches scene bindings by ordinal equality between item.InstanceId and the captured
	/// instanceId; a null captured id matches only bindings whose InstanceId is null.
	/// </summary>
	[System.Serializable]
	internal sealed class BindingInstanceMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsSceneBinding, bool> {
		public string instanceId;

		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal BindingInstanceMatcher(string instanceId) {
			this.instanceId = instanceId;
		}

		public override bool Invoke(Melronor.Ir.SilsSceneBinding item) {
			return string.Equals(item.InstanceId, instanceId);
		}
	}

	/// <summary>
	/// F# predicate wrapper for File.Exists, which returns false for directories, null or empty
	/// paths, and paths that cannot be accessed.
	/// </summary>
	[System.Serializable]
	internal sealed class FileExistsPredicate : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal FileExistsPredicate() {
		}

		public override bool Invoke(string path) {
			return System.IO.File.Exists(path);
		}

		/// <summary>
		/// Holds no state, so one shared instance serves every caller.
		/// </summary>
		internal static readonly CommandHelpers.FileExistsPredicate Instance = new CommandHelpers.FileExistsPredicate();
	}

	/// <summary>
	/// F# predicate wrapper for Directory.Exists, which returns false for files and for paths that
	/// are empty or cannot be accessed; its shared Instance is used in the same way.
	/// </summary>
	[System.Serializable]
	internal sealed class DirectoryExistsPredicate : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal DirectoryExistsPredicate() {
		}

		public override bool Invoke(string path) {
			return System.IO.Directory.Exists(path);
		}

		internal static readonly CommandHelpers.DirectoryExistsPredicate Instance = new CommandHelpers.DirectoryExistsPredicate();
	}

	/// <summary>
	/// Formats a (path, content) pair as path:sha256:&lt;hash&gt;, where the hash is 64 hex digits
	/// taken over the bytes alone, so the same bytes under two paths give two different strings.
	/// </summary>
	[System.Serializable]
	internal sealed class Sha256FileIdentity : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, byte[]>, string> {
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal Sha256FileIdentity() {
		}

		public override string Invoke(System.Tuple<string, byte[]> tupledArg) {
			string path = tupledArg.Item1;
			byte[] content = tupledArg.Item2;
			// Convert.ToHexString gives uppercase digits, and ToLowerInvariant makes the output
			// the same under every culture.
			return path + ":" + "sha256:" + System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(content)).ToLowerInvariant();
		}

		internal static readonly CommandHelpers.Sha256FileIdentity Instance = new CommandHelpers.Sha256FileIdentity();
	}

	/// <summary>
	/// Keeps (path, bytes) pairs whose path does not start with "engine/" under ordinal comparison,
	/// so "Engine/x", "engine\x" and a bare "engine" are all kept.
	/// </summary>
	[System.Serializable]
	internal sealed class NotEngineFilter : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, byte[]>, bool> {
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal NotEngineFilter() {
		}

		public override bool Invoke(System.Tuple<string, byte[]> tupledArg) {
			string path = tupledArg.Item1;
			return !path.StartsWith("engine/", System.StringComparison.Ordinal);
		}

		internal static readonly CommandHelpers.NotEngineFilter Instance = new CommandHelpers.NotEngineFilter();
	}

	[System.Serializable]
	internal sealed class ExpiredSessionFilter : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<string, Melronor.Host.StudioDemoSession>, bool> {
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal ExpiredSessionFilter() {
		}

		public override bool Invoke(System.Collections.Generic.KeyValuePair<string, Melronor.Host.StudioDemoSession> item) {
			// Elapsed time is measured from createdAt to UtcNow at each call, and the boundary
			// counts as expired: a session exactly 30 minutes old matches, while one at 29 minutes
			// 59 seconds does not.
			return System.DateTime.UtcNow - item.Value.createdAt >= System.TimeSpan.FromMinutes(30d);
		}

		internal static readonly CommandHelpers.ExpiredSessionFilter Instance = new CommandHelpers.ExpiredSessionFilter();
	}
}
