/*
 * Finds page-layout tools by reflection and forwards layout edits, export and printing to
 * same-named calls on whichever AxPageLayoutControl the caller passes in. Only Tools holds state,
 * filled once in the constructor; every other method uses just its arguments.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using System.Collections.ObjectModel;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;

namespace WelleNo.Arcgis.Core.Tool
{
    public class AxLayoutToolbox
    {
        /// <summary>
        /// Each exported type in this class's assembly that is assignable to
        /// GisTool&lt;AxPageLayoutControl&gt; is created through its public parameterless
        /// constructor, which it must have or Activator.CreateInstance throws. The instances are
        /// added as IGisTool in reflection order.
        /// </summary>
        public AxLayoutToolbox()
        {
            Tools = new ObservableCollection<IGisTool>();

            Assembly.GetAssembly(typeof(AxLayoutToolbox)).GetExportedTypes()
               .Where(p => typeof(GisTool<AxPageLayoutControl>).IsAssignableFrom(p))
               .Select(p => Activator.CreateInstance(p))
               .ToList()
               .ForEach(p => Tools.Add(p as IGisTool));
        }

        public IList<IGisTool> Tools { get; }

        /// <summary>
        /// Static, so it can be used without constructing a toolbox and running the reflection
        /// scan.
        /// </summary>
        public static void AddTextElement(AxPageLayoutControl control, ITextElement text, IGeometry geometry)
        {
            control.AddTextElement(text, geometry);
        }

        public void AddLegend(AxPageLayoutControl control, IEnvelope envelope, double size)
        {
            control.AddLegend(envelope, size);
        }

        public void AddNorthArrow(AxPageLayoutControl control, IEnvelope envelope, int size)
        {
            control.AddNorthArrow(envelope, size);
        }

        public void AddScaleBar(AxPageLayoutControl control, IEnvelope envelope)
        {
            control.AddScaleBar(envelope);
        }

        public void AddImage(AxPageLayoutControl control, string filePath, double size)
        {
            control.AddImage(filePath, size);
        }

        public void ChangePageSize(AxPageLayoutControl control, double width, double height)
        {
            control.ChangePageSize(width, height);
        }

        public void ExportMapToImage(AxPageLayoutControl control, string filePath, IEnvelope envelope)
        {
            control.ExportMapToImage(filePath, envelope);
        }

        public void PrintMap(AxPageLayoutControl control, PrintDocument printDocument)
        {
            control.PrintMap(printDocument);
        }
    }
}
