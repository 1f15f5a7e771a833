/*
 * Validates the plant feature section of a JSON document and builds typed pneumatic cylinder and
 * conveyor lane records from it, checked against ports and axes the caller has already built.
 * Every check goes through demand or invalid, which throw an InvalidOperationException whose
 * message starts with PLANT_TRANSPORT_INVALID, so the first failure ends compilation. The compile
 * method first checks each item on its own, then runs checks across items: unique IDs, resource
 * budgets, conveyor chains and product spacing. The public list helpers derive port, joint and
 * sensor IDs from compiled records, and compile itself relies on two of them to reject duplicate
 * output writers and sensor IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Numerics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir {
  public static partial class PlantTransportCompiler {
    /// <summary>
    /// Generic so the throw can stand in any expression position, such as the false branch of a
    /// conditional that must yield a typed value.
    /// </summary>
    internal static T invalid<T>(string message)=>throw new System.InvalidOperationException("PLANT_TRANSPORT_INVALID: "+message);
    internal static void demand(bool condition,string message){if(!condition)invalid<Unit>(message);}
    internal static JsonObject obj(string label,JsonNode node)=>node is JsonObject o?o:invalid<JsonObject>(label+" must be an object");
    /// <summary>
    /// Compares the set of keys against the set of names, so a missing key and an extra key both
    /// fail. A key whose value is JSON null still counts as present.
    /// </summary>
    internal static void exact(string label,FSharpList<string> names,JsonObject value)=>demand(
      LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(new FSharpSet<string>(SeqModule.Map(FSharpFunc<KeyValuePair<string,JsonNode>,string>.FromConverter(p=>p.Key),value)),new FSharpSet<string>(names)),
      label+" has missing/unknown fields");
    /// <summary>
    /// Accepts only a JSON string that is not empty or whitespace; numbers, booleans and null all
    /// fail.
    /// </summary>
    internal static string text(string label,JsonNode node)=>node is JsonValue v && v.TryGetValue<string>(out var s) && !string.IsNullOrWhiteSpace(s)?s:invalid<string>(label+" requires text");
    /// <summary>
    /// The pattern allows a leading letter plus at most 95 more letters, digits, underscores, dots
    /// or hyphens, so identifiers are 1 to 96 characters long.
    /// </summary>
    internal static string id(string label,JsonNode node){var s=text(label,node);demand(Regex.IsMatch(s,@"^\p{L}[\p{L}\p{N}_.-]{0,95}$")&&s!="constructor"&&s!="prototype",label+" invalid identifier");return s;}
    internal static double number(string label,JsonNode node)=>node is JsonValue v && v.TryGetValue<double>(out var d) && double.IsFinite(d)?d:invalid<double>(label+" requires finite number");
    /// <summary>
    /// The round-trip comparison accepts only canonical non-negative decimal text: "007", "+5" and
    /// "-0" parse but fail because they do not print back the same.
    /// </summary>
    internal static long ns(string label,JsonNode node){var s=text(label,node);demand(long.TryParse(s,out var n),label+" requires int64 decimal string");demand(n>=0L&&n.ToString(System.Globalization.CultureInfo.InvariantCulture)==s,label+" invalid ns");return n;}
    internal static FSharpList<JsonNode> array(string label,int maximum,JsonNode node){if(node is not JsonArray a){return invalid<FSharpList<JsonNode>>(label+" requires array");}demand(a.Count<=maximum,label+" resource limit");return SeqModule.ToList(a);}
    /// <summary>
    /// Distinct keeps the first occurrence of each value in order, so the result equals the input
    /// only when nothing repeats; [a;b;a] becomes [a;b] and fails.
    /// </summary>
    internal static void unique<T>(string label,FSharpList<T> values)=>demand(ListModule.Distinct(values).Equals(values,LanguagePrimitives.GenericEqualityComparer),"Duplicate "+label);
    internal static PlantSolverRef solver(string expected,JsonNode node){
      var o=obj("solver",node);exact("solver",FSharpList<string>.Cons("id",FSharpList<string>.Cons("version",FSharpList<string>.Empty)),o);
      // Only version "1" of the expected solver ID is accepted.
      var s=new PlantSolverRef(text("solver.id",o["id"]),text("solver.version",o["version"]));demand(s.id==expected&&s.version=="1","Unsupported transport solver/version: "+s.id+"/"+s.version);return s;
    }
    internal static readonly FSharpList<string> pneumaticInputs=FSharpList<string>.Cons("extend",FSharpList<string>.Cons("retract",FSharpList<string>.Empty));
    internal static readonly FSharpList<string> pneumaticOutputs=FSharpList<string>.Cons("actualPosition",FSharpList<string>.Cons("extended",FSharpList<string>.Cons("retracted",FSharpList<string>.Empty)));
    /// <summary>
    /// Duplicates are removed here, so several features may read the same actuator input port.
    /// </summary>
    public static FSharpList<string> inputPortIds(FSharpList<PlantPneumatic> ps,FSharpList<PlantConveyor> cs)=>ListModule.Distinct(ListModule.OfSeq(ps.SelectMany(p=>pneumaticInputs.Select(r=>p.ports[r])).Concat(cs.Select(c=>c.gatePort))));
    /// <summary>
    /// Duplicates are kept here, because compile passes this list to unique to make sure each
    /// sensor output has exactly one writer.
    /// </summary>
    public static FSharpList<string> outputPortIds(FSharpList<PlantPneumatic> ps,FSharpList<PlantConveyor> cs)=>ListModule.OfSeq(ps.SelectMany(p=>pneumaticOutputs.Select(r=>p.ports[r])).Concat(cs.SelectMany(c=>new[]{c.exitCountPort,c.blockedPort}.Concat(c.photoeyes.Select(s=>s.outputPort)))));
    /// <summary>
    /// Each cylinder yields one joint in metres, limited from 0 to its stroke; conveyors add no
    /// joints.
    /// </summary>
    public static FSharpList<PlantFeatureJoint> jointDefinitions(FSharpList<PlantPneumatic> ps,FSharpList<PlantConveyor> _)=>ListModule.Map(FSharpFunc<PlantPneumatic,PlantFeatureJoint>.FromConverter(p=>new PlantFeatureJoint(p.jointId,PlantUnit.Metre,FSharpOption<double>.Some(0.0),FSharpOption<double>.Some(p.stroke))),ps);
    /// <summary>
    /// Pneumatic sensor IDs are derived by adding ".extended" and ".retracted" to the block ID;
    /// photoeye IDs are taken as declared.
    /// </summary>
    public static FSharpList<string> sensorIds(FSharpList<PlantPneumatic> ps,FSharpList<PlantConveyor> cs)=>ListModule.OfSeq(ps.SelectMany(p=>new[]{p.id+".extended",p.id+".retracted"}).Concat(cs.SelectMany(c=>c.photoeyes.Select(s=>s.id))));
    /// <summary>
    /// Looks up portId and requires a matching direction and value type, with a unit from the
    /// allowed list. Actuator inputs must also declare a safe value, which safeCommand later reads.
    /// </summary>
    internal static PlantPort checkPort(FSharpMap<string,PlantPort> byPort,string label,PlantPortDirection direction,PlantPortType typ,FSharpList<PlantUnit> unit,string role,string portId){
      var found=MapModule.TryFind(portId,byPort);var port=found!=null?found.Value:invalid<PlantPort>(label+" unknown port "+portId);
      demand(port.Direction.Equals(direction)&&port.ValueType.Equals(typ)&&ListModule.Contains(port.Unit,unit),label+" incompatible port role "+role);
      if(direction.Equals(PlantPortDirection.ActuatorInput)){demand(port.SafeValue!=null,label+" missing safe value");}
      return port;
    }
    /// <summary>
    /// Assumes role is in mappings and its port was already checked by checkPort; it returns the
    /// declared safe value, which must be a bool.
    /// </summary>
    internal static bool safeCommand(FSharpMap<string,PlantPort> byPort,FSharpMap<string,string> mappings,string role){
      var safe=byPort[mappings[role]].SafeValue;
      return safe!=null&&safe.Value is PlantValue.PlantBool b?b.Item:invalid<bool>("Pneumatic safe command must be bool");
    }
    /// <summary>
    /// periodNs is the scan period and bounds the number of conveyor substeps per scan. Returns the
    /// pneumatics and conveyors in their input order.
    /// </summary>
    public static Tuple<FSharpList<PlantPneumatic>,FSharpList<PlantConveyor>> compile(JsonObject features,FSharpList<PlantPort> ports,FSharpList<PlantAxis> axes,long periodNs){
      exact("features",FSharpList<string>.Cons("schema",FSharpList<string>.Cons("pneumatics",FSharpList<string>.Cons("conveyors",FSharpList<string>.Cons("chains",FSharpList<string>.Cons("syncGroups",FSharpList<string>.Cons("fourBars",FSharpList<string>.Empty)))))),features);
      demand(text("features.schema",features["schema"])=="melronor-plant-features/1","Unsupported feature schema");
      // These sections must be arrays of at most 128 entries, but their contents are not read
      // here.
      foreach(var k in new[]{"chains","syncGroups","fourBars"}){var _=array(k,128,features[k]);}
      demand(periodNs>0L,"Positive period required");
      // Index of ports by ID, used by every checkPort and safeCommand call below.
      var byPort=MapModule.OfSeq(ports.Select(p=>Tuple.Create(p.Id,p)));
      var pneumatics=ListModule.Map(FSharpFunc<JsonNode,PlantPneumatic>.FromConverter(node=>{
        var o=obj("pneumatic",node);
        exact("pneumatic",FSharpList<string>.Cons("id",FSharpList<string>.Cons("jointId",FSharpList<string>.Cons("solver",FSharpList<string>.Cons("valve",FSharpList<string>.Cons("stroke",FSharpList<string>.Cons("initialPosition",FSharpList<string>.Cons("extendSpeed",FSharpList<string>.Cons("retractSpeed",FSharpList<string>.Cons("responseDelayNs",FSharpList<string>.Cons("ports",FSharpList<string>.Cons("sensorWidth",FSharpList<string>.Empty))))))))))),o);
        var pid=id("pneumatic.id",o["id"]);var jid=id("jointId",o["jointId"]);var valve=text("valve",o["valve"]);demand(ListModule.Contains(valve,FSharpList<string>.Cons("5_2_MONOSTABLE",FSharpList<string>.Cons("5_2_BISTABLE",FSharpList<string>.Cons("5_3_CLOSED_CENTER",FSharpList<string>.Empty)))),"Unsupported pneumatic valve");
        // Stroke and speeds must lie in (0, 100], the start position in [0, stroke], and the
        // sensor width below half the stroke. For a 0.2 stroke, the width must be under 0.1.
        var stroke=number("stroke",o["stroke"]);var initial=number("initialPosition",o["initialPosition"]);var extend=number("extendSpeed",o["extendSpeed"]);var retract=number("retractSpeed",o["retractSpeed"]);var sensor=number("sensorWidth",o["sensorWidth"]);demand(stroke>0.0&&stroke<=100.0&&initial>=0.0&&initial<=stroke&&extend>0.0&&extend<=100.0&&retract>0.0&&retract<=100.0&&sensor>=0.0&&sensor<stroke/2.0,"Invalid pneumatic stroke/speed/sensor interval");
        // 60000000000 ns is 60 s.
        var delay=ns("responseDelayNs",o["responseDelayNs"]);demand(delay<=60000000000L,"Pneumatic response delay exceeds 60s");
        // The ports object must map exactly the two input roles and the three output roles.
        var ports=obj("pneumatic ports",o["ports"]);exact("pneumatic ports",ListModule.Append(pneumaticInputs,pneumaticOutputs),ports);
        // Builds a map from role to port ID, checking each value as an identifier.
        var map=MapModule.OfSeq(SeqModule.Map(FSharpFunc<KeyValuePair<string,JsonNode>,Tuple<string,string>>.FromConverter(p=>new Tuple<string,string>(p.Key,id("port ID",p.Value))),ports));
        foreach(var r in pneumaticInputs){var _=checkPort(byPort,pid,PlantPortDirection.ActuatorInput,PlantPortType.PlantBoolType,FSharpList<PlantUnit>.Cons(PlantUnit.Unitless,FSharpList<PlantUnit>.Empty),r,map[r]);}
        foreach(var r in pneumaticOutputs){var _=checkPort(byPort,pid,PlantPortDirection.SensorOutput,r=="actualPosition"?PlantPortType.PlantFloat32Type:PlantPortType.PlantBoolType,r=="actualPosition"?FSharpList<PlantUnit>.Cons(PlantUnit.Metre,FSharpList<PlantUnit>.Cons(PlantUnit.Millimetre,FSharpList<PlantUnit>.Empty)):FSharpList<PlantUnit>.Cons(PlantUnit.Unitless,FSharpList<PlantUnit>.Empty),r,map[r]);}
        // Both commands may not default to true at once; both false is allowed here.
        demand(!safeCommand(byPort,map,"extend")||!safeCommand(byPort,map,"retract"),"Conflicting initial pneumatic commands");
        // For a bistable valve, exactly one of extend or retract must have a true safe value.
        if(valve=="5_2_BISTABLE"){demand(safeCommand(byPort,map,"extend")!=safeCommand(byPort,map,"retract"),"Bistable initial spool needs exactly one declared safe command");}
        // The solver reference is checked last, after all port checks have passed.
        return new PlantPneumatic(pid,jid,solver("PNEUMATIC_VALVE_STROKE",o["solver"]),valve,stroke,initial,extend,retract,delay,map,sensor);
      }),array("pneumatics",32,features["pneumatics"]));
      unique("pneumatic block ID",ListModule.Map(FSharpFunc<PlantPneumatic,string>.FromConverter(p=>p.id),pneumatics));unique("pneumatic joint ID",ListModule.Map(FSharpFunc<PlantPneumatic,string>.FromConverter(p=>p.jointId),pneumatics));
      // A cylinder joint may not share an ID with an existing axis, so no joint gets two writers.
      foreach(var p in pneumatics){demand(!ListModule.Exists(FSharpFunc<PlantAxis,bool>.FromConverter(a=>a.Id==p.jointId),axes),"Pneumatic joint already has an axis writer");}
      var conveyors=ListModule.Map(FSharpFunc<JsonNode,PlantConveyor>.FromConverter(node=>{
        var o=obj("conveyor",node);
        exact("conveyor",FSharpList<string>.Cons("id",FSharpList<string>.Cons("axisId",FSharpList<string>.Cons("solver",FSharpList<string>.Cons("length",FSharpList<string>.Cons("nextConveyor",FSharpList<string>.Cons("gatePort",FSharpList<string>.Cons("exitCountPort",FSharpList<string>.Cons("blockedPort",FSharpList<string>.Cons("friction",FSharpList<string>.Cons("internalStepNs",FSharpList<string>.Cons("products",FSharpList<string>.Cons("photoeyes",FSharpList<string>.Empty)))))))))))),o);
        var cid=id("conveyor.id",o["id"]);var axisId=id("axisId",o["axisId"]);var foundAxis=ListModule.TryFind(FSharpFunc<PlantAxis,bool>.FromConverter(a=>a.Id==axisId),axes);var axis=foundAxis!=null?foundAxis.Value:invalid<PlantAxis>("Unknown conveyor belt axis");
        // The belt's initial velocity must be non-negative, so the belt only runs forward.
        demand(axis.Kind.Equals(PlantJointKind.PrismaticJoint)&&axis.Unit.Equals(PlantUnit.Metre)&&axis.Velocity>=0.0,"Conveyor requires a forward SI linear belt axis");
        var length=number("length",o["length"]);var friction=number("friction",o["friction"]);demand(length>0.0&&length<=10000.0&&friction>=0.0&&friction<=2.0,"Invalid lane length or Coulomb coefficient");
        // Substeps per scan are ceil(periodNs / internalStep). A 10 ms period with a 1000 ns step
        // gives 10000 substeps, the most allowed; a 20 ms period with the same step gives 20000
        // and fails.
        var internalStep=ns("internalStepNs",o["internalStepNs"]);demand(internalStep>=1000L&&internalStep<=1000000L&&(periodNs+internalStep-1L)/internalStep<=10000L,"Internal step must be 1us..1ms and at most 10000 steps/scan");
        var gate=id("gatePort",o["gatePort"]);var exitCount=id("exitCountPort",o["exitCountPort"]);var blocked=id("blockedPort",o["blockedPort"]);
        // The exit count is an int32 sensor output; the gate is a bool actuator input with a safe
        // value.
        var gatePort=checkPort(byPort,cid,PlantPortDirection.ActuatorInput,PlantPortType.PlantBoolType,FSharpList<PlantUnit>.Cons(PlantUnit.Unitless,FSharpList<PlantUnit>.Empty),"gatePort",gate);var _exitCountPort=checkPort(byPort,cid,PlantPortDirection.SensorOutput,PlantPortType.PlantInt32Type,FSharpList<PlantUnit>.Cons(PlantUnit.Unitless,FSharpList<PlantUnit>.Empty),"exitCountPort",exitCount);var _blockedPort=checkPort(byPort,cid,PlantPortDirection.SensorOutput,PlantPortType.PlantBoolType,FSharpList<PlantUnit>.Cons(PlantUnit.Unitless,FSharpList<PlantUnit>.Empty),"blockedPort",blocked);
        // A product's position is its leading edge, so it covers [position - length, position],
        // and this range must lie within the lane. On a lane of length 2, a 0.3 long product needs
        // a position from 0.3 to 2.
        var products=ListModule.Map(FSharpFunc<JsonNode,PlantInitialProduct>.FromConverter(n=>{var p=obj("product",n);exact("product",FSharpList<string>.Cons("id",FSharpList<string>.Cons("position",FSharpList<string>.Cons("length",FSharpList<string>.Cons("mass",FSharpList<string>.Empty)))),p);var position=number("product.position",p["position"]);var len=number("product.length",p["length"]);var mass=number("product.mass",p["mass"]);demand(len>0.0&&len<=length&&position>=len&&position<=length&&mass>0.0&&mass<=1e9,"Invalid leading-edge product interval/mass");return new PlantInitialProduct(id("product.id",p["id"]),position,len,mass);}),array("products",128,o["products"]));
        var photoeyes=ListModule.Map(FSharpFunc<JsonNode,PlantPhotoeye>.FromConverter(n=>{var s=obj("photoeye",n);exact("photoeye",FSharpList<string>.Cons("id",FSharpList<string>.Cons("position",FSharpList<string>.Cons("outputPort",FSharpList<string>.Empty))),s);var position=number("photoeye.position",s["position"]);demand(position>=0.0&&position<=length,"Photoeye outside lane");var output=id("photoeye.outputPort",s["outputPort"]);var _=checkPort(byPort,cid,PlantPortDirection.SensorOutput,PlantPortType.PlantBoolType,FSharpList<PlantUnit>.Cons(PlantUnit.Unitless,FSharpList<PlantUnit>.Empty),"photoeye",output);return new PlantPhotoeye(id("photoeye.id",s["id"]),position,output);}),array("photoeyes",128,o["photoeyes"]));
        // Since exact requires the nextConveyor key, a JSON null value marks a lane with no
        // downstream conveyor.
        return new PlantConveyor(cid,axisId,solver("COULOMB_INELASTIC_1D",o["solver"]),length,o["nextConveyor"]==null?FSharpOption<string>.None:FSharpOption<string>.Some(id("nextConveyor",o["nextConveyor"])),gate,exitCount,blocked,friction,internalStep,products,photoeyes);
      }),array("conveyors",16,features["conveyors"]));
      unique("conveyor ID",ListModule.Map(FSharpFunc<PlantConveyor,string>.FromConverter(c=>c.id),conveyors));
      // Pneumatic and conveyor IDs share one namespace.
      unique("feature ID",ListModule.Append(ListModule.Map(FSharpFunc<PlantPneumatic,string>.FromConverter(p=>p.id),pneumatics),ListModule.Map(FSharpFunc<PlantConveyor,string>.FromConverter(c=>c.id),conveyors)));
      unique("product ID",ListModule.OfSeq(conveyors.SelectMany(c=>c.products.Select(p=>p.id))));
      // TailOrNull is null only for the empty list, so an empty conveyor list counts as zero
      // products.
      demand((conveyors.TailOrNull==null?0:conveyors.Sum(c=>c.products.Length))<=128,"Product resource budget exceeded");
      if(conveyors.TailOrNull!=null){demand(ListModule.Distinct(ListModule.OfSeq(conveyors.Select(c=>c.internalStepNs))).Length==1,"Connected transport uses one declared fixed internal step");}
      // Caps the work per scan: substeps times total products. With 10000 substeps, at most 10
      // products are allowed.
      if(conveyors.TailOrNull!=null){var internalCount=(periodNs+conveyors.Head.internalStepNs-1L)/conveyors.Head.internalStepNs;demand(internalCount*(conveyors.TailOrNull==null?0:conveyors.Sum(c=>c.products.Length))<=100000L,"Product/substep combined resource budget exceeded");}
      var byConveyor=MapModule.OfSeq(conveyors.Select(c=>Tuple.Create(c.id,c)));
      // Each conveyor may be named as a downstream target by at most one other conveyor.
      var targets=ListModule.Choose(FSharpFunc<PlantConveyor,FSharpOption<string>>.FromConverter(c=>c.nextConveyor),conveyors);unique("downstream target: merges are unsupported",targets);
      // walk follows the chain from c, rejecting unknown targets and repeated IDs. Every initial
      // product of c must fit every lane downstream of it, not only the next lane.
      foreach(var c in conveyors){
        // this also rejects cycles
        void walk(PlantConveyor current,FSharpSet<string> seen){demand(!seen.Contains(current.id),"Conveyor cycle is unsupported");if(current.nextConveyor!=null){var n=current.nextConveyor.Value;var found=MapModule.TryFind(n,byConveyor);var d=found!=null?found.Value:invalid<PlantConveyor>("Unknown downstream conveyor");foreach(var prod in c.products){demand(prod.length<=d.length,"Product cannot fit downstream lane");}walk(d,seen.Add(current.id));}}
        walk(c,SetModule.Empty<string>());
        var ordered=ListModule.SortBy(FSharpFunc<PlantInitialProduct,double>.FromConverter(p=>p.position),c.products);
        // After sorting by leading edge, each product must end before the next one's trailing edge
        // begins; touching is allowed. With A at 0.5 and B at 1.0 of length 0.4, B starts at 0.6,
        // so they pass.
        foreach(var w in ListModule.Pairwise(ordered)){demand(w.Item1.position<=w.Item2.position-w.Item2.length,"Initial products overlap");}
      }
      // Derived sensor IDs must also fit the 96-character identifier pattern. Because ".retracted"
      // adds 10 characters, a pneumatic ID longer than 86 characters fails here.
      unique("feature output writer",outputPortIds(pneumatics,conveyors));unique("feature sensor ID",sensorIds(pneumatics,conveyors));foreach(var s in sensorIds(pneumatics,conveyors)){demand(Regex.IsMatch(s,@"^\p{L}[\p{L}\p{N}_.-]{0,95}$"),"Derived pneumatic sensor ID exceeds the identifier contract");}
      return Tuple.Create(pneumatics,conveyors);
    }
  }
}
