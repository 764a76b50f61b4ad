/*
 * Applies string-valued configuration to control properties, either as a WPF data binding or as a
 * converted value. SetProperty sends a value wrapped in double braces to BindingDependencyProperty
 * and any other value to SetClrProperty. When no dependency property is found, the binding path
 * falls back to SetClrProperty using the DataContext's current value. SetClrProperty first offers
 * the value to a matching control builder, then to TrySetNormalProperty. That method converts the
 * text through PropertySetterCache for exact known types, or through ParseValue for enums, images,
 * brushes, fonts and numeric-constructor structs. Conversion failures end as a false return rather
 * than an exception.
 */
using DevExpress.Utils.Svg;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using WelleNo.Plugin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelleNo.Plugin.DataBinding
{
    /// <summary>
    /// Works on any control object through reflection by property name; the builder list is the
    /// only instance state and is handed to every static helper.
    /// </summary>
    internal class ControlPropertyBinding : IPropertyHandler
    {
        /// <summary>
        /// Null when the parameterless constructor is used; its only use is through
        /// null-conditional access, so a null list skips the builder step.
        /// </summary>
        private IEnumerable<IControlBuilder> provider;
        /// <summary>
        /// Without control builders; used where no builder-specific property applies (Mapper).
        /// </summary>
        public ControlPropertyBinding() : this(null) { }
        public ControlPropertyBinding(IEnumerable<IControlBuilder> provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Returns true only when the value was bound or assigned. Example: Property "Text" with
        /// Value "{{UserName}}" becomes BindingDependencyProperty(control, "TextProperty",
        /// "UserName", ...), while Value "Hello" becomes SetClrProperty(control, "Text", "Hello",
        /// ...).
        /// </summary>
        public bool SetProperty(object control, ControlProperty property)
        {
            string propertyName = property.Property;
            string value = property.Value;

            // Both markers must be present: "{{Name" stays literal text. A null value skips
            // binding and reaches SetClrProperty as null.
            if (value != null
                && value.StartsWith("{{", StringComparison.OrdinalIgnoreCase)
                && value.EndsWith("}}", StringComparison.OrdinalIgnoreCase))
            {
                // Replace strips every brace pair, not only the outer ones. The "Property" suffix
                // is appended to find the static dependency-property field by its naming
                // convention.
                return BindingDependencyProperty(control, propertyName + "Property", value.Replace("{{", "").Replace("}}", ""), provider);
            }
            else
            {
                return SetClrProperty(control, propertyName, value, provider);
            }
        }

        /// <summary>
        /// Binds dpName on ins to bindingPath, relative to the control's DataContext. Returns true
        /// after a successful SetBinding and false when the one-way retry was needed. Otherwise it
        /// returns the result of the one-time value copy at the end.
        /// </summary>
        private static bool BindingDependencyProperty(object ins, string dpName, string bindingPath, IEnumerable<IControlBuilder> provider)
        {
            // Starts as TwoWay with immediate source updates; the checks below switch it to OneWay
            // when the source or target side cannot be written.
            Binding binding = new Binding
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Path = new PropertyPath(bindingPath)
            };

            Type sourceType = ins.GetType();
            Type targetType = null;

            // Walks from the runtime type up to, but not including, object. Type.GetField without
            // FlattenHierarchy does not return public static fields declared on base types, where
            // most dependency-property fields live.
            while (sourceType != typeof(object))
            {
                // GetValue on a static field ignores the instance argument; a same-named field
                // that is not a DependencyProperty yields null and the walk continues.
                var dependProperty = sourceType.GetField(dpName)?.GetValue(ins) as DependencyProperty;

                if (dependProperty != null)
                {
                    // SetBinding is looked up on the runtime type, not on the level where the
                    // field was found.
                    var setBindMethod = ins.GetType().GetMethod("SetBinding", new Type[] { typeof(DependencyProperty), typeof(Binding) });

                    if (setBindMethod != null)
                    {
                        // When this level has a DataContext property, writability is judged on the
                        // source side. Only a plain property name equal to bindingPath is checked,
                        // so a dotted path or a null DataContext keeps TwoWay.
                        PropertyInfo prop = sourceType.GetProperty("DataContext");
                        if (prop != null)
                        {
                            object dataContext = ins.GetValue("DataContext");

                            var pathProperty = dataContext?.GetType().GetProperty(bindingPath);
                            if (pathProperty != default(PropertyInfo) && !pathProperty.CanWrite)
                            {
                                binding.Mode = BindingMode.OneWay;
                            }
                        }
                        else
                        {
                            // Without a DataContext property, the control's own CLR wrapper named
                            // after the dependency property decides: a read-only wrapper makes the
                            // binding OneWay.
                            var targetProperty = sourceType.GetProperty(dependProperty.Name);
                            if (targetProperty != default(PropertyInfo) && !targetProperty.CanWrite)
                            {
                                binding.Mode = BindingMode.OneWay;
                            }
                        }

                        try
                        {
                            // Reflection wraps any exception thrown by SetBinding in
                            // TargetInvocationException, which triggers the OneWay retry below.
                            setBindMethod.Invoke(ins, new object[] { dependProperty, binding });
                        }
                        catch (TargetInvocationException)
                        {
                            // 兼容一些自注册的DataContext属性， 如LayoutItem的DataContext
                            binding = new Binding
                            {
                                Mode = BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                Path = new PropertyPath(bindingPath)
                            };

                            // The retry has no catch of its own, so a second failure propagates to
                            // the caller; a OneWay binding attached here still reports false.
                            setBindMethod.Invoke(ins, new object[] { dependProperty, binding });
                            return false;
                        }


                        return true;
                    }
                }

                sourceType = sourceType.BaseType;
            }

            // Reached when no level declares the field or SetBinding is missing. The DataContext's
            // current value at bindingPath is read once and applied as text, so later source
            // changes are not reflected.
            object dataContextl = ins.GetValue("DataContext");
            if (dataContextl != null)
            {
                // A null value, or a ToString that returns null, leaves the property untouched and
                // returns false.
                string value = dataContextl.GetValue(bindingPath)?.ToString();
                if (value != null)
                {
                    // Strips the 8-character "Property" suffix added by SetProperty:
                    // "TextProperty" (12 characters) becomes "Text".
                    return SetClrProperty(ins, dpName.Substring(0, dpName.Length - 8), value, provider);
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the configured control builder the first chance, then falls back to reflection.
        /// The four listed exception types become false; exceptions of other types propagate.
        /// </summary>
        private static bool SetClrProperty(object ins, string propertyName, string value, IEnumerable<IControlBuilder> provider)
        {
            try
            {
                // A Tag holding a ControlItem selects the builder by ControlType; any other Tag
                // goes straight to reflection.
                object tag = ins.GetValue("Tag");
                if (tag is ControlItem controlItem)
                {
                    // 将参数传递给节点， 而不直接实例化， 方便一些需要用到这些参数的场合使用
                    if (provider?.LastOrDefault(p => p.CanCreateControlType == controlItem.ControlType)?.SetProperty(ins, propertyName, value) != true)
                    {
                        // A builder returning false, no matching builder and a null provider all
                        // give a non-true result and land here. LastOrDefault makes the last
                        // listed matching builder win.
                        return TrySetNormalProperty(ins, propertyName, value);
                    }

                    return true;
                }
                else
                {
                    return TrySetNormalProperty(ins, propertyName, value);
                }
            }
            catch (FormatException)
            {
                // invalid property
            }
            catch (ArgumentException)
            {
                // property can not write
            }
            catch (NotSupportedException)
            {
                // invalid property value
            }
            catch (System.IO.FileNotFoundException)
            {
                // image file not exists
            }

            return false;
        }

        /// <summary>
        /// Assigns a public property found on the runtime type. An exact-type entry in
        /// PropertySetterCache is used first; otherwise ParseValue converts the text, and its null
        /// result returns false. Every exception inside the try is swallowed, so conversion errors
        /// never reach SetClrProperty's catches.
        /// </summary>
        private static bool TrySetNormalProperty(object ins, string propertyName, string value)
        {
            PropertyInfo prop = ins.GetType().GetProperty(propertyName);
            if (prop != default(PropertyInfo))
            {
                try
                {
                    // Lookup is by exact PropertyType, so enum, Brush, ImageSource or Thickness
                    // properties miss the cache and go to ParseValue.
                    if (PropertySetterCache.TryGetValue(prop.PropertyType, out var action))
                    {
                        action(ins, propertyName, value);
                        return true;
                    }

                    object trueValue = ParseValue(value, prop.PropertyType);
                    if (trueValue == null)
                        return false;

                    ins.SetValue(propertyName, trueValue);

                    return true;
                }
                catch (Exception)
                {
                    //ignore value convertion error
                }
            }

            return false;
        }

        /// <summary>
        /// Maps an exact property type to a setter that parses the text and assigns it by name;
        /// filled once in the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<Type, Action<object, string, string>> PropertySetterCache { get; }
        static ControlPropertyBinding()
        {
            PropertySetterCache = new Dictionary<Type, Action<object, string, string>>();

            #region Content 字符串属性 Start

            // string and object properties receive the raw text unchanged.
            PropertySetterCache[typeof(string)] = (ins, propertyName, value) => ins.SetValue(propertyName, value);
            PropertySetterCache[typeof(object)] = (ins, propertyName, value) => ins.SetValue<object>(propertyName, value);

            #endregion


            #region 数字类型 转换 Start

            // These Parse overloads use the current culture, so "1.5" for a Double depends on the
            // decimal separator. Bad or out-of-range text throws, and TrySetNormalProperty
            // swallows it.
            PropertySetterCache[typeof(Int32)] = (ins, propertyName, value) => ins.SetValue(propertyName, Int32.Parse(value));
            // Nullable entries still parse, so an empty value throws rather than assigning null.
            PropertySetterCache[typeof(Int32?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Int32?)Int32.Parse(value));

            // Boolean.Parse accepts "True" or "False" in any letter case.
            PropertySetterCache[typeof(Boolean)] = (ins, propertyName, value) => ins.SetValue(propertyName, Boolean.Parse(value));
            PropertySetterCache[typeof(Boolean?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Boolean?)Boolean.Parse(value));

            PropertySetterCache[typeof(Int64)] = (ins, propertyName, value) => ins.SetValue(propertyName, Int64.Parse(value));
            PropertySetterCache[typeof(Int64?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Int64?)Int64.Parse(value));

            PropertySetterCache[typeof(Byte)] = (ins, propertyName, value) => ins.SetValue(propertyName, Byte.Parse(value));
            PropertySetterCache[typeof(Byte?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Byte?)Byte.Parse(value));

            PropertySetterCache[typeof(Int16)] = (ins, propertyName, value) => ins.SetValue(propertyName, Int16.Parse(value));
            PropertySetterCache[typeof(Int16?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Int16?)Int16.Parse(value));

            PropertySetterCache[typeof(Double)] = (ins, propertyName, value) => ins.SetValue(propertyName, Double.Parse(value));
            PropertySetterCache[typeof(Double?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Double?)Double.Parse(value));

            PropertySetterCache[typeof(Single)] = (ins, propertyName, value) => ins.SetValue(propertyName, Single.Parse(value));
            PropertySetterCache[typeof(Single?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Single?)Single.Parse(value));

            PropertySetterCache[typeof(Decimal)] = (ins, propertyName, value) => ins.SetValue(propertyName, Decimal.Parse(value));
            PropertySetterCache[typeof(Decimal?)] = (ins, propertyName, value) => ins.SetValue(propertyName, (Decimal?)Decimal.Parse(value));

            #endregion

            #region 复杂类型 转换

            // Dates go through CreateDateTime, which falls back to the current time instead of
            // throwing for most unreadable text.
            PropertySetterCache[typeof(DateTime)] = (ins, propertyName, value) => ins.SetValue(propertyName, CreateDateTime(value));
            PropertySetterCache[typeof(DateTime?)] = (ins, propertyName, value) => ins.SetValue<DateTime?>(propertyName, CreateDateTime(value));

            // Color
            PropertySetterCache[typeof(Color)] = (ins, propertyName, value) => ins.SetValue(propertyName, CreateColor(value));
            // Colors accept a Colors name, or hex digits in 3, 6 or 8-digit form with an optional
            // #; see CreateColor.
            PropertySetterCache[typeof(Color?)] = (ins, propertyName, value) => ins.SetValue<Color?>(propertyName, CreateColor(value));

            // GridLength
            PropertySetterCache[typeof(GridLength)] = (ins, propertyName, value) => ins.SetValue(propertyName, CreateGridLength(value));
            // Unrecognized text gives Auto rather than an error; see CreateGridLength.
            PropertySetterCache[typeof(GridLength?)] = (ins, propertyName, value) => ins.SetValue<GridLength?>(propertyName, CreateGridLength(value));

            #endregion
        }

        /// <summary>
        /// 转换参数， 尽量避免使用转换器， 减少代码量
        /// </summary>
        internal static object ParseValue(string value, Type ValueType)
        {
            // Checks run in this order and the first match wins. The result is null when no branch
            // can build a value, which TrySetNormalProperty treats as failure. Enum.Parse is
            // case-sensitive and throws on an unknown name.
            if (typeof(Enum).IsAssignableFrom(ValueType))
            {
                return Enum.Parse(ValueType, value);
            }
            else if (typeof(ImageSource).IsAssignableFrom(ValueType))
            {
                // Null for an empty path or a file that does not exist.
                return CreateImageSource(value);
            }
            else if (typeof(Brush).IsAssignableFrom(ValueType))
            {
                return CreateBrush(value);
            }
            else if (typeof(FontFamily).IsAssignableFrom(ValueType))
            {
                return new FontFamily(value);
            }
            // 扩展结构体类型构造方式， 判断是否支持这种构造函数
            else if (ValueType.IsValueType)
            {
                // Builds a struct from comma-separated numbers. For a Thickness, "1,2,3,4" splits
                // into four parts and selects a four-parameter constructor. Each part is parsed as
                // that parameter's type, giving Thickness(1,2,3,4).
                string[] values = value.Split(',');
                // Only the parameter count selects the constructor, taking the first one
                // GetConstructors returns with that count.
                var con = ValueType.GetConstructors().FirstOrDefault(p => p.GetParameters().Length == values.Length);
                if (con != null)
                {
                    var parms = con.GetParameters();
                    object[] a = new object[parms.Length];
                    for (int i = 0; i < parms.Length; i++)
                    {
                        // Parsing uses the current culture; a part that fails, or a parameter of
                        // any other type, stops the loop.
                        if (parms[i].ParameterType == typeof(double) && double.TryParse(values[i], out double dbl))
                        {
                            a[i] = dbl;
                        }
                        else if (parms[i].ParameterType == typeof(int) && int.TryParse(values[i], out int num))
                        {
                            a[i] = num;
                        }
                        else if (parms[i].ParameterType == typeof(float) && float.TryParse(values[i], out float flt))
                        {
                            a[i] = flt;
                        }
                        else if (parms[i].ParameterType == typeof(byte) && byte.TryParse(values[i], out byte bnum))
                        {
                            a[i] = bnum;
                        }
                        else if (parms[i].ParameterType == typeof(long) && long.TryParse(values[i], out long lnum))
                        {
                            a[i] = lnum;
                        }
                        else
                        {
                            // Leaves this and every later slot null, which the All check below
                            // turns into a null result.
                            break;
                        }
                    }

                    // Every slot must be filled; a struct with no constructor of the right count
                    // also ends as null.
                    if (a.All(p => p != null))
                        return Activator.CreateInstance(ValueType, a);
                }
            }

            return null;
        }

        /// <summary>
        /// "120" gives 120 pixels, "auto" or "Auto" gives Auto, "2.5*" gives 2.5 star and "*" gives
        /// 1 star; any other text gives Auto.
        /// </summary>
        private static GridLength CreateGridLength(string value)
        {
            // The pattern is not anchored, so a star part anywhere is found: "x3*" matches "3*"
            // and gives 3 star.
            Regex IsProportionalRegx = new Regex("[0-9]{0,}([.][0-9]{1,}){0,1}[*]");
            // Tried first, so a bare number is always pixels; parsing uses the current culture.
            if (double.TryParse(value, out double doubleValue))
                return new GridLength(doubleValue, GridUnitType.Pixel);

            if (value == "Auto" || value == "auto")
                return GridLength.Auto;

            Match match = IsProportionalRegx.Match(value);
            if (match.Success)
                return new GridLength(match.Value == "*" ? 1 : double.Parse(match.Value.Replace("*", "")), GridUnitType.Star);

            return GridLength.Auto;
        }

        /// <summary>
        /// Tries DateTime.TryParse first, then compact digit forms read by fixed positions: 8
        /// characters as yyyyMMdd and 14 as yyyyMMddHHmmss. An unreadable field or any other length
        /// returns DateTime.Now. Digits forming an impossible date pass the int checks but make the
        /// DateTime constructor throw, and TrySetNormalProperty swallows that.
        /// </summary>
        private static DateTime CreateDateTime(string value)
        {
            if (DateTime.TryParse(value, out DateTime result))
                return result;

            if (value.Length == 8)
            {
                if (!int.TryParse(value.Substring(0, 4), out int year))
                    return DateTime.Now;
                if (!int.TryParse(value.Substring(4, 2), out int month))
                    return DateTime.Now; ;
                if (!int.TryParse(value.Substring(6, 2), out int day))
                    return DateTime.Now;

                return new DateTime(year, month, day);
            }
            else if (value.Length == 14)
            {
                if (!int.TryParse(value.Substring(0, 4), out int year))
                    return DateTime.Now;
                if (!int.TryParse(value.Substring(4, 2), out int month))
                    return DateTime.Now; ;
                if (!int.TryParse(value.Substring(6, 2), out int day))
                    return DateTime.Now;
                if (!int.TryParse(value.Substring(8, 2), out int hour))
                    return DateTime.Now;
                if (!int.TryParse(value.Substring(10, 2), out int minute))
                    return DateTime.Now;
                if (!int.TryParse(value.Substring(12, 2), out int second))
                    return DateTime.Now;

                return new DateTime(year, month, day, hour, minute, second);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Builds a solid brush from a colour name or hex digits; empty text and unsupported
        /// lengths give a brush made with no arguments. Example: "#FF8000" loses its # and gives
        /// alpha 255, red 255, green 128, blue 0.
        /// </summary>
        private static Brush CreateBrush(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return new SolidColorBrush();

            // 标记#， 因为没有彩色模式， 所以忽略
            if (value.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(1);

            // Text with any non-hex character is looked up as a Colors property name, ignoring
            // case, so "red" gives Colors.Red. A name that matches nothing falls through to the
            // length checks, where byte.Parse throws FormatException.
            string hexStr = "abcdefABCDEF0123456789";
            if (value.Any(p => !hexStr.Contains(p)))
            {
                var propInfo = typeof(Colors).GetProperties().FirstOrDefault(p => p.Name.Equals(value, StringComparison.OrdinalIgnoreCase));
                if (propInfo != null)
                {
                    return new SolidColorBrush((Color)propInfo.GetValue(null));
                }
            }

            if (value.Length == 6)
            {
                // RGB模式
                return new SolidColorBrush(Color.FromArgb(
                    255,
                    byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)
                ));
            }
            else if (value.Length == 8)
            {
                // ARGB模式
                return new SolidColorBrush(Color.FromArgb(
                    byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(6, 2), System.Globalization.NumberStyles.HexNumber)
                ));
            }
            else if (value.Length == 3)
            {
                // The short form doubles each digit: "F80" becomes FF, 88, 00, that is 255, 136, 0
                // with full alpha.
                return new SolidColorBrush(Color.FromArgb(
                    255,
                    byte.Parse(value[0].ToString() + value[0].ToString(), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value[1].ToString() + value[1].ToString(), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value[2].ToString() + value[2].ToString(), System.Globalization.NumberStyles.HexNumber)
                ));
            }

            return new SolidColorBrush();
        }

        /// <summary>
        /// Same parsing rules as CreateBrush but returns the Color itself; empty or unsupported
        /// text gives a Color made with no arguments.
        /// </summary>
        private static Color CreateColor(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return new Color();

            // 标记#， 因为没有彩色模式， 所以忽略
            if (value.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(1);

            string hexStr = "abcdefABCDEF0123456789";
            if (value.Any(p => !hexStr.Contains(p)))
            {
                var propInfo = typeof(Colors).GetProperties().FirstOrDefault(p => p.Name.Equals(value, StringComparison.OrdinalIgnoreCase));
                if (propInfo != null)
                {
                    return (Color)propInfo.GetValue(null);
                }
            }

            // Six digits get alpha 255; eight digits are read alpha first, so "80FF0000" is alpha
            // 128 with red 255.
            if (value.Length == 6)
            {
                // RGB模式
                return Color.FromArgb(
                    255,
                    byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)
                );
            }
            else if (value.Length == 8)
            {
                // ARGB模式
                return Color.FromArgb(
                    byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value.Substring(6, 2), System.Globalization.NumberStyles.HexNumber)
                );
            }
            else if (value.Length == 3)
            {
                return Color.FromArgb(
                    255,
                    byte.Parse(value[0].ToString() + value[0].ToString(), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value[1].ToString() + value[1].ToString(), System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(value[2].ToString() + value[2].ToString(), System.Globalization.NumberStyles.HexNumber)
                );
            }

            return new Color();
        }

        /// <summary>
        /// Resolves a relative path against the application base directory. An .svg file is
        /// rendered through the DevExpress SVG renderer at the image's own width and height; any
        /// other existing file is loaded as a BitmapImage. Empty text or a file that does not exist
        /// gives null, which ParseValue passes on as a failed conversion.
        /// </summary>
        private static ImageSource CreateImageSource(string imagePath)
        {
            ImageSource image = null;

            if (string.IsNullOrWhiteSpace(imagePath))
                return image;

            if (!System.IO.Path.IsPathRooted(imagePath))
            {
                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                imagePath = System.IO.Path.Combine(basePath, imagePath);
            }

            if (System.IO.File.Exists(imagePath))
            {
                if (imagePath.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
                {
                    ImageSource imgsrc = null;

                    SvgImage svg = SvgImage.FromFile(imagePath);

                    System.Windows.Size svgSize = new System.Windows.Size(svg.Width, svg.Height);
                    imgsrc = WpfSvgRenderer.CreateImageSource(svg, svgSize, new WpfSvgPalette(), "", true, true);

                    image = imgsrc;
                }
                else
                {
                    // A file BitmapImage cannot decode throws, and TrySetNormalProperty swallows
                    // the exception.
                    image = new BitmapImage(new Uri(imagePath));
                }
            }

            return image;
        }
    }
}
