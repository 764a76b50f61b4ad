/*
 * Decodes a three-character sample substance code on a dynamic item into gravel, sand and clay
 * values taken from cardRegionGeoWaSedSampsubstances.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.RichEdit;
using MediaDevices;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Business;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.Utility;
using System.Data;
using System.Data.SQLite;
using System.Data.Sql;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
		private void FillCardRegionGeoWaSedAndCardGeocheHMCmeas(dynamic item)
		{
			int index = 0;
			// A null item or an empty code returns without changes.
			if (string.IsNullOrEmpty(item?.Sampsubstance))
			{
				return;
			}
			// Codes of any other length are ignored, so Gravel, Sand and Clay keep their previous
			// values.
			if (item.Sampsubstance.Length != 3)
			{
				return;
			}
			// Each character is a single-digit index into the list. For example, "120" sets Gravel
			// to element 1, Sand to element 2 and Clay to element 0. A non-digit skips that field,
			// and a digit past the list's end assigns the element type's default.
			if (int.TryParse(item.Sampsubstance[0].ToString(), out index))
			{
				item.Gravel = cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(index);
			}
			if (int.TryParse(item.Sampsubstance[1].ToString(), out index))
			{
				item.Sand = cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(index);
			}
			if (int.TryParse(item.Sampsubstance[2].ToString(), out index))
			{
				item.Clay = cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(index);
			}
		}
	}
}
