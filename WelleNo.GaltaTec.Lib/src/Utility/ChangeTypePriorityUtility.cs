/*
 * Orders change-type names by their place in a fixed priority list, in Chinese or English
 * depending on the current culture when an instance is created.
 */
using WelleNo.Plugin.Extension;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class ChangeTypePriorityUtility : IComparer<string>
    {
        /// <summary>
        /// 变更类型优先级列表
        /// </summary>
        public string[] B_typeOfAlternative { get; } =
            CultureInfo.CurrentCulture.Name.Contains("zh") ? new[] { "弃点", "废点", "增点", "移点", "介质变更", "其他" } : new[] { "Abandoned", "Abolished", "New point", "Movement", "Media Change", "Others" };

        public int Compare(string x, string y)
        {
            // Compares the positions IndexOf finds for the two names, so "New point" (2) sorts
            // before "Movement" (3).
            return B_typeOfAlternative.IndexOf(p => p == x).CompareTo(B_typeOfAlternative.IndexOf(p => p == y));
        }
    }
}
