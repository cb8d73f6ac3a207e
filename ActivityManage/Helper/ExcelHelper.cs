using System.IO;
using System.Web;
using ActivityModel.Base;
using NPOI.HSSF.UserModel;

namespace ActivityManage.Helper
{
    public class ExcelHelper
    {
        /// <summary>
        /// 匯出 Excel (.xls) 到目前的 Response 供下載
        /// </summary>
        public static void ExportExcel(ExcelModel excel, string name)
        {
            // HSSF writes the .xls format, matching the content type and file extension below.
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet(string.IsNullOrEmpty(excel.SheetName) ? "Sheet1" : excel.SheetName);
            var header = sheet.CreateRow(0);
            for (int i = 0; i < excel.Headers.Count; i++)
                header.CreateCell(i).SetCellValue(excel.Headers[i]);
            for (int r = 0; r < excel.Contents.Count; r++)
            {
                // Row 0 holds the headers, so data row r is written to sheet row r + 1.
                var row = sheet.CreateRow(r + 1);
                // Each row gets only as many cells as it has texts; short rows are not padded.
                for (int i = 0; i < excel.Contents[r].Texts.Count; i++)
                    row.CreateCell(i).SetCellValue(excel.Contents[r].Texts[i]);
            }

            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }
            var response = HttpContext.Current.Response;
            // Clears buffered output so nothing precedes the file bytes.
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            // The name is URL-encoded so non-ASCII file names survive the header.
            response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(name + ".xls"));
            response.BinaryWrite(bytes);
        }
    }
}
