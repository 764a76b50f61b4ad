/*
 * WPF converter that shows a data-dictionary field or table name in the current UI language. It
 * loads the DataDictionaryOther and DataDictionarySurveyMethods rows and matches the value against
 * their Chinese or English field and table names. It returns the English form when the culture
 * name lacks "zh" and the Chinese form otherwise. A value not found in the dictionaries is looked
 * up among the values of the loaded language resource dictionaries and translated by key. Anything
 * else is returned unchanged, and ConvertBack runs the same mapping.
 */
using Newtonsoft.Json;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Converters
{
    //数据字典转换
    class LangConvertert : DependencyObject,System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// When true, every Convert call reloads both dictionary tables, so rows changed after the
        /// converter was created are picked up.
        /// </summary>
        public bool AutoUpdateDictionary { get; set; }
        private readonly ILocalization localization;
        private IReadOnlyList<DataDictionaryOther> dataDictionaryOthers; //其他查询表数据字典
        private IReadOnlyList<DataDictionarySurveyMethods> dataDictionarySurveyMethods; //调查方法查询表数据字典

        public LangConvertert()
        {
            // The class derives from DependencyObject so it can pass itself to GetIsInDesignMode.
            // In the designer the constructor stops here, leaving localization and both lists
            // unset.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            localization = AppHost.Current.PluginProvider.Get<ILocalization>();

            #region 初始化 字典字段查询表

            // At this point AutoUpdateDictionary still holds its default false, because property
            // setters run only after the constructor; so both tables are always loaded here.
            if (!AutoUpdateDictionary)
            {
                var others = AppHost.Current.PluginProvider.Get<IDataDictionaryOther>();
                dataDictionaryOthers = others.GetAll();
                var surveyMethods = AppHost.Current.PluginProvider.Get<IDataDictionarySurveyMethods>();
                dataDictionarySurveyMethods = surveyMethods.GetAll();
            }

            #endregion
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            var name = value as string;

            if (string.IsNullOrEmpty(name))
                return "";
            // Any culture name without "zh", including the invariant culture's empty name, selects
            // the English columns below.
            string langCode = System.Globalization.CultureInfo.CurrentCulture.Name;

            if (AutoUpdateDictionary) //自动更新
            { 
                var others = AppHost.Current.PluginProvider.Get<IDataDictionaryOther>();
                dataDictionaryOthers = others.GetAll();
                var surveyMethods = AppHost.Current.PluginProvider.Get<IDataDictionarySurveyMethods>();
                dataDictionarySurveyMethods = surveyMethods.GetAll();
            }

            #region 将字段处理成数据字典中配置的值
            //1.其他查询表数据字典
            var other = dataDictionaryOthers.FirstOrDefault(p => p.Field == name || p.EN_Field == name);
            // The four lookups run in a fixed order and the first match wins, so a name present in
            // several tables is translated from the earliest one.
            if (other != null)
            {
                if (!langCode.Contains("zh"))
                {
                    return other.EN_Field;
                }
                return other.Field;
            }
            //2.其他查询表（表名）
            var other_DDTableName = dataDictionaryOthers.FirstOrDefault(p => p.DDTableName == name || p.DDTableName_EN == name);
            if (other_DDTableName != null)
            {
                if (!langCode.Contains("zh"))
                {
                    return other_DDTableName.DDTableName_EN;
                }
                return other_DDTableName.DDTableName;
            }
            //3.调查方法查询表表名
            var surveyMethods_DDTableName = dataDictionarySurveyMethods.FirstOrDefault(p => p.DDTableName == name || p.DDTableName_EN == name);
            if (surveyMethods_DDTableName != null)
            {
                if (!langCode.Contains("zh"))
                {
                    return surveyMethods_DDTableName.DDTableName_EN;
                }
                return surveyMethods_DDTableName.DDTableName;
            }
            //4.调查方法查询表数据字典
            var surveyMethods1 = dataDictionarySurveyMethods.FirstOrDefault(p => p.Field == name || p.EN_Field == name);
            if (surveyMethods1 != null)
            {
                if (!langCode.Contains("zh"))
                {
                    return surveyMethods1.EN_Field;
                }
                return surveyMethods1.Field;
            }
            #endregion

            #region 将国际化配置中值处理返回
            // The current language dictionary is the one whose source file name ends in the
            // culture name plus ".xaml". The other dictionary is the first one that differs from
            // it.
            var currentDic = localization.Languages.First(p => p.Source.OriginalString.EndsWith(langCode + ".xaml", StringComparison.OrdinalIgnoreCase));
            var otherDic = localization.Languages.First(p => p != currentDic);
            foreach (DictionaryEntry item in currentDic)
            {
                //反查当前语言资源表
                if (item.Value as string == name)
                {
                    // A value that is already text in the current language is returned as it is.
                    return item.Value as string;
                }
            }
            foreach (DictionaryEntry item in otherDic)
            {
                //反查其他语言资源表，找到相应键，查找现用资源表，翻译value
                if (item.Value as string == name)
                {
                    // E.g. under en-US, a Chinese string stored under key K in the other
                    // dictionary returns the current dictionary's value for K.
                    return currentDic[item.Key] as string;
                }
            }
            return name;
            #endregion

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The lookups accept either language form, so the reverse direction also yields the
            // current-language text.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
