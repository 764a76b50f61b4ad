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
                // A sheet is dropped when at most the first cell is used and that cell holds no value.
                if (sheet.Columns.LastUsedIndex == 0 && sheet.Rows.LastUsedIndex == 0 && sheet.Cells[0, 0].Value.IsEmpty)
                {
                    workbook.Worksheets.Remove(sheet);
                }
            }
        }
    }
}
