/*
 * Opens modal info, error and yes/no dialogs through ContentDialogEx and picks a default title
 * from the current culture.
 */
using WelleNo.Plugin.Control;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace WelleNo.Plugin
{
    // 消息弹窗服务
    public static class MessageService
    {
        public static void ShowMessage(string content)
        {
            // The culture name contains "zh" for names such as "zh-CN" or "zh-Hant-TW"; the
            // invariant culture has an empty name and gets the English title.
            bool isChineseCulture = CultureInfo.CurrentCulture.Name.Contains("zh");  // 使用适当的方法检查当前文化
            ShowMessage(content, isChineseCulture ? "提示" : "Tips");
        }

        public static void ShowMessage(string content, string title)
        {
            ContentDialogEx dialog = new ContentDialogEx(ContentDialogEx.ContentDialogMode.Info, content, title);
            dialog.ShowDialog();
        }

        public static void ShowError(string content)
        {
            bool isChineseCulture = CultureInfo.CurrentCulture.Name.Contains("zh");  // 使用适当的方法检查当前文化
            ShowError(content, isChineseCulture ? "错误" : "Error");
        }

        public static void ShowError(string content, string title)
        {
            ContentDialogEx dialog = new ContentDialogEx(ContentDialogEx.ContentDialogMode.Error, content, title);
            dialog.ShowDialog();
        }

        // 显示后返回点击的按钮结果
        public static MessageBoxResult ShowQueryMessage(string content, Action<QueryMessageOption> option = null)
        {
            bool isChineseCulture = CultureInfo.CurrentCulture.Name.Contains("zh");  // 使用适当的方法检查当前文化
            return ShowQueryMessage(content, isChineseCulture ? "询问" : "Question", option);
        }

        // 显示后返回点击的按钮结果
        public static MessageBoxResult ShowQueryMessage(string content, string title, Action<QueryMessageOption> option = null)
        {
            // A new option object is created on every call and the callback only changes it; with
            // no callback the Cancel button stays hidden.
            QueryMessageOption option1 = new QueryMessageOption();
            option?.Invoke(option1);
            // ShowCancelButton chooses between the three-button and the two-button question mode.
            ContentDialogEx dialog = new ContentDialogEx(option1.ShowCancelButton ? ContentDialogEx.ContentDialogMode.YesNoCancelQuestion : ContentDialogEx.ContentDialogMode.YesNoQuestion, content, title);
            dialog.ShowDialog();
            // The clicked button is read from the dialog's Tag once ShowDialog returns; only the
            // strings "Yes", "No" and "Cancel" are mapped, and any other string yields No.
            if (dialog.Tag is string tag)
            {
                return tag switch
                {
                    "Cancel" => MessageBoxResult.Cancel,
                    "Yes" => MessageBoxResult.Yes,
                    "No" => MessageBoxResult.No,
                    _ => MessageBoxResult.No,
                };
            }
            // A Tag that is not a string also counts as No, so a caller cannot tell this case from
            // an explicit No.
            return MessageBoxResult.No;
        }
    }


    /// <summary>
    /// Filled through the callback passed to ShowQueryMessage.
    /// </summary>
    public class QueryMessageOption
    {
        public bool ShowCancelButton { get; set; }
    }
}
