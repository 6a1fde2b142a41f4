/*
 * Downloads two readings through the receive tick, saves the grid with Sheet, then reads the file
 * back with NPOI and compares rows in both languages. A last test checks that writing to a file
 * locked against writing fails with an IOException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using VELRATO;
using Xunit;

namespace WELRABEX.Tests
{
    public class SheetTests
    {
        /// <summary>
        /// Downloads two readings, the second over range, in the given language, saves them and
        /// reads the sheet back.
        /// </summary>
        static ISheet DownloadAndSave(byte language, string caption)
        {
            Meter.Reset(language);
            Serial.Upload_Flag = 1;
            Meter.Receive(Meter.Record(1, 2000, 300, 1, 1, 1, 0, 1, 20), Meter.Record(2, 10500, 250, 2, 3, 2, 0, 0, 20));
            string path = Path.GetTempFileName();
            // The save ends with a message box captioned in the chosen language; CloseMessageBoxes
            // closes it so the save can return.
            Assert.Equal(caption, Meter.CloseMessageBoxes(() => new Sheet().Save_SheetData(path)));
            using (FileStream file = File.OpenRead(path))
            {
                ISheet sheet = new HSSFWorkbook(file).GetSheetAt(0);
                File.Delete(path);
                return sheet;
            }
        }

        static string[] Row(ISheet sheet, int n)
        {
            // Reads each cell as text, so every compared cell must be a string cell.
            return sheet.GetRow(n).Cells.Select(cell => cell.StringCellValue).ToArray();
        }

        [Fact]
        public void SavesTheHeaderAndTheGridsRows()
        {
            ISheet sheet = DownloadAndSave(0, "Hint");

            Assert.Equal("Resistance", sheet.SheetName);
            // Row 0 has no cells; the header is row 1 and the grid rows follow from row 2.
            Assert.Empty(sheet.GetRow(0).Cells);
            Assert.Equal(new[] { "Group", "R_Data", "tR_Data", "Mode", "Test Gear", "Test material", "Temperature" }, Row(sheet, 1));
            Assert.Equal(Meter.Row(0), Row(sheet, 2));
            Assert.Equal(new[] { "2", "OL", "OL", "AUTO", "5A", "Fe", "25.0℃" }, Row(sheet, 3));
            // No row follows the last grid row.
            Assert.Null(sheet.GetRow(4));
        }

        [Fact]
        public void ChineseTextsInTheGridAndTheSheet()
        {
            ISheet sheet = DownloadAndSave(1, "提示");

            // Aluminium at 30℃: 2000 × (225 + 20) / (225 + 30) = 1921.57, truncated to 1.921mΩ.
            Assert.Equal(new[] { "1", "2.000mΩ", "1.921mΩ", "手动", "20A", "铝", "30.0℃" }, Meter.Row(0));
            Assert.Equal("自动", Meter.Row(1)[3]);
            Assert.Equal("电阻", sheet.SheetName);
            Assert.Equal(new[] { "序号", "电阻值", "换算电阻", "测试模式", "测试电流", "测试材料", "测试温度" }, Row(sheet, 1));
            Assert.Equal(Meter.Row(1), Row(sheet, 3));
        }

        [Fact]
        public void ARowThatCantBeWrittenFailsTheSave()
        {
            string path = Path.GetTempFileName();
            HSSFWorkbook workBook = new HSSFWorkbook();
            new Sheet().createSheet(workBook, "Resistance");
            // The IOException expected below is one of the two exception types Save_Click catches
            // and shows in a message box.
            using (FileStream file = File.Create(path))
                workBook.Write(file);
            // A file held open elsewhere without write sharing, as by a spreadsheet program.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Throws<IOException>(() => new Sheet().addExcelData(path, 1, 0, new Dictionary<int, string> { { 0, "1" } }));
            File.Delete(path);
        }
    }
}
