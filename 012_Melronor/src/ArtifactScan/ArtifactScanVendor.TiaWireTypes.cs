namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        internal abstract partial class TiaWireSrc : global::System.IEquatable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSrc>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSrc>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            internal partial class WPinDebugView
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public int uid
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._obj._uid;
                    }
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string pin
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._obj._pin;
                    }
                }
            }
        }

        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal abstract class TiaWireSink : global::System.IEquatable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TiaWireSink()
            {
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal static global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink NewSPin(int _uid, string _pin)
            {
                return new global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin(_uid, _pin);
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool IsSPin
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal static global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink NewSIdent(int _uid)
            {
                return new global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent(_uid);
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool IsSIdent
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    int _tag;
                    if (this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                    {
                        _tag = 1;
                    }
                    else
                    {
                        _tag = 0;
                    }
                    return _tag;
                }
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink>("%+A")).Invoke(this);
            }

            public int CompareTo(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tagc;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped = this;
                        if (objTyped is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc = 1;
                        }
                        else
                        {
                            tagc = 0;
                        }
                        int tagc_2;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_2 = obj;
                        if (objTyped_2 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_2 = 1;
                        }
                        else
                        {
                            tagc_2 = 0;
                        }
                        if (tagc == tagc_2)
                        {
                            if (this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin x_2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin y = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)obj;
                                global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                int uid = x_2._uid;
                                int uid_2 = y._uid;
                                int num_2 = (uid > uid_2 ? 1 : 0) - (uid < uid_2 ? 1 : 0);
                                if (num_2 < 0)
                                {
                                    return num_2;
                                }
                                else
                                {
                                    if (num_2 > 0)
                                    {
                                        return num_2;
                                    }
                                    else
                                    {
                                        comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                        return global::System.String.CompareOrdinal(x_2._pin, y._pin);
                                    }
                                }
                            }
                            else
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent x_3 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent y_1 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)obj;
                                global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                int uid_3 = x_3._uid;
                                int uid_4 = y_1._uid;
                                int num_6 = (uid_3 > uid_4 ? 1 : 0) - (uid_3 < uid_4 ? 1 : 0);
                                return num_6;
                            }
                        }
                        else
                        {
                            return tagc - tagc_2;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            public int CompareTo(object obj)
            {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped = this;
                return objTyped.CompareTo((global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink)obj);
            }

            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink)obj;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink _this = this;
                if (_this != null)
                {
                    if ((object)objTyped != null)
                    {
                        int tagc_3;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_3 = _this;
                        if (objTyped_3 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_3 = 1;
                        }
                        else
                        {
                            tagc_3 = 0;
                        }
                        int tagc_4;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_4 = objTyped;
                        if (objTyped_4 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_4 = 1;
                        }
                        else
                        {
                            tagc_4 = 0;
                        }
                        if (tagc_3 == tagc_4)
                        {
                            if (_this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin _this_P = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)_this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin objTyped_P = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)objTyped;
                                int _uid = _this_P._uid;
                                int _uid_2 = objTyped_P._uid;
                                int num = (_uid > _uid_2 ? 1 : 0) - (_uid < _uid_2 ? 1 : 0);
                                if (num < 0)
                                {
                                    return num;
                                }
                                else
                                {
                                    if (num > 0)
                                    {
                                        return num;
                                    }
                                    else
                                    {
                                        return global::System.String.CompareOrdinal(_this_P._pin, objTyped_P._pin);
                                    }
                                }
                            }
                            else
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent _this_I = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)_this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent objTyped_I = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)objTyped;
                                int _uid_3 = _this_I._uid;
                                int _uid_4 = objTyped_I._uid;
                                int num_3 = (_uid_3 > _uid_4 ? 1 : 0) - (_uid_3 < _uid_4 ? 1 : 0);
                                return num_3;
                            }
                        }
                        else
                        {
                            return tagc_3 - tagc_4;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if ((object)objTyped != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int _tag;
                    _tag = 0;
                    if (this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)
                    {
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin _this_P = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)this;
                        _tag = 0;
                        int num_2 = -1640531527;
                        string _pin = _this_P._pin;
                        int num_3;
                        if (_pin != null)
                        {
                            num_3 = _pin.GetHashCode();
                        }
                        else
                        {
                            num_3 = 0;
                        }
                        _tag = num_2 + (num_3 + ((_tag << 6) + (_tag >> 2)));
                        _tag = -1640531527 + (_this_P._uid + ((_tag << 6) + (_tag >> 2)));
                        return _tag;
                    }
                    else
                    {
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent _this_I = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)this;
                        _tag = 1;
                        _tag = -1640531527 + (_this_I._uid + ((_tag << 6) + (_tag >> 2)));
                        return _tag;
                    }
                }
                else
                {
                    return 0;
                }
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tagc_5;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_5 = this;
                        if (objTyped_5 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_5 = 1;
                        }
                        else
                        {
                            tagc_5 = 0;
                        }
                        int tagc_6;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_6 = obj;
                        if (objTyped_6 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_6 = 1;
                        }
                        else
                        {
                            tagc_6 = 0;
                        }
                        if (tagc_5 == tagc_6)
                        {
                            if (this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin x_2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin y = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)obj;
                                if (x_2._uid == y._uid)
                                {
                                    return global::System.String.Equals(x_2._pin, y._pin);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent x_3 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent y_1 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)obj;
                                return x_3._uid == y_1._uid;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj == null;
                }
            }

            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped = this;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_7 = obj as global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink;
                if (objTyped_7 != null)
                {
                    global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_8 = objTyped;
                    return objTyped_8.Equals(objTyped_7, comp);
                }
                else
                {
                    return false;
                }
            }

            public bool Equals(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tagc_7;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_9 = this;
                        if (objTyped_9 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_7 = 1;
                        }
                        else
                        {
                            tagc_7 = 0;
                        }
                        int tagc_8;
                        global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_10 = obj;
                        if (objTyped_10 is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)
                        {
                            tagc_8 = 1;
                        }
                        else
                        {
                            tagc_8 = 0;
                        }
                        if (tagc_7 == tagc_8)
                        {
                            if (this is global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin x_2 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin y = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin)obj;
                                if (x_2._uid == y._uid)
                                {
                                    return global::System.String.Equals(x_2._pin, y._pin);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent x_3 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)this;
                                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent y_1 = (global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent)obj;
                                return x_3._uid == y_1._uid;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj == null;
                }
            }

            public sealed override bool Equals(object obj)
            {
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped = this;
                global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink objTyped_11 = obj as global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink;
                if (objTyped_11 != null)
                {
                    return objTyped.Equals(objTyped_11);
                }
                else
                {
                    return false;
                }
            }

            [global::System.Serializable]
            [global::System.Runtime.CompilerServices.SpecialName]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.PinSinkView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class SPin : global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly int _uid;
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _pin;

                [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink))]
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal SPin(int _uid, string _pin)
                {
                    this._uid = _uid;
                    this._pin = _pin;
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal int uid
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._uid;
                    }
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal string pin
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._pin;
                    }
                }
            }

            [global::System.Serializable]
            [global::System.Runtime.CompilerServices.SpecialName]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.IdentSinkView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class SIdent : global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly int _uid;

                [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink))]
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal SIdent(int _uid)
                {
                    this._uid = _uid;
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal int uid
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._uid;
                    }
                }
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            internal class PinSinkView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin _obj;

                [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink))]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public PinSinkView(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SPin obj)
                {
                    this._obj = obj;
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public int uid
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._obj._uid;
                    }
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string pin
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._obj._pin;
                    }
                }
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            internal class IdentSinkView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent _obj;

                [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink))]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public IdentSinkView(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSink.SIdent obj)
                {
                    this._obj = obj;
                }

                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public int uid
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this._obj._uid;
                    }
                }
            }
        }

        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed partial class TiaFlgNetUnit : global::System.IEquatable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaFlgNetUnit>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaFlgNetUnit>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpMap<int, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec> AccessSpecs;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec> PartList;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, string>, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSrc> PinSourceMap;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, string>, global::Microsoft.FSharp.Collections.FSharpList<int>> IdentSinkMap;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            internal global::Microsoft.FSharp.Collections.FSharpMap<int, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec> Accesses
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.AccessSpecs;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec> PartsInOrder
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.PartList;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            internal global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, string>, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSrc> PinSources
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.PinSourceMap;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            internal global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, string>, global::Microsoft.FSharp.Collections.FSharpList<int>> IdentSinksByPin
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.IdentSinkMap;
                }
            }

            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.TiaFlgNetUnit))]
            internal TiaFlgNetUnit(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaAccessSpec> accesses, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaPartSpec> partsInOrder, global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, string>, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaWireSrc> pinSources, global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, string>, global::Microsoft.FSharp.Collections.FSharpList<int>> identSinksByPin)
            {
                this.AccessSpecs = accesses;
                this.PartList = partsInOrder;
                this.PinSourceMap = pinSources;
                this.IdentSinkMap = identSinksByPin;
            }

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaFlgNetUnit, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.TiaFlgNetUnit, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.ArtifactScan.ArtifactScanVendor.TiaFlgNetUnit>("%+A")).Invoke(this);
            }
        }
    }
}
