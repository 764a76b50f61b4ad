using System;
using System.Collections.Generic;
using System.Windows;
using WelleNo.Plugin;

namespace WelleNo.Tests.GaltaTecScreens2
{
    /// <summary>
    /// An ILocalization whose strings are their keys. Under Mono it loads through tests/WpfTypes, which
    /// supplies the ResourceDictionary its other members name; they are not called.
    /// </summary>
    internal sealed class KeyLocalization : ILocalization
    {
        public IEnumerable<ResourceDictionary> Languages => throw new NotSupportedException();
        public event EventHandler LanguageChanged { add { } remove { } }
        public string CurrentLanguageName => "zh-CN";
        public ResourceDictionary CurrentLanguage => throw new NotSupportedException();
        public string GetString(string key) => key;
        public bool ChangeLocalization(ResourceDictionary langRes) => throw new NotSupportedException();
    }
}
