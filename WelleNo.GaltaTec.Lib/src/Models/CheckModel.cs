/*
 * Represents one checkable item with an id and display content. Each property raises
 * PropertyChanged through SetProperty when changed, so a bound check box stays in step with
 * IsChecked.
 */
using DevExpress.Mvvm;

namespace WelleNo.GaltaTec.Lib.Models
{
    public class CheckModel : BindableBase
    {
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value, () => IsChecked); }
        }

        private string id;

        public string Id
        {
            get { return id; }
            set { SetProperty(ref id, value, () => Id); }
        }

        private string content;

        public string Content
        {
            get { return content; }
            set { SetProperty(ref content, value, () => Content); }
        }
    }
}
