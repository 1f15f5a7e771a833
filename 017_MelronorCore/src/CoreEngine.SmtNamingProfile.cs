/*
 * Checks the naming rules of a parsed SDF project and collects every problem as a Diagnostic,
 * returned as an F# list in the order found. The project name, then each product and its fields,
 * then each system with its members and flows are passed to validateIdent, each with a fresh
 * case-insensitive set for its kind and scope. Product fields are also compared across products
 * for matching spelling and DataType, and flow names are checked against an index of all system
 * names built before any system is walked. The small sealed classes below are function objects:
 * string predicates that capture a name, and wrappers that take curried arguments one at a time.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melronor.Core
{
public static partial class CoreEngine
{
  public static Microsoft.FSharp.Collections.FSharpList<Diagnostic> validateSmtNamingProfile(SdfDocument sdf)
  {
    // Diagnostics from every check are appended here in walk order, so project and product
    // findings come before system findings in the returned list.
    List<Diagnostic> diags = new List<Diagnostic>();
    // Every dotted scope below starts with the project name, e.g. project "Plant" and product
    // "Pump" give the scope "Plant.Pump".
    string projectCanon = sdf.Project.Name;

    // The project header and the product declarations are checked in separate name sets.
    // Product dimension names stay product-scoped; a field shared across products must
    // use one spelling and one DataType.
    HashSet<string> projectSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    // The project name is given as both scope and identifier, and its set is separate from the
    // product set, so a product named like the project is not tracked in the same set.
    validateIdent(diags, "Project", projectCanon, projectSeen, projectCanon, true);
    HashSet<string> productsSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    // Maps a field name, ignoring case, to the first spelling seen, its DataType and the product
    // that declared it (Item1, Item2, Item3); it spans all products so later declarations are
    // compared against that first one.
    Dictionary<string, Tuple<string, string, string>> productFieldCasingByName = new Dictionary<string, Tuple<string, string, string>>(StringComparer.OrdinalIgnoreCase);
    for (var products = sdf.Project.Products; !products.IsEmpty; products = products.Tail)
    {
      ProductDecl p = products.Head;
      // Scope for this product's fields and the prefix of their diagnostic locations, e.g.
      // "Plant.Pump" gives "Plant.Pump.Speed".
      string productCanon = string.Concat(projectCanon, ".", p.Name);
      validateIdent(diags, "Product", projectCanon, productsSeen, p.Name, true);
      // A new set per product: the same field name in two products is checked here only within
      // each product, and across products by the dictionary instead.
      HashSet<string> fieldsSeenInProduct = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var fields = p.Fields; !fields.IsEmpty; fields = fields.Tail)
      {
        ProductField f = fields.Head;
        string rawName = f.Name;
        // The prefix test is ordinal and case-sensitive and removes its eight characters: "exclude
        // Speed " becomes "Speed", while "Exclude Speed" keeps its text and is only trimmed.
        string dimFieldName = (rawName.StartsWith("exclude ", StringComparison.Ordinal)
                                ? rawName.Substring(8).Trim()
                                : rawName.Trim());
        string productFieldCanon = dimFieldName;
        validateIdent(diags, "ProductField", productCanon, fieldsSeenInProduct, productFieldCanon, true);
        // The DataType compared across products is whatever dun returns for the declared TypeName.
        string dataType = dun(f.TypeName);
        Tuple<string, string, string> existing = null;
        // The dictionary's comparer ignores case, so "speed" finds an entry stored as "Speed".
        if (productFieldCasingByName.TryGetValue(productFieldCanon, out existing))
        {
          // DataTypes are compared ignoring case; a different type goes to the else branch and is
          // reported whatever the spelling.
          if (string.Equals(existing.Item2, dataType, StringComparison.OrdinalIgnoreCase))
          {
            string priorName = existing.Item3;
            string priorExported = existing.Item1;
            // The spelling test is ordinal. Example: "Speed" recorded from product "Pump", then
            // "speed" in product "Fan" with the same type gives two differences and one SMT-E004;
            // the same spelling, or a repeat in the recorded product, adds nothing here.
            if (!string.Equals(priorExported, productFieldCanon) && !string.Equals(priorName, p.Name))
            {
              diags.Add(new Diagnostic("SMT-E004", "SMT-IDENT-1", "error", string.Concat(productCanon, ".", productFieldCanon), 1, 1, 1, 1, string.Concat("Product field '", productFieldCanon, "' in product '", p.Name, "' differs only in casing from '", priorExported, "' in product '", priorName, "'"), "Use identical spelling and casing for shared Product fields across all products."));
            }
          }
          else
          {
            // Reports both DataTypes and both products so the two declarations can be found, e.g.
            // "Speed" as int in "Pump" and as real in "Fan".
            string priorType = existing.Item2;
            string priorName = existing.Item3;
            string priorExported = existing.Item1;
            diags.Add(new Diagnostic("SMT-E004", "SMT-IDENT-1", "error", string.Concat(productCanon, ".", productFieldCanon), 1, 1, 1, 1, string.Concat("Product field '", productFieldCanon, "' (matching '", priorExported, "') declares inconsistent DataType '", dataType, "' in product '", p.Name, "' vs '", priorType, "' in product '", priorName, "'"), "Unify the field's DataType across all Product declarations in the project."));
          }
        }
        else
        {
          // Only the first declaration is stored; matches are never written back, so each later
          // product is compared against that first spelling and type.
          productFieldCasingByName[productFieldCanon] = new Tuple<string, string, string>(productFieldCanon, dataType, p.Name);
        }
      }
    }

    // SystemName is carried as System; FlowName as Flow within SMT.
    Dictionary<string, string> systemByNameCase = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    for (var systems = sdf.Project.Systems; !systems.IsEmpty; systems = systems.Tail)
    {
      SystemDecl s = systems.Head;
      string systemName = dul(s.Name);
      // The first spelling wins: systems "Line" then "LINE" leave one entry, "Line".
      if (!systemByNameCase.ContainsKey(systemName))
      {
        systemByNameCase[systemName] = systemName;
      }
    }
    // A second pass over the systems: the index above is already complete, so a flow in an early
    // system is also checked against systems declared after it.
    HashSet<string> systemSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    for (var systems = sdf.Project.Systems; !systems.IsEmpty; systems = systems.Tail)
    {
      SystemDecl r = systems.Head;
      // The raw system name is used as the identifier and in the dotted scope, e.g. "Plant.Line1".
      string systemLocalCanon = r.Name;
      string smtSystemName = string.Concat(projectCanon, ".", systemLocalCanon);
      validateIdent(diags, "System", projectCanon, systemSeen, systemLocalCanon, true);
      // Each member kind gets its own set per system, so a Variable and an Api with the same name
      // are not placed in the same set, nor are two systems' Variables.
      HashSet<string> variablesSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var variables = r.Variables; !variables.IsEmpty; variables = variables.Tail)
      {
        VariableDecl v = variables.Head;
        validateIdent(diags, "Variable", smtSystemName, variablesSeen, v.Name, true);
      }
      HashSet<string> observesSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var observes = r.Observes; !observes.IsEmpty; observes = observes.Tail)
      {
        ObserveDecl o = observes.Head;
        validateIdent(diags, "Observe", smtSystemName, observesSeen, o.Name, true);
      }
      HashSet<string> apisSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var apis = r.Apis; !apis.IsEmpty; apis = apis.Tail)
      {
        ApiDecl y = apis.Head;
        validateIdent(diags, "Api", smtSystemName, apisSeen, y.Name, true);
      }
      HashSet<string> systemMutexesSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var mutexes = r.ZoneMutexes; !mutexes.IsEmpty; mutexes = mutexes.Tail)
      {
        ZoneMutexDecl m = mutexes.Head;
        validateIdent(diags, "ZoneMutex", smtSystemName, systemMutexesSeen, m.Name, true);
      }
      HashSet<string> systemWorksSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var works = r.Works; !works.IsEmpty; works = works.Tail)
      {
        WorkDecl w = works.Head;
        validateIdent(diags, "Work", smtSystemName, systemWorksSeen, w.Name, true);
      }
      // Flows are tracked per system; each flow then gets its own scope for its mutexes and works,
      // separate from the system-level sets above.
      HashSet<string> flowsSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (var flows = r.Flows; !flows.IsEmpty; flows = flows.Tail)
      {
        FlowDecl fl = flows.Head;
        // Scope for this flow's members and the location of its diagnostics, e.g.
        // "Plant.Line1.Fill".
        string flowSmtName = string.Concat(smtSystemName, ".", fl.Name);
        validateIdent(diags, "Flow", smtSystemName, flowsSeen, fl.Name, true);

        string systemNameCasePrior = null;
        // The lookup ignores case, so flow "line1" in any system, including system "Line1" itself,
        // raises SMT-E003 naming the stored system spelling.
        if (systemByNameCase.TryGetValue(fl.Name, out systemNameCasePrior))
        {
          diags.Add(new Diagnostic("SMT-E003", "SMT-IDENT-1", "error", flowSmtName, 1, 1, 1, 1, string.Concat("Flow name '", fl.Name, "' in system '", systemLocalCanon, "' collides case-insensitively with System '", systemNameCasePrior, "' in SMT"), "Rename the Flow or System so SystemName and FlowName are disjoint case-insensitively."));
        }
        // Flow-level mutexes and works use fresh sets under the flow's scope, so a name used at
        // system level and again in a flow is checked in different sets.
        HashSet<string> flowMutexesSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        for (var flowMutexes = fl.ZoneMutexes; !flowMutexes.IsEmpty; flowMutexes = flowMutexes.Tail)
        {
          ZoneMutexDecl fm = flowMutexes.Head;
          validateIdent(diags, "ZoneMutex", flowSmtName, flowMutexesSeen, fm.Name, true);
        }
        HashSet<string> flowWorksSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        for (var flowWorks = fl.Works; !flowWorks.IsEmpty; flowWorks = flowWorks.Tail)
        {
          WorkDecl fwRaw = flowWorks.Head;
          validateIdent(diags, "Work", flowSmtName, flowWorksSeen, fwRaw.Name, true);
        }
      }
    }
    // The list keeps the order in which the diagnostics were added.
    return Microsoft.FSharp.Collections.SeqModule.ToList<Diagnostic>(diags);
  }

  /// <summary>
  /// Predicate that is true when its argument equals the captured name ignoring case, e.g. "API"
  /// against "Api".
  /// </summary>
  [Serializable]
  internal sealed class ca : FSharpFunc<string, bool>
  {
    public string @name;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ca(string @name)
    {
      this.@name = @name;
    }
    public override bool Invoke(string k)
    {
      return string.Equals(k, @name, StringComparison.OrdinalIgnoreCase);
    }
  }
  /// <summary>
  /// Predicate that is true when the captured name begins with the argument ignoring case, e.g.
  /// name "ApiSpeed" with "api" gives true, "Speed" gives false.
  /// </summary>
  [Serializable]
  internal sealed class cc : FSharpFunc<string, bool>
  {
    public string @name;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cc(string @name)
    {
      this.@name = @name;
    }
    public override bool Invoke(string pfx)
    {
      return @name.StartsWith(pfx, StringComparison.OrdinalIgnoreCase);
    }
  }
  /// <summary>
  /// Same test as ca: argument equals the captured name ignoring case.
  /// </summary>
  [Serializable]
  internal sealed class cd : FSharpFunc<string, bool>
  {
    public string @name;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cd(string @name)
    {
      this.@name = @name;
    }
    public override bool Invoke(string k)
    {
      return string.Equals(k, @name, StringComparison.OrdinalIgnoreCase);
    }
  }
  /// <summary>
  /// Same test as ca: argument equals the captured name ignoring case.
  /// </summary>
  [Serializable]
  internal sealed class ce : FSharpFunc<string, bool>
  {
    public string @name;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ce(string @name)
    {
      this.@name = @name;
    }
    public override bool Invoke(string k)
    {
      return string.Equals(k, @name, StringComparison.OrdinalIgnoreCase);
    }
  }
  /// <summary>
  /// Same test as cc: the captured name starts with the argument ignoring case.
  /// </summary>
  [Serializable]
  internal sealed class cf : FSharpFunc<string, bool>
  {
    public string @name;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cf(string @name)
    {
      this.@name = @name;
    }
    public override bool Invoke(string pfx)
    {
      return @name.StartsWith(pfx, StringComparison.OrdinalIgnoreCase);
    }
  }
  /// <summary>
  /// Passes the last string argument to the function already given its first argument by ci.
  /// </summary>
  [Serializable]
  internal sealed class cg : FSharpFunc<string, string>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cg(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(string arg20)
    {
      return this.clo2.Invoke(arg20);
    }
  }
  /// <summary>
  /// Takes two curried string arguments one at a time: the first goes to the wrapped function and
  /// the resulting function is wrapped in cg, which receives the second.
  /// </summary>
  [Serializable]
  internal sealed class ci : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ci(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
      return new cg(clo2);
    }
  }
  /// <summary>
  /// Passes the int argument to the function already given its string argument by ck.
  /// </summary>
  [Serializable]
  internal sealed class cj : FSharpFunc<int, string>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> clo2;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cj(FSharpFunc<int, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(int arg20)
    {
      return this.clo2.Invoke(arg20);
    }
  }
  /// <summary>
  /// Takes a string then an int: the string goes to the wrapped function and the resulting function
  /// is wrapped in cj to await the int.
  /// </summary>
  [Serializable]
  internal sealed class ck : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> clo1;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ck(FSharpFunc<string, FSharpFunc<int, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<int, string> Invoke(string arg10)
    {
      FSharpFunc<int, string> clo2 = this.clo1.Invoke(arg10);
      return new cj(clo2);
    }
  }
  /// <summary>
  /// Final step of the co and cn chain: passes the fourth string argument to the wrapped function.
  /// </summary>
  [Serializable]
  internal sealed class cm : FSharpFunc<string, string>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo4;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cm(FSharpFunc<string, string> clo4)
    {
      this.clo4 = clo4;
    }
    public override string Invoke(string arg40)
    {
      return this.clo4.Invoke(arg40);
    }
  }
  /// <summary>
  /// Third step of the chain: applies one string argument and wraps the rest in cm.
  /// </summary>
  [Serializable]
  internal sealed class cn : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo3;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cn(FSharpFunc<string, FSharpFunc<string, string>> clo3)
    {
      this.clo3 = clo3;
    }
    public override FSharpFunc<string, string> Invoke(string arg30)
    {
      FSharpFunc<string, string> clo4 = this.clo3.Invoke(arg30);
      return new cm(clo4);
    }
  }
  /// <summary>
  /// Second step of the chain: applies one string argument and wraps the rest in cn, which wraps
  /// cm, so three more Invoke calls reach the inner function.
  /// </summary>
  [Serializable]
  internal sealed class co : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal co(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
    {
      this.clo2 = clo2;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
    {
      FSharpFunc<string, FSharpFunc<string, string>> clo3 = this.clo2.Invoke(arg20);
      return new cn(clo3);
    }
  }
  [Serializable]
  internal sealed partial class cp : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    /// <summary>
    /// Holds a function taking four curried string arguments and returning a string.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal cp(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
    {
      this.clo1 = clo1;
    }
  }
}
}
