// Stand-in for the enumerations of ESRI.ArcGIS.Controls that the code uses.
namespace ESRI.ArcGIS.Controls
{
    /// <summary>
    /// Declares only some of the library's pointer values.
    /// </summary>
    public enum esriControlsMousePointer
    {
        esriPointerDefault = 0,
        esriPointerArrow = 1,
        esriPointerCrosshair = 2,
        esriPointerHourglass = 11,
        esriPointerPan = 14,
        esriPointerZoomIn = 15,
        esriPointerZoomOut = 16,
        esriPointerIdentify = 17
    }

    public enum esriEngineEditState
    {
        esriEngineStateNotEditing = 0,
        esriEngineStateEditing = 1,
        esriEngineStateEditingUnfocused = 2
    }

    public enum esriEngineEditSessionMode
    {
        esriEngineEditSessionModeNonVersioned = 0,
        esriEngineEditSessionModeVersioned = 1
    }
}
