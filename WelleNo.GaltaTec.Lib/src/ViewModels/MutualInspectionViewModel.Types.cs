/*
 * Defines sampling card types labelled with Chinese display text and a private set of coordinate
 * unit options. It also provides an extension that turns any enum value into its Description text,
 * and a plain holder pairing a unit symbol with a unit name.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PWMIS.Core.Extensions;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Services;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
        private enum CoordinateUnit
        {
            Unit_Distance,
            Unit_Longit_latit,
            Unit_Degree_Minute_Second
        }

        /// <summary>
        /// GetDescription returns each member's Description text as its label; None is labelled as
        /// an unknown type.
        /// </summary>
        public enum CardType
        {
            [Description("水系沉积物采样记录卡")]
            cardRegionGeoWaSed,
            [Description("土壤采样记录卡")]
            cardGeochesoilmeas,
            [Description("岩石采样记录卡")]
            cardGeocherockmeas,
            [Description("重砂采样记录卡")]
            cardGeocheHMCmeas,
            [Description("未知类型")]
            None
        }
    }

    internal static class EnumExtensions
    {
        public static string GetDescription(this Enum val)
        {
            // The field is found by the value's name, so the value must match a declared member to
            // have its attribute read.
            var attribute = Attribute.GetCustomAttribute(val.GetType().GetField(val.ToString()), typeof(DescriptionAttribute));
            // A member without a Description attribute yields its own name instead.
            return attribute == null ? val.ToString() : ((DescriptionAttribute)attribute).Description;
        }
    }

    public class GeoExcel
    {
        public string Unit_SYM { get; set; }

        public string Unit_Name { get; set; }
    }
}
