// Stand-in for ICommand and ITool of ESRI.ArcGIS.SystemUI: a command runs once on click, a tool
// receives the mouse events of the control it is current on (buttons: 1 left, 2 right, 4 middle).
namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
        string Name { get; }
        string Caption { get; }
        string Category { get; }
        string Message { get; }
        string Tooltip { get; }
        bool Enabled { get; }
        bool Checked { get; }
        int Bitmap { get; }
        void OnCreate(object hook);
        void OnClick();
    }

    /// <summary>The code reads a current tool's Caption ("New Rectangle", "New Polygon"...) to tell tools apart.</summary>
    public interface ITool
    {
        string Caption { get; }
        int Cursor { get; }
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseMove(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
        void OnDblClick();
        void OnKeyDown(int keyCode, int shift);
        void OnKeyUp(int keyCode, int shift);
        bool OnContextMenu(int x, int y);
        void Refresh(int hdc);
        bool Deactivate();
    }
}
