/*
 * A property handler that resolves "{{DynamicResource key}}" and "{{StaticResource key}}" values
 * against the language ResourceDictionary for the current thread culture, replacing property.Value
 * with the text it finds. Dynamic references are also recorded in
 * Localization.LocalizationControls, which maps each control to the properties it bound with a
 * bare key. SetProperty returns false on every path.
 */
using WelleNo.Plugin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace WelleNo.Plugin.DataBinding
{
    internal class LocalizationPropertyHandler : IPropertyHandler
    {
        private ILocalization provider;

        public LocalizationPropertyHandler(ILocalization provider)
        {
            this.provider = provider;
        }

        public bool SetProperty(object control, ControlProperty property)
        {
            // Values not wrapped in double braces pass through unchanged.
            if (property.Value.StartsWith("{{", StringComparison.OrdinalIgnoreCase) && property.Value.EndsWith("}}", StringComparison.OrdinalIgnoreCase))
            {
                int resStart = property.Value.IndexOf("{{DynamicResource ");
                if (resStart > -1)
                {
                    // The dictionary is picked by its Source ending in the culture name plus
                    // ".xaml"; for example, culture zh-CN selects one whose source ends with
                    // "zh-CN.xaml". If none matches, the value is left as it is.
                    string code = Thread.CurrentThread.CurrentCulture.Name + ".xaml";

                    ResourceDictionary res = provider.Languages.FirstOrDefault(p => p.Source.OriginalString.EndsWith(code, StringComparison.Ordinal));
                    if (res == null)
                    {
                        return false;
                    }
                    // 18 is the length of "{{DynamicResource " including the space, and the last
                    // two characters "}}" are trimmed next, so "{{DynamicResource Title}}" yields
                    // "Title".
                    string txtKey = property.Value.Substring(resStart + 18);
                    txtKey = txtKey.Substring(0, txtKey.Length - 2);

                    // The control is registered before the lookup, so a key missing from the
                    // dictionary is still recorded; repeated calls for the same control append
                    // further entries.
                    if (Localization.LocalizationControls.TryGetValue(control, out List<ControlProperty> val))
                    {
                        val.Add(new ControlProperty { Property = property.Property, Value = txtKey });
                    }
                    else
                    {
                        Localization.LocalizationControls[control] = [new ControlProperty { Property = property.Property, Value = txtKey }];
                    }

                    // If the key is missing, the raw "{{…}}" text stays in property.Value.
                    if (res.Contains(txtKey))
                    {
                        property.Value = res[txtKey].ToString();
                    }

                    return false;
                }
                resStart = property.Value.IndexOf("{{StaticResource ");
                if (resStart > -1)
                {
                    string code = Thread.CurrentThread.CurrentCulture.Name + ".xaml";

                    ResourceDictionary res = provider.Languages.FirstOrDefault(p => p.Source.OriginalString.EndsWith(code, StringComparison.Ordinal));
                    if (res == null)
                    {
                        return false;
                    }
                    // 17 is the length of "{{StaticResource " including the space. Static
                    // references are only resolved, not recorded in LocalizationControls.
                    string txtKey = property.Value.Substring(resStart + 17);
                    txtKey = txtKey.Substring(0, txtKey.Length - 2);
                    if (res.Contains(txtKey))
                    {
                        property.Value = res[txtKey].ToString();
                    }
                }
            }
            return false;
        }
    }
}
