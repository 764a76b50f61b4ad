/*
 * Renders an ArcObjects marker, line or fill symbol into a bitmap of the given size by choosing
 * the matching style gallery class and drawing its preview onto the bitmap's device context; any
 * other kind of symbol yields null.
 */
using System;
using System.Drawing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class SymbolHelper
    {
        public static Image GetImageFromSymbol(ISymbol pSymbol, int width, int height)
        {
            IStyleGalleryClass pStyleGalleryClass = null;
            if (pSymbol is IMarkerSymbol)
            {
                pStyleGalleryClass = new MarkerSymbolStyleGalleryClassClass();
            }
            else if (pSymbol is ILineSymbol)
            {
                pStyleGalleryClass = new LineSymbolStyleGalleryClassClass();
            }
            else if (pSymbol is IFillSymbol)
            {
                pStyleGalleryClass = new FillSymbolStyleGalleryClassClass();
            }

            if (pStyleGalleryClass != null)
            {
                return GetImage(pStyleGalleryClass, pSymbol, width, height);
            }

            return null;
        }

        private static Image GetImage(IStyleGalleryClass styleGalleryClass, ISymbol symbol, int width, int height)
        {
            // The caller owns the returned bitmap. GetHdc locks the Graphics until ReleaseHdc, so
            // the release must come before Dispose; the preview stays drawn in the bitmap.
            Bitmap bmp = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(bmp);
            IntPtr hdc = g.GetHdc();

            var rect = new tagRECT();
            rect.left = 0;
            rect.top = 0;
            rect.right = width;
            rect.bottom = height;
            styleGalleryClass.Preview(symbol, hdc.ToInt32(), ref rect);
            g.ReleaseHdc(hdc);
            g.Dispose();
            return bmp;
        }
    }
}
