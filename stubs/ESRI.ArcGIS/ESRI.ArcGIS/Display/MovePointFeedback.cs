// Stand-in for the move-point feedback of ESRI.ArcGIS.Display: it keeps the last cursor position;
// nothing is drawn.
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public interface IMovePointFeedback : IDisplayFeedback
    {
        void Start(IPoint point, IPoint anchorPoint);
    }

    public class MovePointFeedback : IMovePointFeedback
    {
        public IDisplay Display { get; set; }
        public ISymbol Symbol { get; set; }
        public IPoint Cursor { get; private set; }
        public void Start(IPoint point, IPoint anchorPoint) { Cursor = anchorPoint; }
        public void MoveTo(IPoint point) => Cursor = point;
        public void Refresh(int hDC) { }
    }

    public class MovePointFeedbackClass : MovePointFeedback { }
}
