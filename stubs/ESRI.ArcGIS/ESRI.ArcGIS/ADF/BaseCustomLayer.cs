// Stand-in for ESRI.ArcGIS.ADF.BaseClasses.BaseCustomLayer: the base of a layer that draws itself; it
// keeps its name, visibility and spatial reference, and Draw is left to the subclass (nothing is drawn).
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCustomLayer : LayerBase, ILayer
    {
        protected bool m_visible = true;

        public new virtual bool Visible
        {
            get => m_visible;
            set => m_visible = value;
        }

        public abstract void Draw(esriDrawPhase drawPhase, IDisplay display, ITrackCancel trackCancel);
    }
}
