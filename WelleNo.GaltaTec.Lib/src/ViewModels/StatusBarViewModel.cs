/*
 * Holds two bindable status-bar strings, map coordinates and scale, which a mouse-move handler
 * fills for the MapControlPage plugin's map control and blanks for any other sender.
 */
using ESRI.ArcGIS.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Arcgis.Controls;
using WelleNo.Utility;
using System;
using DevExpress.Mvvm;
namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class StatusBarViewModel : ViewModelBase
    {
        private string coosysInfo;
        public string CoosysInfo
        {
            get => coosysInfo;
            set
            {
                coosysInfo = value;
                RaisePropertyChanged("CoosysInfo");
            }
        }
        private string scaleInfo;
        public string ScaleInfo
        {
            get => scaleInfo;
            set
            {
                scaleInfo = value;
                RaisePropertyChanged("ScaleInfo");
            }
        }

        /// <summary>
        /// Because e is dynamic, mapX and mapY are looked up at run time.
        /// </summary>
        public void OnMapMouseMove(object sender, dynamic e)
        {
            //判断是否是组件MapControl

            AxMapControl axMapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;

            // The object casts force a reference comparison; a sender of another type becomes null
            // and takes the else branch.
            if ((object)(sender as AxMapControl) == (object)axMapControl)
            {
                CoosysInfo = " X=" + e.mapX.ToString("F6") + "，Y=" + e.mapY.ToString("F6");
                // The scale is rounded to whole units, e.g. 25000.4 shows as Scale=1:25000.
                ScaleInfo = "Scale=1:" + Math.Round(axMapControl.MapScale, 0).ToString();
            }
            else
            {
                CoosysInfo = "";
                ScaleInfo = "";
            }
        }
    }
}
