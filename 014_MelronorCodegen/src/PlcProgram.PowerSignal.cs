/*
 * Defines the record-style values that describe a wired diagram inside PlcProgram, along with
 * small function objects that search and build it. A Wire joins a named port on one node to a
 * named port on another along a route of points. A Power block takes a list of (node id, port
 * name) sources, and a Signal block takes a single such source; both also carry a right edge and a
 * height. All three types get F# structural equality, hashing and ordering, so values with equal
 * fields compare equal and hash alike. The closures hold lookup keys or shared node and wire lists
 * so that list searches and wiring helpers such as ConnectSources can later be called with only
 * the per-call arguments.
 */
namespace Melronor.Codegen {
  public static partial class PlcProgram {

    internal sealed partial class Wire : global::System.IEquatable<global::Melronor.Codegen.PlcProgram.Wire>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.PlcProgram.Wire>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// The field index ties each property to its position in the record, and F# reflection and %A
      /// printing use that position. To returns the target node id.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal int To {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return ToNode;
        }
      }
      /// <summary>
      /// Name of the port on the source node that this wire leaves from; both equality overloads
      /// and the hash compare it as a string.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal string FromPort {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return FromPortName;
        }
      }
      /// <summary>
      /// Name of the port on the target node where this wire arrives.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal string ToPort {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return ToPortName;
        }
      }
      /// <summary>
      /// Route is an F# list of points, so it takes part in equality, hashing and ordering element
      /// by element.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Point> Points {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return Route;
        }
      }
      /// <summary>
      /// DynamicDependency keeps every field and property of the type when the assembly is trimmed,
      /// because %A printing and structural comparison reach them by reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.PlcProgram.Wire))]
      internal Wire(int from, int to, string fromPort, string toPort, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Point> points) {
        FromNode = @from;
        ToNode = to;
        FromPortName = fromPort;
        ToPortName = toPort;
        Route = points;
      }
      /// <summary>
      /// %+A prints the record with its field names and nested values, including the whole route
      /// list, so long routes give long strings.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Wire, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Wire, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.Wire>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Null sorts before any wire, and two nulls are equal; when both are present, the
      /// field-by-field ordering is handed to PlcProgram.CompareWires.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.PlcProgram.Wire obj) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            return PlcProgram.CompareWires(this, obj, null);
          } else {
            return 1;
          }
        } else {
          if ((object)(obj) != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// The cast throws InvalidCastException when obj is not a Wire; a null obj passes the cast
      /// and takes the "other is null" branch, which returns 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((global::Melronor.Codegen.PlcProgram.Wire)obj);
      }
      /// <summary>
      /// Same null ordering as the typed overload, but the supplied comparer is passed to
      /// CompareWiresWithComparer, so nested values such as route points are ordered by that
      /// comparer.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.Codegen.PlcProgram.Wire other = (global::Melronor.Codegen.PlcProgram.Wire)obj;
        if ((object)(this) != null) {
          if ((global::Melronor.Codegen.PlcProgram.Wire)obj != null) {
            return PlcProgram.CompareWiresWithComparer(comp, this, other, null);
          } else {
            return 1;
          }
        } else {
          if ((global::Melronor.Codegen.PlcProgram.Wire)obj != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// Each field is mixed in with the step hash = seed + (fieldHash + (hash &lt;&lt; 6) + (hash
      /// &gt;&gt; 2)), starting from 0 and running in reverse field order: route, to-port,
      /// from-port, to-node, from-node. Equal wires therefore hash alike, and changing the order or
      /// the seed changes every hash value.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if ((object)(this) != null) {
          int hash = 0;
          // The route list is hashed through the supplied comparer, so the list's elements decide
          // this part of the hash. With hash still 0, the shift terms are 0 and the result is just
          // seed + route hash.
          hash = -1640531527 + (Route.GetHashCode(comp) + ((hash <<
           6) + (hash >> 2)));
          // A null port name adds 0 instead of calling GetHashCode, so wires with missing port
          // names can still be hashed.
          int toPortSeed = -1640531527;
          var portName = ToPortName;
          int toPortHash;
          if (portName == null) {
            toPortHash = 0;
          } else {
            toPortHash = portName.GetHashCode();
          }
          hash = toPortSeed + (toPortHash + ((hash << 6) + (hash >> 2)));
          int fromPortSeed = -1640531527;
          portName = FromPortName;
          int fromPortHash;
          if (portName == null) {
            fromPortHash = 0;
          } else {
            fromPortHash = portName.GetHashCode();
          }
          hash = fromPortSeed + (fromPortHash + ((hash << 6) + (hash >> 2)));
          // The node ids are integers and are added directly as their own hash. For example,
          // ToNode 7 adds 7 on top of the shifted running value.
          hash = -1640531527 + (ToNode + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (FromNode + ((hash << 6) + (hash >> 2)));
          return hash;
        } else {
          return 0;
        }
      }
      /// <summary>
      /// Uses F#'s generic equality comparer, so hashing matches the structural Equals overloads
      /// below.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Checks the fields in order: from-node, to-node, from-port, to-port, then route. It stops
      /// at the first mismatch, so the integer checks run before any string or list comparison.
      /// </summary>
      internal bool Equals(global::Melronor.Codegen.PlcProgram.Wire obj, global::System.Collections.IEqualityComparer comp) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            if (FromNode == obj.FromNode) {
              if (ToNode == obj.ToNode) {
                // Static string.Equals compares by ordinal and treats two null names as equal, so
                // it is used instead of calling an instance method on a value that may be null.
                if (string.Equals(FromPortName, obj.FromPortName)) {
                  if (string.Equals(ToPortName, obj.ToPortName)) {
                    // Only the route is compared through the supplied comparer; the node ids and
                    // port names above ignore it.
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Point> ownRoute =
                     Route;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Point> otherRoute = obj.Route;
                    return ownRoute.Equals(otherRoute, comp);
                  } else {
                    return false;
                  }
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          // Reached only when this is null: the result is true exactly when the other wire is also
          // null.
          return (object)(obj) == null;
        }
      }
      /// <summary>
      /// An obj that is not a Wire, or is null, becomes null through "as", and the result is false
      /// without comparing any fields.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        global::Melronor.Codegen.PlcProgram.Wire self = this;
        global::Melronor.Codegen.PlcProgram.Wire other = (obj)
         as global::Melronor.Codegen.PlcProgram.Wire;
        if ((global::Melronor.Codegen.PlcProgram.Wire)other != null) {
          return self.Equals(other, comp);
        } else {
          return false;
        }
      }
      /// <summary>
      /// Same field order as the comparer overload, but the route is compared with F#'s
      /// equivalence-relation generic equality instead of a supplied comparer. This is the equality
      /// used by the IEquatable interface and by Equals(object).
      /// </summary>
      public bool Equals(global::Melronor.Codegen.PlcProgram.Wire obj) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            if (FromNode == obj.FromNode) {
              if (ToNode == obj.ToNode) {
                if (string.Equals(FromPortName, obj.FromPortName)) {
                  if (string.Equals(ToPortName, obj.ToPortName)) {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Point>>(Route, obj.Route);
                  } else {
                    return false;
                  }
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return (object)(obj) == null;
        }
      }
      /// <summary>
      /// A non-Wire or null argument gives false; otherwise the typed Equals decides.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::Melronor.Codegen.PlcProgram.Wire other = (obj)
         as global::Melronor.Codegen.PlcProgram.Wire;
        if ((global::Melronor.Codegen.PlcProgram.Wire)other != null) {
          return Equals(other);
        } else {
          return false;
        }
      }
    }

    /// <summary>
    /// Power is a record holding the list of (node id, port name) sources that feed a block, plus
    /// the block's right edge and height. Its equality, hashing and ordering are written out below
    /// and use exactly these three fields.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Power : global::System.IEquatable<global::Melronor.Codegen.PlcProgram.Power>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.PlcProgram.Power>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// An F# list of tuples, so an empty list is a valid value and compares and hashes as an
      /// empty list.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> SourceItems;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int RightEdge;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int BoxHeight;
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> Sources {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return SourceItems;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal int Right {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return RightEdge;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal int Height {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return BoxHeight;
        }
      }
      /// <summary>
      /// DynamicDependency keeps all fields and properties when trimming, because reflection-based
      /// printing and comparison reach them.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.PlcProgram.Power))]
      internal Power(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> sources, int right, int height) {
        SourceItems = sources;
        RightEdge = right;
        BoxHeight = height;
      }
      /// <summary>
      /// Prints the whole record, including every source tuple, in F# structured format.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Power, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Power, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.Power>("%+A")).Invoke(this);
      }
      /// <summary>
      /// The order is lexicographic: the sources list first, then RightEdge, then BoxHeight, and
      /// each later field only breaks a tie. For example, with equal sources and right edges 120
      /// against 80, the right-edge step returns 1 and height is never read.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.PlcProgram.Power obj) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            int sourcesOrder;
            global::System.Collections.IComparer comparer =
             global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> ownSources = SourceItems;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> otherSources = obj.SourceItems;
            // The list is compared element by element with F#'s generic comparer, so tuples order
            // by node id and then by port name, and a shorter list that is a prefix of a longer
            // one sorts first.
            sourcesOrder = ownSources.CompareTo(otherSources, comparer);
            if (sourcesOrder < 0) {
              return sourcesOrder;
            } else {
              if (sourcesOrder > 0) {
                return sourcesOrder;
              } else {
                comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int rightOrder;
                int ownValue = RightEdge;
                int otherValue = obj.RightEdge;
                // (a > b) - (a < b) gives exactly -1, 0 or 1 and cannot overflow, unlike a - b.
                // For example, 80 against 120 gives 0 - 1 = -1.
                rightOrder = (ownValue > otherValue ? 1 : 0) - (ownValue < otherValue ? 1 : 0);
                if (rightOrder < 0) {
                  return rightOrder;
                } else {
                  if (rightOrder > 0) {
                    return rightOrder;
                  } else {
                    comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    ownValue = BoxHeight;
                    otherValue = obj.BoxHeight;
                    // This is the last tiebreaker, so two Powers with equal sources, right edge
                    // and height return 0.
                    return (ownValue > otherValue ? 1 : 0) - (ownValue < otherValue ? 1 : 0);
                  }
                }
              }
            }
          } else {
            // A present value sorts after null.
            return 1;
          }
        } else {
          if ((object)(obj) != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// Throws InvalidCastException for a non-Power argument; null is cast through and sorts
      /// before this value.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((global::Melronor.Codegen.PlcProgram.Power)obj);
      }
      /// <summary>
      /// Same lexicographic order as the typed overload, but the sources list is compared with the
      /// caller's comparer rather than F#'s generic one.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.Codegen.PlcProgram.Power other = (global::Melronor.Codegen.PlcProgram.Power)obj;
        if ((object)(this) != null) {
          if ((global::Melronor.Codegen.PlcProgram.Power)obj != null) {
            int sourcesOrder;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> ownSources = SourceItems;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> otherSources = other.SourceItems;
            sourcesOrder = ownSources.CompareTo(otherSources, comp);
            if (sourcesOrder < 0) {
              return sourcesOrder;
            } else {
              if (sourcesOrder > 0) {
                return sourcesOrder;
              } else {
                int rightOrder;
                int ownValue = RightEdge;
                int otherValue = other.RightEdge;
                rightOrder = (ownValue > otherValue ? 1 : 0) - (ownValue < otherValue ? 1 : 0);
                if (rightOrder < 0) {
                  return rightOrder;
                } else {
                  if (rightOrder > 0) {
                    return rightOrder;
                  } else {
                    ownValue = BoxHeight;
                    otherValue = other.BoxHeight;
                    return (ownValue > otherValue ? 1 : 0) - (ownValue < otherValue ? 1 : 0);
                  }
                }
              }
            }
          } else {
            return 1;
          }
        } else {
          if ((global::Melronor.Codegen.PlcProgram.Power)obj != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// Mixes the fields in reverse order (height, right edge, sources) with the same seeded
      /// shift-and-add step as Wire. Fields that are equal under Equals therefore always produce
      /// equal hashes.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if ((object)(this) != null) {
          int hash = 0;
          // Starting from hash 0, the first step is just seed + BoxHeight. For example, a height
          // of 40 gives seed + 40.
          hash = -1640531527 + (BoxHeight + (
           (hash << 6) + (hash >> 2)));
          hash = -1640531527 + (RightEdge + ((hash
           << 6) + (hash >> 2)));
          // The sources list is hashed through the supplied comparer, which walks every tuple.
          hash = -1640531527 + (SourceItems.GetHashCode(comp) + ((
           hash << 6) + (hash >> 2)));
          return hash;
        } else {
          return 0;
        }
      }
      /// <summary>
      /// Uses F#'s generic equality comparer so the result matches structural equality.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// The sources list is compared first, through the supplied comparer, and then the two
      /// integer fields. Any mismatch returns false at once.
      /// </summary>
      internal bool Equals(global::Melronor.Codegen.PlcProgram.Power obj, global::System.Collections.IEqualityComparer comp) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> ownSources =
             SourceItems;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> otherSources = obj.SourceItems;
            if (ownSources.Equals(otherSources, comp)) {
              if (RightEdge == obj.RightEdge) {
                return BoxHeight == obj.BoxHeight;
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return (object)(obj) == null;
        }
      }
      /// <summary>
      /// A null argument or one that is not a Power gives false without comparing fields.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        global::Melronor.Codegen.PlcProgram.Power self = this;
        global::Melronor.Codegen.PlcProgram.Power other = (obj)
         as global::Melronor.Codegen.PlcProgram.Power;
        if ((global::Melronor.Codegen.PlcProgram.Power)other != null) {
          return self.Equals(other, comp);
        } else {
          return false;
        }
      }
      /// <summary>
      /// Same field order as the comparer overload, but the sources use F#'s equivalence-relation
      /// generic equality. This overload backs IEquatable and Equals(object).
      /// </summary>
      public bool Equals(global::Melronor.Codegen.PlcProgram.Power obj) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            // The list is equal only when it has the same length and the tuples at each position
            // are equal (node id and then port name).
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>>(SourceItems, obj.SourceItems)) {
              if (RightEdge == obj.RightEdge) {
                return BoxHeight == obj.BoxHeight;
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return (object)(obj) == null;
        }
      }
      /// <summary>
      /// Delegates to the typed Equals when obj is a Power, and returns false otherwise.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::Melronor.Codegen.PlcProgram.Power other = (obj)
         as global::Melronor.Codegen.PlcProgram.Power;
        if ((global::Melronor.Codegen.PlcProgram.Power)other != null) {
          return Equals(other);
        } else {
          return false;
        }
      }
    }

    /// <summary>
    /// Signal is a record for a block fed by a single (node id, port name) source, with a right
    /// edge and height like Power. Its equality and hashing handle the source tuple's two parts
    /// directly.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Signal : global::System.IEquatable<global::Melronor.Codegen.PlcProgram.Signal>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.PlcProgram.Signal>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// Tuple of source node id and port name; hashing and the comparer-based Equals read Item1
      /// and Item2 directly, so this must not be null there.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Tuple<int, string> SourceEndpoint;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int RightEdge;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int BoxHeight;
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal global::System.Tuple<int, string> Source {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return SourceEndpoint;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal int Right {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return RightEdge;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal int Height {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get {
          return BoxHeight;
        }
      }
      /// <summary>
      /// DynamicDependency keeps all fields and properties when trimming, for reflection-based
      /// printing and comparison.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.PlcProgram.Signal))]
      internal Signal(global::System.Tuple<int, string> source, int right, int height) {
        SourceEndpoint = source;
        RightEdge = right;
        BoxHeight = height;
      }
      /// <summary>
      /// Prints the record with its field names in F# structured format.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Signal, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Signal, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.PlcProgram.Signal>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Null sorts first and two nulls are equal; the ordering between non-null values is handed
      /// to PlcProgram.CompareSignals.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.PlcProgram.Signal obj) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            return PlcProgram.CompareSignals(this, obj, null);
          } else {
            return 1;
          }
        } else {
          if ((object)(obj) != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// Throws InvalidCastException for a non-Signal argument.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((global::Melronor.Codegen.PlcProgram.Signal)obj);
      }
      /// <summary>
      /// When this is present, the whole comparison, including a null obj, is handed to
      /// CompareSignalToObject, which receives both the raw object and the cast value.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.Codegen.PlcProgram.Signal other = (global::Melronor.Codegen.PlcProgram.Signal)obj;
        if ((object)(this) != null) {
          return PlcProgram.CompareSignalToObject(this, obj, other, null);
        } else {
          if ((global::Melronor.Codegen.PlcProgram.Signal)obj != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// Mixes height, then right edge, then the source tuple, using the same seeded shift-and-add
      /// step as the other records. The tuple's hash is computed inline rather than through the
      /// comparer.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if ((object)(this) != null) {
          int hash = 0;
          hash = -1640531527 + (BoxHeight + ((hash << 6) +
           (hash >> 2)));
          hash = -1640531527 + (RightEdge + ((hash << 6) +
           (hash >> 2)));
          int sourceSeed = -1640531527;
          global::System.Tuple<int, string> source = SourceEndpoint;
          int sourceId = source.Item1;
          string sourcePin = source.Item2;
          // idHash is sourceId * 33 written as a shift plus an add. For example, id 3 gives (3 <<
          // 5) + 3 = 99.
          int idHash = (sourceId << 5) + sourceId;
          int pinHash;
          if (sourcePin == null) {
            pinHash = 0;
          } else {
            pinHash = sourcePin.GetHashCode();
          }
          // The id and pin hashes are combined with XOR before mixing. For example, id 3 with a
          // null pin gives 99 ^ 0 = 99.
          hash = sourceSeed + ((idHash ^ pinHash) + ((hash << 6) + (hash >> 2)));
          return hash;
        } else {
          return 0;
        }
      }
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// The source tuple is compared part by part (node id, then port name by ordinal string
      /// equality), then the right edge and the height. The supplied comparer is not consulted,
      /// because every field here is an int or a string.
      /// </summary>
      internal bool Equals(global::Melronor.Codegen.PlcProgram.Signal obj, global::System.Collections.IEqualityComparer comp) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            global::System.Tuple<int, string> ownSource = SourceEndpoint;
            global::System.Tuple<int, string> otherSource = obj.SourceEndpoint;
            int ownId = ownSource.Item1;
            string ownPin = ownSource.Item2;
            int otherId = otherSource.Item1;
            string otherPin = otherSource.Item2;
            bool sameSource;
            // The port name is compared only when the ids match, so a cheap integer mismatch
            // short-circuits the string check.
            if (ownId == otherId) {
              sameSource = string.Equals(ownPin, otherPin);
            } else {
              sameSource = false;
            }
            if (sameSource) {
              if (RightEdge == obj.RightEdge) {
                return BoxHeight == obj.BoxHeight;
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return (object)(obj) == null;
        }
      }
      /// <summary>
      /// A null argument or one that is not a Signal gives false.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        global::Melronor.Codegen.PlcProgram.Signal self = this;
        global::Melronor.Codegen.PlcProgram.Signal other = (obj)
         as global::Melronor.Codegen.PlcProgram.Signal;
        if ((global::Melronor.Codegen.PlcProgram.Signal)other != null) {
          return self.Equals(other, comp);
        } else {
          return false;
        }
      }
      /// <summary>
      /// Same field order as the comparer overload, but the source tuple goes through F#'s generic
      /// equality as one value.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.PlcProgram.Signal obj) {
        if ((object)(this) != null) {
          if ((object)(obj) != null) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Tuple<int, string>>(SourceEndpoint, obj.SourceEndpoint)) {
              if (RightEdge == obj.RightEdge) {
                return BoxHeight == obj.BoxHeight;
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return (object)(obj) == null;
        }
      }
      /// <summary>
      /// Delegates to the typed Equals for a Signal argument and returns false otherwise.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::Melronor.Codegen.PlcProgram.Signal other = (obj)
         as global::Melronor.Codegen.PlcProgram.Signal;
        if ((global::Melronor.Codegen.PlcProgram.Signal)other != null) {
          return Equals(other);
        } else {
          return false;
        }
      }
    }

    [global::System.Serializable]
    internal sealed partial class NodeIdPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Node, bool> {
      /// <summary>
      /// Node id captured when the predicate is built; the predicate tests nodes against this id.
      /// </summary>
      public int id;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NodeIdPredicate(int id) {
        this.id = id;
      }
    }

    [global::System.Serializable]
    internal sealed class NodeEqualityPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Node, bool> {
      /// <summary>
      /// Reference node whose nodeId is captured; Invoke reads node.nodeId on every call, so node
      /// must not be null.
      /// </summary>
      public global::Melronor.Codegen.PlcProgram.Node node;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NodeEqualityPredicate(global::Melronor.Codegen.PlcProgram.Node node) {
        this.node = node;
      }
      public override bool Invoke(global::Melronor.Codegen.PlcProgram.Node n) {
        // Matches by id alone, so a different Node object with the same nodeId also counts as a
        // match.
        return n.nodeId == node.nodeId;
      }
    }

    [global::System.Serializable]
    internal sealed class TargetPortMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Port, bool> {
      /// <summary>
      /// Port name to search for; a null here matches only ports whose name is also null.
      /// </summary>
      public string targetPort;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TargetPortMatcher(string targetPort) {
        this.targetPort = targetPort;
      }
      public override bool Invoke(global::Melronor.Codegen.PlcProgram.Port p) {
        // Ordinal comparison: names that differ only in letter case do not match.
        return string.Equals(p.portName, targetPort);
      }
    }

    /// <summary>
    /// Holds a name and selects ports whose portName equals it, with the same null and ordinal
    /// rules as TargetPortMatcher.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PortNameMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Port, bool> {
      public string name;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PortNameMatcher(string name) {
        this.name = name;
      }
      public override bool Invoke(global::Melronor.Codegen.PlcProgram.Port p) {
        return string.Equals(p.portName, name);
      }
    }

    /// <summary>
    /// Selects a wire by both endpoints: source node and port, then target node and port. All four
    /// must match, so a wire between the same nodes but on other ports is not selected.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WireMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Wire, bool> {
      public int source;
      public int target;
      public string targetPort;
      /// <summary>
      /// actualPort is compared with the wire's FromPortName, while targetPort is compared with its
      /// ToPortName.
      /// </summary>
      public string actualPort;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WireMatcher(int source, int target, string targetPort, string actualPort) {
        this.source = source;
        this.target = target;
        this.targetPort = targetPort;
        this.actualPort = actualPort;
      }
      public override bool Invoke(global::Melronor.Codegen.PlcProgram.Wire w) {
        // Integer node checks run before each string check, so most non-matching wires are
        // rejected without comparing strings.
        if (w.FromNode == source) {
          if (string.Equals(w.FromPortName, actualPort)) {
            if (w.ToNode == target) {
              return string.Equals(w.ToPortName, targetPort);
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      }
    }

    /// <summary>
    /// A closure taking three arguments at once (sources, target node, pin) that holds the node
    /// list, the wire list and the rail value, so callers pass only the per-call arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SourceWiringInvoker : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>, int, string, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// The same List instances given at construction are handed on to ConnectSources on every
      /// call.
      /// </summary>
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes;
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires;
      public int rail;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceWiringInvoker(global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires, int rail) {
        this.nodes = nodes;
        this.wires = wires;
        this.rail = rail;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>> sources, int target, string pin) {
        PlcProgram.ConnectSources(nodes, wires, rail, sources, target, pin);
        // F# represents unit as null at runtime, so returning null is the normal unit result.
        return null;
      }
    }

    /// <summary>
    /// A two-argument closure that builds a Port from an index and a name. It captures nothing, so
    /// one shared Instance is enough.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PortFactory : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, global::Melronor.Codegen.PlcProgram.Port> {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PortFactory() { }
      public override global::Melronor.Codegen.PlcProgram.Port Invoke(int i, string name) {
        // The third argument grows by 26 per index from a base of 68. For example, index 0 gives
        // 68 and index 2 gives 68 + 52 = 120; the second argument is always 0.
        return new global::Melronor.Codegen.PlcProgram.Port(name, 0, 68 + i * 26);
      }
      /// <summary>
      /// A single shared instance, since the closure holds no state.
      /// </summary>
      internal static readonly global::Melronor.Codegen.PlcProgram.PortFactory Instance = new global::Melronor.Codegen.PlcProgram.PortFactory();
    }

    [global::System.Serializable]
    internal sealed partial class SignalBlockBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, int, int, global::Melronor.Codegen.PlcProgram.Signal> {
      /// <summary>
      /// Function called with unit to get an integer id; its result can change between calls, so
      /// the builder does not store it as a fixed value.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int rail;
      /// <summary>
      /// Sequence of (node id, port name) tuples held alongside the node list, the wire list and
      /// the rail for the builder's calls.
      /// </summary>
      public global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>> enable;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SignalBlockBuilder(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires, int rail, global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>> enable) {
        this.nextId = nextId;
        this.nodes = nodes;
        this.wires = wires;
        this.rail = rail;
        this.enable = enable;
      }
    }
  }
}
