#!/usr/bin/env python3
"""Stand-in for the EVDAZA Python service (Melronor.Evdaza), which is not part of this checkout.

Written for Melronor from the host's calls and the contract
002_MelronorHost/contracts/evdaza-recovery.design.schema.json; Python 3, standard library only.

Three ways the host runs it:
- the recovery worker (HostEvdazaRecovery.Client): `... --store-dir DIR --repo-root ROOT`, then one
  JSON request a line on stdin, {"tool": "melronor.evdaza.<family>", "arguments": {...}}, and one
  JSON answer a line on stdout: the contract's success shape ({schemaVersion, family, requestId,
  ...}) or its error shape ({schemaVersion, kind: "ERROR", requestId, context, code, detail,
  retryable, missingEvidence}). Records that calls create are files under DIR/<family>/.
- the one-shot preselect (HostSerializers.invokePythonEvdazaSidecarWithAllInputs): `... preselect`,
  stdin {"mode": "preselect", "traceJson"?, "tagsJson"?, "coilRungsJson"?}, one JSON object with
  "status" on stdout, computed from the given trace and tags.
- the production tracker parity (HostProduction.RunTrackerScript): as the worker, one line
  {tracker settings, "frames", "windowStartMs"?, "windowEndMs"?} with no "tool"; the answer is the
  EVDAZA counters of those frames, counted as the host's production tracker counts them.

The host starts it through MELRONOR_EVDAZA_PYTHON (the program it runs the service with): pointed
at this file, which is executable, the stand-in runs in place of the interpreter and skips the
interpreter's "-X utf8" and the service script path the host passes before its own arguments.
"""
import hashlib
import json
import os
import re
import sys
from datetime import datetime, timezone

SCHEMA_VERSION = "evdaza-recovery-design/1"
RECORD_OPERATIONS = ["create", "list", "get"]
OPERATIONS = {
    "capabilities": ["inspect"],
    "dataset": RECORD_OPERATIONS,
    "source": ["list", "get"],
    "logic": RECORD_OPERATIONS,
    "state": RECORD_OPERATIONS,
    "hypothesis": RECORD_OPERATIONS,
    "evidence": RECORD_OPERATIONS,
    "session": RECORD_OPERATIONS,
    "binding": RECORD_OPERATIONS,
    "trace": RECORD_OPERATIONS,
    "omega": ["compute", "list", "get"],
    "compare": ["compare"],
    "flow": RECORD_OPERATIONS,
    "artifact": RECORD_OPERATIONS,
    "run": RECORD_OPERATIONS,
    "acceptance": RECORD_OPERATIONS,
}
MAX_LIST = 500
MAX_SOURCE_BYTES = 1 << 20


class ToolError(Exception):
    def __init__(self, code, detail, missing=None, context=None):
        Exception.__init__(self, detail)
        self.code = code
        self.detail = detail
        self.missing = missing or []
        self.context = context


def error_answer(request_id, code, detail, missing=None, context=None):
    return {"schemaVersion": SCHEMA_VERSION, "kind": "ERROR", "requestId": request_id, "context": context,
            "code": code, "detail": detail, "retryable": False, "missingEvidence": list(missing or [])}


def now_utc():
    return datetime.now(timezone.utc).strftime("%Y-%m-%dT%H:%M:%S.%fZ")


def text_arg(args, key, required=True):
    value = args.get(key)
    if isinstance(value, str) and value.strip():
        return value.strip()
    if required:
        raise ToolError("EVDAZA_ARGUMENT_REQUIRED", "'%s' is required (a non-empty string)." % key, [key])
    return None


# ---------------------------------------------------------------- record store

class Store:
    def __init__(self, store_dir):
        self.store_dir = store_dir

    def folder(self, family):
        path = os.path.join(self.store_dir, family)
        os.makedirs(path, exist_ok=True)
        return path

    def records(self, family):
        folder = self.folder(family)
        out = []
        for name in sorted(os.listdir(folder)):
            if name.endswith(".json"):
                with open(os.path.join(folder, name), encoding="utf-8") as f:
                    out.append(json.load(f))
        return out

    def get(self, family, record_id):
        if not re.match(r"^[A-Za-z0-9_.-]+$", record_id):
            raise ToolError("EVDAZA_RECORD_NOT_FOUND", "No %s record '%s'." % (family, record_id), [record_id])
        path = os.path.join(self.folder(family), record_id + ".json")
        if not os.path.isfile(path):
            raise ToolError("EVDAZA_RECORD_NOT_FOUND", "No %s record '%s'." % (family, record_id), [record_id])
        with open(path, encoding="utf-8") as f:
            return json.load(f)

    def create(self, family, request_id, content):
        existing = self.records(family)
        for record in existing:
            # The tools are idempotent: the same requestId gives back the record it created.
            if record.get("requestId") == request_id:
                return record, True
        seq = 1 + max([int(r["id"].rsplit("-", 1)[1]) for r in existing] or [0])
        record = {"id": "%s-%04d" % (family, seq), "family": family, "requestId": request_id,
                  "createdAtUtc": now_utc(), "content": content}
        path = os.path.join(self.folder(family), record["id"] + ".json")
        tmp = path + ".tmp"
        with open(tmp, "w", encoding="utf-8") as f:
            json.dump(record, f, ensure_ascii=False, sort_keys=True)
        os.replace(tmp, path)
        return record, False


# ---------------------------------------------------------------- trace decoding

def normalize_events(trace):
    """The events of a trace: a list of events, {"events": [...]}, or {"segments": [{tag, samples:
    [[timeMs, value], ...]}]}; an event is {tag|name|symbol, timeMs|t, value|v} with a bit value."""
    raw = []
    if isinstance(trace, dict) and isinstance(trace.get("segments"), list):
        for seg in trace["segments"]:
            if isinstance(seg, dict) and isinstance(seg.get("samples"), list):
                tag = seg.get("tag", seg.get("name"))
                for sample in seg["samples"]:
                    if isinstance(sample, list) and len(sample) == 2:
                        raw.append({"tag": tag, "timeMs": sample[0], "value": sample[1]})
                    else:
                        raw.append({"tag": tag})
    elif isinstance(trace, dict) and isinstance(trace.get("events"), list):
        raw = trace["events"]
    elif isinstance(trace, list):
        raw = trace
    valid, invalid = [], 0
    for e in raw:
        if not isinstance(e, dict):
            invalid += 1
            continue
        tag = e.get("tag", e.get("name", e.get("symbol")))
        t = e.get("timeMs", e.get("t"))
        v = e.get("value", e.get("v"))
        if isinstance(v, bool):
            v = 1 if v else 0
        if not isinstance(tag, str) or not tag or isinstance(t, bool) or not isinstance(t, (int, float)) or v not in (0, 1):
            invalid += 1
            continue
        valid.append((float(t), tag, int(v)))
    valid.sort(key=lambda x: x[0])
    return valid, invalid


def trace_summary(events):
    tags = {}
    for t, tag, v in events:
        s = tags.setdefault(tag, {"events": 0, "rising": 0, "last": None, "everTrue": False})
        s["events"] += 1
        if v == 1 and s["last"] != 1:
            s["rising"] += 1
        s["everTrue"] = s["everTrue"] or v == 1
        s["last"] = v
    span = (events[-1][0] - events[0][0]) if events else 0
    return {"eventCount": len(events), "spanMs": span,
            "tags": {k: {"events": s["events"], "risingEdges": s["rising"], "everTrue": s["everTrue"]} for k, s in sorted(tags.items())}}


def omega_of(events, command, sensor):
    """Omega of one command/sensor pair: the share of command activations (rising edges) that the
    sensor answers (turns on) before the command drops; 1.0 when every activation completes."""
    activations = completed = 0
    cmd = sen = 0
    waiting = False
    response = []
    start = 0.0
    for t, tag, v in events:
        if tag == command:
            if v == 1 and cmd == 0:
                activations += 1
                waiting = True
                start = t
                if sen == 1:
                    completed += 1
                    waiting = False
                    response.append(0.0)
            elif v == 0:
                waiting = False
            cmd = v
        elif tag == sensor:
            if v == 1 and sen == 0 and waiting:
                completed += 1
                waiting = False
                response.append(t - start)
            sen = v
    omega = (completed / activations) if activations else None
    return {"command": command, "sensor": sensor, "activations": activations, "completed": completed,
            "omega": omega, "omegaOne": omega == 1.0,
            "meanResponseMs": (sum(response) / len(response)) if response else None}


# ---------------------------------------------------------------- preselect

BIT_TYPES = ("BOOL", "BIT", "X")


def tag_role(tag):
    role = str(tag.get("role") or "").lower()
    if role in ("input", "in", "sensor", "di"):
        return "INPUT"
    if role in ("output", "out", "actuator", "coil", "do"):
        return "OUTPUT"
    address = str(tag.get("address") or "").upper()
    if address.startswith("%I"):
        return "INPUT"
    if address.startswith("%Q"):
        return "OUTPUT"
    return "UNASSIGNED"


def is_bit(tag):
    """A bit by its data type; with none, unless its address names a byte/word/double word; a tag
    with neither stays in."""
    data_type = str(tag.get("dataType") or "").upper()
    if data_type:
        return data_type in BIT_TYPES
    address = str(tag.get("address") or "").upper()
    return not re.match(r"^%[IQM][BWDL]", address)


def kleene(node, known):
    """Three-valued value of a rung condition: True, False or None (unknown)."""
    if not isinstance(node, dict):
        return None
    kind = node.get("type", node.get("op"))
    name = node.get("name", node.get("var", node.get("symbol")))
    children = node.get("args", node.get("items", node.get("operands", node.get("children", []))))
    if kind in ("Var", "Rising", "Falling"):
        return known.get(name)
    if kind in ("NegVar", "Not"):
        inner = known.get(name) if name is not None else kleene((children or [None])[0], known)
        return None if inner is None else not inner
    if kind in ("And", "Or") and isinstance(children, list):
        values = [kleene(c, known) for c in children]
        if kind == "And":
            return False if False in values else (None if None in values else True)
        return True if True in values else (None if None in values else False)
    if kind in ("Const", "Bool"):
        return bool(node.get("value"))
    return None


def preselect(request):
    errors = []
    out = {"status": "SIDECAR_PRESELECT_COMPLETED", "sidecarMode": "preselect"}
    events = []
    trace_text = request.get("traceJson")
    if isinstance(trace_text, str):
        receipt = {"traceProvided": True,
                   "traceSha256": "sha256:" + hashlib.sha256(trace_text.replace("\r\n", "\n").encode("utf-8")).hexdigest(),
                   "decoderInputStatus": "INVALID", "validEventCount": 0, "invalidEventCount": 0}
        try:
            events, invalid = normalize_events(json.loads(trace_text))
            receipt["validEventCount"] = len(events)
            receipt["invalidEventCount"] = invalid
            if events:
                receipt["decoderInputStatus"] = "VALID"
            else:
                errors.append({"input": "traceJson", "code": "TRACE_NO_VALID_EVENT", "detail": "The trace holds no event {tag, timeMs, value}."})
        except ValueError as ex:
            errors.append({"input": "traceJson", "code": "TRACE_JSON_INVALID", "detail": str(ex)})
        out["inputReceipt"] = receipt
        if events:
            out["traceSummary"] = trace_summary(events)

    tags = None
    if isinstance(request.get("tagsJson"), str):
        try:
            parsed = json.loads(request["tagsJson"])
            tags = parsed.get("tags") if isinstance(parsed, dict) else parsed
            if not isinstance(tags, list):
                raise ValueError("expected an array of tags or {tags: [...]}")
        except ValueError as ex:
            errors.append({"input": "tagsJson", "code": "TAGS_JSON_INVALID", "detail": str(ex)})
            tags = None
    coil_rungs = None
    if isinstance(request.get("coilRungsJson"), str):
        try:
            coil_rungs = json.loads(request["coilRungsJson"])
            if not isinstance(coil_rungs, dict):
                raise ValueError("expected an object coil -> rungs")
        except ValueError as ex:
            errors.append({"input": "coilRungsJson", "code": "COIL_RUNGS_JSON_INVALID", "detail": str(ex)})
            coil_rungs = None
    out["inputErrors"] = errors

    if tags is not None or coil_rungs is not None:
        tags = [t for t in (tags or []) if isinstance(t, dict) and isinstance(t.get("name"), str)]
        coil_rungs = coil_rungs or {}
        summary = trace_summary(events)["tags"]
        known = {name: s["everTrue"] for name, s in summary.items()}
        # Stage 1: bit signals only.
        stage1 = [t for t in tags if is_bit(t)]
        excluded = [{"name": t["name"], "reason": "NOT_BIT"} for t in tags if not is_bit(t)]
        # Stage 2: roles from role/address; Filter 2b rescues an unassigned tag driven as a coil.
        signals = []
        for t in stage1:
            role = tag_role(t)
            rescued = role == "UNASSIGNED" and t["name"] in coil_rungs
            signals.append({"name": t["name"], "address": t.get("address"), "role": "OUTPUT" if rescued else role,
                            "rescuedByCoil": rescued})
        # Stage 3: activity in the trace, Kleene reachability of coils (3b), double coils (3d).
        warnings = []
        unreachable = set()
        for coil, rungs in sorted(coil_rungs.items()):
            rungs = rungs if isinstance(rungs, list) else []
            values = [kleene(r[1], known) for r in rungs if isinstance(r, list) and len(r) >= 2]
            if values and all(v is False for v in values):
                unreachable.add(coil)
            pous = sorted({str(r[0]) for r in rungs if isinstance(r, list) and r})
            if len(rungs) > 1:
                warnings.append({"code": "DS2-EVDAZA-W04", "coil": coil, "rungs": len(rungs), "pous": pous,
                                 "detail": "Coil '%s' is driven by %d rungs." % (coil, len(rungs))})
        for s in signals:
            s["observed"] = s["name"] in summary
            s["toggles"] = summary.get(s["name"], {}).get("risingEdges", 0)
            s["reachable"] = s["name"] not in unreachable
        # Stage 4: each reachable output paired with the input named after it.
        inputs = [s for s in signals if s["role"] == "INPUT"]
        candidates = []
        for s in signals:
            if s["role"] != "OUTPUT" or not s["reachable"]:
                continue
            sensor = next((i["name"] for i in inputs if i["name"].lower().startswith(s["name"].lower())), None)
            candidate = {"work": s["name"], "command": s["name"], "sensor": sensor}
            if sensor is not None and events:
                candidate["omega"] = omega_of(events, s["name"], sensor)
            candidates.append(candidate)
        out["requestPreselect"] = {
            "tagCount": len(tags), "excluded": excluded, "signals": signals,
            "unreachableCoils": sorted(unreachable), "warnings": warnings, "workCandidates": candidates}
    if trace_text is None and request.get("tagsJson") is None and request.get("coilRungsJson") is None:
        out["status"] = "NO_REQUEST_INPUT"
    return out


# ---------------------------------------------------------------- families

def tracker_counters(request):
    """The EVDAZA counters of the frames: a cause seen is a candidate and an episode at once (a silent
    actuation stop once it lasts silentStopThresholdMs), restored once away for recoveryStabilityMs;
    a token works in a scan where a work holding it is Going and waits otherwise, until it exits."""
    silent_ms = request.get("silentStopThresholdMs", 1500)
    recovery_ms = request.get("recoveryStabilityMs", 0)
    omega_min = request.get("softOmegaFaultThreshold", 0.25)
    lo, hi = request.get("windowStartMs"), request.get("windowEndMs")
    out = {"candidateCount": 0, "failureCount": 0, "lineFailureCount": 0, "repairTimeMs": 0, "equipmentPrepMs": 0}
    tokens, since, open_eps, clear = {}, {}, {}, {}
    for f in request.get("frames") or []:
        now, period = f.get("timeMs", 0), f.get("scanPeriodMs", 1)
        if (lo is not None and now < lo) or (hi is not None and now > hi):
            continue
        v2 = f.get("v2") or {}
        if v2.get("plannedStop"):
            out["equipmentPrepMs"] += period
        going = {}
        for w in f.get("works") or []:
            if w.get("tokenRootId", 0) > 0:
                going[w["tokenRootId"]] = going.get(w["tokenRootId"], False) or w.get("phase") == "Going"
        for root, g in going.items():
            t = tokens.setdefault(root, {"exited": False, "work": 0, "wait": 0})
            if not t["exited"]:
                t["work" if g else "wait"] += period
        for root in (f.get("exitedRoots") or []) + (f.get("droppedRoots") or []):
            if root in tokens:
                tokens[root]["exited"] = True
        active = []
        if f.get("estopActive") or f.get("sysState") == 99:
            active.append(("MELRONOR_STOP", "SYSTEM"))
        active += [("SENSOR_REED_DISAGREE", r.get("unitId")) for r in f.get("reedContradictions") or []]
        active += [("MECHANICAL_JAM_HS02", j.get("unitId")) for j in f.get("mechanicalJams") or []]
        if f.get("silentActuationStop"):
            active.append(("SILENT_ACTUATION_STOP_HS04", f["silentActuationStop"].get("unitId")))
        for w in f.get("works") or []:
            if w.get("faultHs03"):
                active.append(("WATCHDOG_TIMEOUT_HS03", w.get("workId")))
            if w.get("softOmega") is not None and w["softOmega"] < omega_min:
                active.append(("SOFT_OMEGA_FAULT_SO01", w.get("workId")))
        active += [(x.get("code"), x.get("unitId")) for x in v2.get("explicitFaults") or []]
        for key in dict.fromkeys(active):
            clear.pop(key, None)
            if key not in since:
                since[key] = now
                out["candidateCount"] += 1
            if key not in open_eps and (key[0] != "SILENT_ACTUATION_STOP_HS04" or now - since[key] >= silent_ms):
                open_eps[key] = since[key]
                out["failureCount"] += 1
                out["lineFailureCount"] += 1 if key[1] == "SYSTEM" else 0
        for key in [k for k in since if k not in active]:
            del since[key]
            if key in open_eps and key not in clear:
                clear[key] = now
        for key in [k for k, at in clear.items() if now - at >= recovery_ms]:
            del clear[key]
            out["repairTimeMs"] += now - open_eps.pop(key)
    out["totalTokenWorkMs"] = sum(t["work"] for t in tokens.values())
    out["totalTokenWaitMs"] = sum(t["wait"] for t in tokens.values())
    out["status"] = "TRACKER_COUNTED"
    return out


class Service:
    def __init__(self, store_dir, repo_root):
        self.store = Store(store_dir)
        self.repo_root = os.path.abspath(repo_root or os.getcwd())

    def answer(self, family, request_id, operation, payload):
        out = {"schemaVersion": SCHEMA_VERSION, "family": family, "requestId": request_id, "operation": operation}
        out.update(payload)
        return out

    def handle(self, line):
        try:
            request = json.loads(line)
        except ValueError as ex:
            return error_answer("", "EVDAZA_REQUEST_INVALID", "The request line is not JSON: %s" % ex)
        if isinstance(request, dict) and "frames" in request and "tool" not in request:
            return tracker_counters(request)
        tool = request.get("tool") if isinstance(request, dict) else None
        args = request.get("arguments") if isinstance(request, dict) else None
        family = tool[len("melronor.evdaza."):] if isinstance(tool, str) and tool.startswith("melronor.evdaza.") else None
        request_id = args.get("requestId") if isinstance(args, dict) and isinstance(args.get("requestId"), str) else ""
        if family not in OPERATIONS:
            return error_answer(request_id, "EVDAZA_FAMILY_UNKNOWN", "Unknown recovery tool '%s'." % tool)
        if not isinstance(args, dict):
            return error_answer(request_id, "EVDAZA_REQUEST_INVALID", "The arguments must be an object.")
        if not request_id.strip():
            return error_answer("", "EVDAZA_REQUEST_ID_REQUIRED", "'requestId' is required (a non-empty string).", ["requestId"])
        operation = args.get("operation")
        if not isinstance(operation, str) or operation not in OPERATIONS[family]:
            return error_answer(request_id, "EVDAZA_OPERATION_UNSUPPORTED",
                                "Operation '%s' is not one of %s's: %s." % (operation, family, ", ".join(OPERATIONS[family])),
                                context={"family": family, "operations": OPERATIONS[family]})
        try:
            handler = getattr(self, "op_" + family, None)
            payload = handler(operation, args) if handler else self.record_op(family, operation, args)
            return self.answer(family, request_id, operation, payload)
        except ToolError as ex:
            return error_answer(request_id, ex.code, ex.detail, ex.missing, ex.context)

    def record_op(self, family, operation, args):
        if operation == "create":
            content = args.get("record")
            if content is None:
                content = {k: v for k, v in args.items() if k not in ("operation", "requestId")}
            if not isinstance(content, dict):
                raise ToolError("EVDAZA_ARGUMENT_INVALID", "'record' must be an object.", ["record"])
            record, replayed = self.store.create(family, args["requestId"], content)
            return {"record": record, "idempotentReplay": replayed}
        if operation == "list":
            records = self.store.records(family)
            limit = args.get("limit")
            limit = limit if isinstance(limit, int) and not isinstance(limit, bool) and 0 < limit <= MAX_LIST else MAX_LIST
            return {"count": len(records), "items": [{"id": r["id"], "createdAtUtc": r["createdAtUtc"]} for r in records[:limit]]}
        return {"record": self.store.get(family, text_arg(args, "id"))}

    def op_capabilities(self, operation, args):
        return {"families": [{"family": f, "tool": "melronor.evdaza." + f, "operations": ops} for f, ops in OPERATIONS.items()],
                "limits": {"maxListItems": MAX_LIST, "maxSourceBytes": MAX_SOURCE_BYTES},
                "preselect": {"mode": "preselect", "inputs": ["traceJson", "tagsJson", "coilRungsJson"]}}

    def resolve(self, relative):
        path = os.path.abspath(os.path.join(self.repo_root, relative))
        if path != self.repo_root and not path.startswith(self.repo_root + os.sep):
            raise ToolError("EVDAZA_PATH_OUTSIDE_ROOT", "'%s' is outside the repository root." % relative, ["path"])
        return path

    def op_source(self, operation, args):
        """The repository's files, read only: list a folder (path, default the root), get a file."""
        if operation == "list":
            folder = self.resolve(text_arg(args, "path", False) or ".")
            if not os.path.isdir(folder):
                raise ToolError("EVDAZA_RECORD_NOT_FOUND", "No folder '%s' under the root." % args.get("path"), ["path"])
            items = []
            for name in sorted(os.listdir(folder))[:MAX_LIST]:
                full = os.path.join(folder, name)
                items.append({"path": os.path.relpath(full, self.repo_root).replace(os.sep, "/"),
                              "kind": "folder" if os.path.isdir(full) else "file",
                              "bytes": None if os.path.isdir(full) else os.path.getsize(full)})
            return {"count": len(items), "items": items}
        path = self.resolve(text_arg(args, "path"))
        if not os.path.isfile(path):
            raise ToolError("EVDAZA_RECORD_NOT_FOUND", "No file '%s' under the root." % args.get("path"), [args.get("path")])
        with open(path, "rb") as f:
            data = f.read(MAX_SOURCE_BYTES + 1)
        text = data[:MAX_SOURCE_BYTES].decode("utf-8", errors="replace")
        return {"source": {"path": os.path.relpath(path, self.repo_root).replace(os.sep, "/"), "bytes": os.path.getsize(path),
                           "sha256": "sha256:" + hashlib.sha256(data[:MAX_SOURCE_BYTES]).hexdigest(),
                           "lines": text.count("\n") + (0 if text.endswith("\n") or not text else 1),
                           "truncated": len(data) > MAX_SOURCE_BYTES, "text": text}}

    def op_trace(self, operation, args):
        if operation != "create":
            return self.record_op("trace", operation, args)
        if not isinstance(args.get("events"), list) and not isinstance(args.get("segments"), list):
            raise ToolError("EVDAZA_ARGUMENT_REQUIRED", "A trace needs 'events' [{tag, timeMs, value}] or 'segments'.", ["events"])
        events, invalid = normalize_events(args)
        if not events:
            raise ToolError("EVDAZA_TRACE_EMPTY", "The trace holds no valid event {tag, timeMs, value}.", ["events"])
        content = {"events": [{"timeMs": t, "tag": tag, "value": v} for t, tag, v in events],
                   "invalidEventCount": invalid, "summary": trace_summary(events)}
        if isinstance(args.get("name"), str):
            content["name"] = args["name"]
        record, replayed = self.store.create("trace", args["requestId"], content)
        return {"record": record, "idempotentReplay": replayed}

    def op_omega(self, operation, args):
        """compute: the Omega of command/sensor pairs over a stored trace (traceId) or given events."""
        if operation != "compute":
            return self.record_op("omega", operation, args)
        if isinstance(args.get("traceId"), str):
            events = [(e["timeMs"], e["tag"], e["value"]) for e in self.store.get("trace", args["traceId"])["content"]["events"]]
        else:
            events, _ = normalize_events(args)
        if not events:
            raise ToolError("EVDAZA_ARGUMENT_REQUIRED", "omega compute needs 'traceId' or 'events'.", ["traceId"])
        pairs = args.get("pairs")
        if not isinstance(pairs, list) or not pairs:
            raise ToolError("EVDAZA_ARGUMENT_REQUIRED", "omega compute needs 'pairs' [{command, sensor}].", ["pairs"])
        results = []
        for p in pairs:
            if not isinstance(p, dict) or not isinstance(p.get("command"), str) or not isinstance(p.get("sensor"), str):
                raise ToolError("EVDAZA_ARGUMENT_INVALID", "Each pair is {command, sensor}.", ["pairs"])
            results.append(omega_of(events, p["command"], p["sensor"]))
        content = {"traceId": args.get("traceId"), "pairs": results,
                   "omegaOne": all(r["omegaOne"] for r in results)}
        record, replayed = self.store.create("omega", args["requestId"], content)
        return {"record": record, "idempotentReplay": replayed}

    def op_compare(self, operation, args):
        """compare: the fields two stored records differ in (left/right: {family, id})."""
        sides = []
        for key in ("left", "right"):
            ref = args.get(key)
            if not isinstance(ref, dict) or ref.get("family") not in OPERATIONS or not isinstance(ref.get("id"), str):
                raise ToolError("EVDAZA_ARGUMENT_REQUIRED", "'%s' must be {family, id} of a stored record." % key, [key])
            sides.append(self.store.get(ref["family"], ref["id"]))
        left, right = sides[0]["content"], sides[1]["content"]
        keys = sorted(set(left) | set(right))
        differences = [{"field": k, "left": left.get(k), "right": right.get(k)} for k in keys if left.get(k) != right.get(k)]
        return {"left": sides[0]["id"], "right": sides[1]["id"], "equal": not differences,
                "sameFields": [k for k in keys if left.get(k) == right.get(k)], "differences": differences}


def parse_argv(argv):
    options, positional, i = {}, [], 0
    while i < len(argv):
        a = argv[i]
        if a == "-X":
            i += 2
            continue
        if a in ("--store-dir", "--repo-root") and i + 1 < len(argv):
            options[a] = argv[i + 1]
            i += 2
            continue
        if not a.endswith(".py"):
            positional.append(a)
        i += 1
    return options, positional


def main(argv):
    for stream in (sys.stdin, sys.stdout):
        stream.reconfigure(encoding="utf-8")
    options, positional = parse_argv(argv)
    if positional and positional[0] == "preselect":
        request = json.loads(sys.stdin.read() or "{}")
        sys.stdout.write(json.dumps(preselect(request if isinstance(request, dict) else {}), ensure_ascii=False))
        return 0
    repo_root = options.get("--repo-root", os.getcwd())
    store_dir = options.get("--store-dir", os.path.join(repo_root, "obj", "evdaza-recovery"))
    service = Service(store_dir, repo_root)
    for line in sys.stdin:
        if not line.strip():
            continue
        try:
            answer = service.handle(line)
        except Exception as ex:  # the worker answers every line
            answer = error_answer("", "EVDAZA_SERVICE_FAILED", "%s: %s" % (type(ex).__name__, ex))
        sys.stdout.write(json.dumps(answer, ensure_ascii=False) + "\n")
        sys.stdout.flush()
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
