using DevExpress.Spreadsheet;
using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Utility
{
    static class ExcelUtility
    {
        public static void DeleteEmptySheet(Workbook workbook)
        {
            if (workbook == null) return;
            // Iterates backwards so that removing a sheet does not shift the indices still to be
            // visited.
            for (int i = workbook.Worksheets.Count - 1; i > -1; i--)
            {
                Worksheet sheet = workbook.Worksheets[i];
                // A sheet is dropped when the last used column index is 0.
                if (sheet.Columns.LastUsedIndex == 0)
                {
                    workbook.Worksheets.Remove(sheet);
                }
            }
        }
    }
}
