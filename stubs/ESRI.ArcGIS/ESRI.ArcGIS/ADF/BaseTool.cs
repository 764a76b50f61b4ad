// Stand-in for ESRI.ArcGIS.ADF.BaseClasses BaseCommand/BaseTool: the base of custom commands and tools,
// holding their captions and enabled state; the mouse and key handlers do nothing until overridden.
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCommand : ICommand
    {
        protected string m_caption;
        protected string m_category;
        protected string m_message;
        protected string m_toolTip;
        protected string m_name;
        protected bool m_enabled = true;
        protected bool m_checked;
        protected System.Drawing.Bitmap m_bitmap;

        public virtual string Name => m_name;
        public virtual string Caption => m_caption;
        public virtual string Category => m_category;
        public virtual string Message => m_message;
        public virtual string Tooltip => m_toolTip;
        public virtual bool Enabled => m_enabled;
        public virtual bool Checked => m_checked;
        /// <summary>
        /// Always 0 in this stub, ignoring m_bitmap; the ESRI base class returns a handle to that
        /// bitmap.
        /// </summary>
        public virtual int Bitmap => 0;
        public abstract void OnCreate(object hook);
        public virtual void OnClick() { }
    }

    public abstract class BaseTool : BaseCommand, ITool
    {
        protected System.Windows.Forms.Cursor m_cursor;
        /// <summary>
        /// Always 0 in this stub, ignoring m_cursor; the ESRI base class returns the handle of that
        /// cursor.
        /// </summary>
        public virtual int Cursor => 0;
        public virtual void OnMouseDown(int Button, int Shift, int X, int Y) { }
        public virtual void OnMouseMove(int Button, int Shift, int X, int Y) { }
        public virtual void OnMouseUp(int Button, int Shift, int X, int Y) { }
        public virtual void OnDblClick() { }
        public virtual void OnKeyDown(int keyCode, int Shift) { }
        public virtual void OnKeyUp(int keyCode, int Shift) { }
        public virtual bool OnContextMenu(int X, int Y) => false;
        public virtual void Refresh(int hDC) { }
        public virtual bool Deactivate() => true;
    }
}
