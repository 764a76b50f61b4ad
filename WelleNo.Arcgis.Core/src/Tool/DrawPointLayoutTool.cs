/*
 * A page layout tool that, instead of installing an ArcGIS tool, listens to the control's
 * mouse-down event and adds a marker element with a default symbol at each clicked page point. The
 * listener stays attached, so every click adds a point, until Cancel detaches it; GisTool.Execute
 * calls Cancel when another tool replaces this one.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// 绘制点
    /// </summary>
    public class DrawPointLayoutTool : GisTool<AxPageLayoutControl>
    {
        /// <summary>
        /// Holds the last control passed to OnExecute so that Cancel can detach the handler from
        /// it.
        /// </summary>
        private AxPageLayoutControl control;

        public override string Name
        {
            get
            {
                return "画点";
            }
        }

        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            // A null control makes GisTool.Execute clear the current tool instead of running this
            // one.
            if (control==null)
            {
                return false;
            }
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            // The handler is detached first so that it is not attached twice when the tool runs
            // again on the same control; a check alone (as the UI repeats it) leaves it attached.
            control.OnMouseDown -= Control_OnMouseDown;
            control.OnMouseDown += Control_OnMouseDown;
            this.control = control;
            return true;
        }

        /// <summary>
        /// The handler is static, so it can be detached through any instance of the tool; each
        /// click also drops any current tool and resets the pointer.
        /// </summary>
        private static void Control_OnMouseDown(object sender, IPageLayoutControlEvents_OnMouseDownEvent e)
        {
            (sender as AxPageLayoutControl).CurrentTool = null;
            (sender as AxPageLayoutControl).MousePointer = esriControlsMousePointer.esriPointerDefault;
            AxPageLayoutControl pPLControl = sender as AxPageLayoutControl;
            IGraphicsContainer pGraphicsContainer = (sender as AxPageLayoutControl).ActiveView as IGraphicsContainer;
            Point pPoint = new PointClass();
            // pageX and pageY are page coordinates, so the marker lands where the user clicked on
            // the layout.
            pPoint.X = e.pageX;
            pPoint.Y = e.pageY;
            IMarkerElement pMarkerElement = new MarkerElementClass() as IMarkerElement;
            IElement element = pMarkerElement as IElement;
            element.Geometry = pPoint;
            pGraphicsContainer.AddElement(element, 0);
            pPLControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        public override void Cancel()
        {
            if (control != null)
            {
                control.OnMouseDown -= Control_OnMouseDown;
            }
        }

        public override string Icon { get; set; } = "\uE1F5";
    }
}
