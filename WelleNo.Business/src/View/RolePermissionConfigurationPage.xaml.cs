/*
 * Code-behind for a role permission page that shows ControlItem trees and pushes a change on one
 * node down to all its descendants. A check box click copies the check state into the clicked
 * item's IsEnabled and then into every nested sub control. A combo box selection copies the item's
 * Tag down the same way. The template selector returns its single DataTemplate for any item.
 */
using WelleNo.DbModels;
using System.Windows.Controls;
using WelleNo.Plugin.Models;
using UserControl = System.Windows.Controls.UserControl;
using System.Collections.Generic;

namespace WelleNo.Business.View
{
    public partial class RolePermissionConfigurationPage
    {
        public RolePermissionConfigurationPage()
        {
            InitializeComponent();
        }


        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // The item comes from the original source's DataContext, while the checked state is
            // read from the sender, which must be a CheckBox or the cast throws.
            if (e.OriginalSource is System.Windows.FrameworkElement checkBox && checkBox.DataContext is ControlItem controlItem)
            {
                controlItem.IsEnabled = ((System.Windows.Controls.CheckBox)sender).IsChecked.GetValueOrDefault();
                SetItemEnabled(controlItem, controlItem.IsEnabled);
            }
        }

        /// <summary>
        /// Only SubControls at every depth change, not the item passed in; recursion stops at items
        /// with no children.
        /// </summary>
        private void SetItemEnabled(ControlItem item, bool enabled)
        {
            if (item.SubControls.Count > 0)
            {
                foreach (var controlItem in item.SubControls)
                {
                    controlItem.IsEnabled = enabled;
                    if (controlItem.SubControls.Count > 0)
                        SetItemEnabled(controlItem, enabled);
                }
            }
        }

        private void SetItemTag(ControlItem item, object tag)
        {
            if (item.SubControls.Count > 0)
            {
                foreach (var controlItem in item.SubControls)
                {
                    controlItem.Tag = tag;
                    if (controlItem.SubControls.Count > 0)
                        SetItemTag(controlItem, tag);
                }
            }
        }

        /// <summary>
        /// Passes the item's current Tag so every descendant ends up with the same value as the
        /// item.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource is System.Windows.FrameworkElement checkBox && checkBox.DataContext is ControlItem controlItem)
            {
                SetItemTag(controlItem, controlItem.Tag);
            }
        }
    }
    internal class PluginConfigDataTemplateSelector : DataTemplateSelector
    {
        public System.Windows.DataTemplate DataTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            return DataTemplate;
        }
    }

}
